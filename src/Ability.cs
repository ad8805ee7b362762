/*
 * Defines a configurable ability asset whose hooks are driven by CharacterAbility. OnUse starts
 * the ability, OnHit applies its effects to a struck character, and OnEnd tears down what OnUse
 * created. OnUse can spawn a child visual object and a copied duration effect. It keeps both in
 * fields that OnEnd later finishes and destroys, so OnEnd must run on the same object after OnUse.
 * Protected helpers for flashing, sound, knockback, stun, slowing time and sustained thrust let
 * subclasses build their own OnUse and OnHit.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Ability")]
public class Ability : ScriptableObject
{
  [HideInInspector]
  public string typeDescription = string.Empty;
  [TextArea]
  public string description;
  public GameObject abilityObject;
  public string animation;
  public bool swingingRight;
  public float animationSpeedModifier = 1;
  public float cooldown;
  public float duration;
  public float effectDuration;
  public AudioClip onUse;
  public AudioClip onImpact;
  public float onUseModifier = 1f;
  public float onImpactModifier = 1f;
  public bool toggleable = false;
  public bool encumber;
  public bool allowTurning = false;
  public bool allowSeveralHits = false;
  public int pointsRequired = 1;
  public float stunDuration = 0;
  public float operatingForce;
  public float impactForce;
  public Ability prerequisite;

  [SerializeField]
  private Effect durationEffect;

  /// <summary>
  /// The runtime state below lives on whichever Ability object runs. AbilityList stores Instantiate
  /// copies, so each list entry keeps its own slowdown timer, effect and spawned object.
  /// </summary>
  private TimerFactory.Timer slowdownTimer;
  private float slowdownTimerInitialFactor;
  private float slowdownTimerDuration;
  private Effect durationEffectReference;
  private GameObject abilityObjectReference;

  protected void FlashWhite(Character target)
  {
    if (!target.alive)
    {
      return;
    }
    target.FlashColor(Color.white, 0.15f);
  }

  protected void FadeFlashColor(Character target, Color color)
  {
    if (!target.alive)
    {
      return;
    }
    target.FlashFadeColor(color, 0.3f);
  }

  protected void PlayImpact(Character target, float additionalModifier = 1f)
  {
    // Volume is the product of this ability's impact modifier, the caller's extra factor and both
    // global volume settings. For example, 1 × 2 × 0.5 × 0.8 gives 0.8.
    target.Audio.PlayOneShot(onImpact, onImpactModifier * additionalModifier * GameController.MasterVolume * GameController.SFXVolume);
  }

  protected void Knockback(Character target, Character aggressor, float additionalModifier = 1f)
  {
    // Force scales with the aggressor's time-bypass factor. For example, impactForce 500 with
    // modifier 0.25 and factor 1 pushes with 125, directed away from the aggressor's position.
    target.Knockback(aggressor.transform.position, this.impactForce * additionalModifier * aggressor.calculateTimeBypassMod());
  }

  protected void Stun(Character target, Character aggressor)
  {
    target.Stun(stunDuration, aggressor);
  }

  protected void SlowTime(GameController GAME, float _duration = 0f, float initialFactor = 0.05f)
  {
    // Passing zero means "use this ability's own duration".
    _duration = _duration == 0f ? this.duration : _duration;
    slowdownTimerInitialFactor = initialFactor;
    // The ramp length is captured only when no slowdown is running, so a repeat call during a
    // slowdown keeps the current rate. The initial factor is still overwritten.
    if (TimerFactory.IsFinished(slowdownTimer)) slowdownTimerDuration = _duration;
    // A single timer is reused for the lifetime of this object. A finished one is revived, and a
    // running one is left alone.
    if (slowdownTimer != null && slowdownTimer.IsFinished())
    {
      slowdownTimer.Revive(_duration);
    }
    else if (slowdownTimer == null)
    {
      // One callback restores normal time and the default fixed step. Another raises timeScale by
      // 1/duration per real second and keeps the physics step proportional. The last sets
      // timeScale to the initial factor. With duration 0.5, timeScale climbs by 2 each unscaled
      // second.
      slowdownTimer = GAME.TimerFactory.CreateAnonymous(_duration, () =>
      {
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
      }, () =>
      {
        Time.timeScale += (1f / this.slowdownTimerDuration) * Time.unscaledDeltaTime;
        Time.fixedDeltaTime = Time.timeScale * 0.02f;
      }, 0.1f, () =>
      {
        Time.timeScale = this.slowdownTimerInitialFactor;
      });
    }
  }

  protected void ConstantForce(GameController GAME, Character aggressor, float duration, float force)
  {
    // Queueable timer named after the aggressor. Each tick pushes it forward by force times the
    // fixed step, so the push is spread over the duration rather than applied at once.
    GAME.TimerFactory.CreateQueueable(aggressor.name + "ConstantForce", duration, () => { }, () =>
    {
      aggressor.Body.AddRelativeForce(Vector2.up * force * Time.fixedDeltaTime * aggressor.calculateTimeBypassMod());
    });
  }

  public virtual void OnHit(Character target, Character aggressor, GameController GAME)
  {
    // Default hit response: flash, impact sound, knockback, then stun using this ability's
    // stunDuration.
    FlashWhite(target);
    PlayImpact(target);
    Knockback(target, aggressor);
    Stun(target, aggressor);
  }

  public GameObject AbilityObjectReference
  {
    get { return abilityObjectReference; }
  }

  public virtual void OnUse(Character aggressor, GameController GAME)
  {
    // Only abilities with an animation name spawn the visual object. Others still get the sound,
    // thrust and effect below.
    if (this.animation != string.Empty)
    {
      abilityObjectReference = Instantiate(abilityObject, aggressor.transform.position, aggressor.transform.rotation, aggressor.transform);
      // The visual is parented to the aggressor and scaled uniformly by its Range.
      abilityObjectReference.transform.localScale = new Vector3(aggressor.Range, aggressor.Range, aggressor.Range);
      aggressor.Animator.Play(this.animation);
      abilityObjectReference.GetComponent<Animator>().Play(this.animation);
      // configureAnimatorSpeed reads the holder's activeAbility and its object, so the caller must
      // set activeAbility before OnUse. CharacterAbility.UseAbility does this for timed abilities.
      aggressor.Ability.configureAnimatorSpeed();
    }

    aggressor.Audio.PlayOneShot(onUse, onUseModifier * GameController.MasterVolume * GameController.SFXVolume);
    aggressor.Body.AddRelativeForce(Vector2.up * this.operatingForce * aggressor.calculateTimeBypassMod());

    if (durationEffect != null)
    {
      // A fresh copy of the effect is inflicted each use for effectDuration, so the serialized
      // asset is never mutated.
      durationEffectReference = Instantiate(durationEffect);
      durationEffectReference.Inflict(GAME.TimerFactory, aggressor, effectDuration, 1f);
    }
  }

  public virtual void OnEnd(Character aggressor, TimerFactory timerFactory)
  {
    // Finishes and destroys only what this object's last OnUse created, then clears the references
    // so a second OnEnd does nothing.
    if (durationEffectReference != null)
    {
      durationEffectReference.Finish();
      Destroy(durationEffectReference);
      durationEffectReference = null;
    }

    if (abilityObjectReference != null)
    {
            
      Destroy(abilityObjectReference);
      abilityObjectReference = null;
    }
  }
}
