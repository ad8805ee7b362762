/*
 * Per-character component that decides whether an ability may start, runs it for its timed
 * duration, and tracks cooldowns and skill points. Timing runs through the GameController's
 * TimerFactory with timers named after the object and ability. Instant abilities (duration 0) only
 * respect a per-ability cooldown timer. Timed abilities also wait for the current one to end, and
 * AI characters first show a telegraph for attackDelay seconds. Attack speed is recomputed from a
 * list of multiplier effects and feeds both the ability's length and its animation speed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterAbility : MonoBehaviour
{
  private GameController GAME;
  private Character character;

  public Ability activeAbility;
  public AbilityList abilityList;
  public float cooldown;
  public bool busy = false;
  public bool guarding;
  public bool swingingRight;
  public float attackDelay;
  public float attackSpeed = 1.0f;
  private LinkedList<Effect> attackSpeedMultEffects = new LinkedList<Effect>();
  [SerializeField]
  private float attackDelayLower;
  [SerializeField]
  private float attackDelayUpper;
  public int skillPoints = 0;
  private Effect attackTelegraphReference;
  private Effect attackTelegraph;
  private TimerFactory.Timer abilityUseTimer;
  private TimerFactory.Timer abilityUseDelayTimer;
  private static int timerCounter = 0;


  // Use this for initialization
  void Start()
  {

    GAME = GameObject.FindWithTag("GameController").GetComponent<GameController>();
    character = GetComponent<Character>();

    attackTelegraph = GAME.attackTelegraph;
    attackTelegraphReference = Instantiate(attackTelegraph);

    // AI characters get a random wind-up delay. The default range 0.35–0.55 s applies when both
    // bounds are left at zero.
    if (character is Ai)
    {
      if (attackDelayLower == 0f && attackDelayUpper == 0f)
      {
        attackDelay = Random.Range(0.35f, 0.55f);
      }
      else
      {
        attackDelay = Random.Range(attackDelayLower, attackDelayUpper);
      }
    }
    else
    {
      // The player's list is rebuilt only when saved names exist. Otherwise the list built in
      // OnEnable is kept.
      List<string> ownedAbilities = GAME.gameState.ownedAbilityNames;
      if (ownedAbilities.Count > 0)
      {
        // Load stored abilities
        abilityList.ReassembleWithNameList(ownedAbilities);
      }

      skillPoints = GAME.gameState.skillPoints;
    }
  }

  public bool UseAbility(string abName, bool delayFinished = false, bool toggleTo = false)
  {
    Ability ability = abilityList[abName];
    if (ability == null)
    {
      return false;
    }

    if (character.stunned && ability.duration != 0f)
    {
      return false;
    }

    if (!character.alive)
    {
      return false;
    }

    // Re-using the active ability either turns off a toggleable one or is refused.
    if (activeAbility == ability)
    {
      if (ability.toggleable && !toggleTo)
      {
        // Turn off
        abilityUseTimer.Destroy(true);
        return true;
      }
      return false;
    }
    // A call with toggleTo false on an inactive toggleable ability never starts it. For an instant
    // one it only runs OnEnd, then the call returns false.
    if (ability.toggleable && !toggleTo && ability.duration == 0f)
    {
      ability.OnEnd(character, GAME.TimerFactory);
    }
    if (ability.toggleable && !toggleTo)
    {
      return false;
    }
    // Cooldown timers are named "<object> <ability> Cooldown", so each character and ability pair
    // has its own.
    if (GAME.TimerFactory.CheckExists(name + " " + ability.name + " Cooldown"))
    {
      return false;
    }
    // Instant abilities skip the busy, interaction and wind-up checks below and start their
    // cooldown at once.
    if (ability.duration == 0f)
    {
      ability.OnUse(character, GAME);
      GAME.TimerFactory.Create(name + " " + ability.name + " Cooldown", ability.cooldown, () => { });
      return true;
    }

    if (cooldown > 0)
    {
      return false;
    }


    if (character.interacting)
    {
      return false;
    }

    if (busy)
    {
      return false;
    }

    if (!TimerFactory.IsFinished(abilityUseDelayTimer) && delayFinished == false)
    {
      return false;
    }

    // First pass for a character with a wind-up: show the telegraph and schedule the same call
    // again with delayFinished true. The caller receives true straight away.
    if (attackDelay > 0 && !delayFinished && TimerFactory.IsFinished(abilityUseDelayTimer))
    {
      CreateAttackTelegraph(attackDelay);
      abilityUseDelayTimer = GAME.TimerFactory.Create(name + " AbilityUseDelay", attackDelay, () =>
      {
        UseAbility(abName, true, toggleTo);
      }); // Delay, then use
      timerCounter++;
      return true;
    }

    // A live spawned object means this ability copy is still running elsewhere.
    if (ability.AbilityObjectReference != null)
    {
      return false;
    }

    activeAbility = ability;

    ability.OnUse(character, GAME);
    // Run length shrinks with every speed factor. For example, duration 0.5 with attackSpeed 2 and
    // the other factors 1 gives 0.25 s.
    cooldown = ability.duration / attackSpeed / character.AttackSpeed / character.calculateTimeBypassMod();
    busy = ability.encumber;
    swingingRight = !ability.swingingRight;
    // Each tick counts the remaining time down. On finish the ability ends, and any per-ability
    // cooldown starts only then.
    abilityUseTimer = GAME.TimerFactory.Create(name + " AbilityUse", cooldown, () =>
    {
      ClearActiveAbility();
      if (ability.cooldown > 0)
      {
        GAME.TimerFactory.Create(this.name + " " + ability.name + " Cooldown", ability.cooldown, () => { });
      }
    }, () =>
    {
      cooldown -= Time.deltaTime;
    });
    return true;
  }

  public bool HasAbility(Ability ability)
  {
    // Relies on Unity's object-to-bool conversion, so a missing or destroyed entry counts as not
    // owned.
    if (abilityList[ability.name])
    {
      return true;
    }

    return false;
  }

  public bool HasAbility(string ability)
  {
    if (abilityList[ability])
    {
      return true;
    }

    return false;
  }

  public bool TakeSkillPoints(int amount)
  {
    if (amount > skillPoints)
    {
      return false;
    }
    skillPoints -= amount;
    // Skill points are mirrored into the game state on every change.
    GAME.gameState.skillPoints = skillPoints;
    return true;
  }

  public void GiveSkillPoints(int amount)
  {
    skillPoints += amount;
    GAME.gameState.skillPoints = skillPoints;
  }

  public void ClearActiveAbility()
  {
    // Cancels any pending wind-up even when no ability is active.
    if (abilityUseDelayTimer != null) abilityUseDelayTimer.Destroy(false);
    if (activeAbility == null)
    {
      return;
    }

    activeAbility.OnEnd(character, GAME.TimerFactory);
    cooldown = 0;
    activeAbility = null;
    busy = false;
    character.Animator.speed = 1;
  }

  private void RecalculateAttackSpeed()
  {
    // Product of every multiplier's magnitude, or 1 when the list is empty. For example, 1.2 and
    // 0.5 give 0.6.
    attackSpeed = 1;
    foreach (Effect effect in attackSpeedMultEffects)
    {
      attackSpeed *= effect.magnitude;
    }
  }

  public void AddAttackSpeedMult(LinkedListNode<Effect> effect)
  {
    attackSpeedMultEffects.AddLast(effect);
    RecalculateAttackSpeed();
  }

  public void RemoveAttackSpeedMult(LinkedListNode<Effect> effect)
  {
    attackSpeedMultEffects.Remove(effect);
    RecalculateAttackSpeed();
  }

  public void CreateAttackTelegraph(float duration)
  {
    DestroyAttackTelegraph();
    // Any previous telegraph is finished and destroyed first, so only one shows at a time.
    attackTelegraphReference = Instantiate(attackTelegraph, transform.position, transform.rotation, transform);
    attackTelegraphReference.Inflict(GAME.TimerFactory, character, duration, 1);
  }

  public void DestroyAttackTelegraph()
  {
    if (attackTelegraphReference == null)
    {
      return;
    }

    if (!attackTelegraphReference.IsFinished())
    {
      attackTelegraphReference.Finish();
    }

    Destroy(attackTelegraphReference);
  }

  public void configureAnimatorSpeed()
  {
    if (activeAbility == null)
    {
      return;
    }

    // For example, with every factor at 1, a duration of 0.192 gives speed 1 and a duration of
    // 0.384 gives speed 0.5.
    float calculatedSpeed = attackSpeed * character.AttackSpeed * activeAbility.animationSpeedModifier * character.calculateTimeBypassMod() / (activeAbility.duration / 0.192f);

    character.Animator.speed = calculatedSpeed;
    if (activeAbility.AbilityObjectReference != null)
    {
      activeAbility.AbilityObjectReference.GetComponent<Animator>().speed = calculatedSpeed;
    }
  }

  public bool IsReadyingAttack()
  {
    // True while an AI wind-up is still counting down.
    return !TimerFactory.IsFinished(abilityUseDelayTimer);
  }
}
