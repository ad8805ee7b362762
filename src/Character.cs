using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// physical implementation of a humanoid entity.
/// 
/// this class is the base of the player, also used for ai and
/// other direct interactions like starting a dialogue
/// </summary>
public class Character : MonoBehaviour {

    /// <summary>
    /// game objects field
    /// </summary>
    protected GameController GAME;


    /// <summary>
    /// the physical animator unique to this character
    /// </summary>
    [HideInInspector]
    public Animator Animator;

    /// <summary>
    /// the physical rigidbody unique to this character
    /// </summary>
    [HideInInspector]
    public Rigidbody2D Body;

    /// <summary>
    /// lazy reference to this character's ability component
    /// </summary>
    [HideInInspector]
    public CharacterAbility Ability;

    /// <summary>
    /// the character's audio source component
    /// </summary>
    [HideInInspector]
    public AudioSource Audio;

    /// <summary>
    /// the character's sprite renderer component
    /// </summary>
    [HideInInspector]
    public SpriteRenderer Sprite;

    /// <summary>
    /// the collider unique to this character
    /// </summary>
    [HideInInspector]
    public CircleCollider2D Collider;

    /// <summary>
    /// the base speed of the character
    /// </summary>
    const float baseSpeed = 80f;

    /// <summary>
    /// the main movement speed of the character
    /// </summary>
    [SerializeField]
    private float speed = baseSpeed;

    /// <summary>
    /// determines if this character is deceased or not
    /// </summary>
    public bool alive = true;

    /// <summary>
    /// the amount of hitpoints characters have
    /// </summary>
    public float Health = 100f;

    /// <summary>
    /// the maximum amount of hitpoints characters can have
    /// </summary>
    public float MaximumHealth = 100f;

    /// <summary>
    /// the amount of damage characters inflict upon impact with another
    /// </summary>
    public float Damage = 1f;

    /// <summary>
    /// the attack speed of the character
    /// </summary>
    public float AttackSpeed = 1f;

    /// <summary>
    /// the effective range upon the character
    /// </summary>
    public float Range = 1f;

    /// <summary>
    /// the character's mana pool
    /// </summary>
    [SerializeField]
    private float focus = 100f;

    /// <summary>
    /// determines the character can currently be attacked or not
    /// </summary>
    public bool targetable = true;

    /// <summary>
    /// a pool of enemies that have attacked or are able to provoke the character
    /// </summary>
    public List<Character> aggressors = new List<Character>();

    /// <summary>
    ///  determines whether or not the character is in combat
    /// </summary>
    public bool inCombat = false;

    /// <summary>
    /// determines whether or not the character is stunned
    /// </summary>
    public bool stunned = false;

    /// <summary>
    /// determines whether or not the character is able to interact with
    /// the environment
    /// </summary>
    public bool interacting = false;

    /// <summary>
    /// determines whether or not the character is invulnerable to enemies
    /// </summary>
    public bool godded = false;

    /// <summary>
    /// determines whether or not the character ignores changes in time
    /// </summary>
    public bool bypassChangesInTime = false;

    /// <summary>
    /// the turning speed of the character in degrees per second,
    /// zero turns instantly
    /// </summary>
    [SerializeField]
    private float turnSmoothing = 1000f;

    /// <summary>
    /// a list of currently applied status effects that modify the speed of the character
    /// </summary>
    LinkedList<Effect> movementMultEffects = new LinkedList<Effect>();

    /// <summary>
    /// a list of currently applied status effects that modify the appearance of the character
    /// </summary>
    LinkedList<Effect> visualEffects = new LinkedList<Effect>();

    /// <summary>
    /// a list of currently applied status effects that have no present effect on the character
    /// </summary>
    LinkedList<Effect> passiveEffects = new LinkedList<Effect>();

    /// <summary>
    /// the generalized footstep sound effect
    /// </summary>
    AudioClip footSteps;

    /// <summary>
    /// the default gui text shader
    /// </summary>
    Shader shaderGUItext;

    /// <summary>
    /// the default sprite shader
    /// </summary>
    Shader shaderSpritesDefault;

    /// <summary>
    /// the default sprite render color
    /// </summary>
    Color defaultColor;

    /// <summary>
    /// the current time since the sprite render was last lerped in the onHitFlash timers
    /// </summary>
    float onHitFlashFadeElapsedTime = 0f;

    /// <summary>
    /// the timer that controls how long the character goes between
    /// any step sfx
    /// </summary>
    TimerFactory.Timer footstepTimer;

    /// <summary>
    /// the current calculated degree of the character's body
    /// </summary>
    float angleToTurn;

    /// <summary>
    /// the amount of attacks the character has done in the current combo meter
    /// </summary>
    [SerializeField]
    private int attackCounter = 0;

    /// <summary>
    /// determines whether or not the current combo should end
    /// </summary>
    bool endCombo = false;

    /// <summary>
    /// if TRUE, the most recent combo has ended and characters can start attacking again
    /// </summary>
    protected bool comboEnded = false;

    /// <summary>
    /// the timer that controls and cancels combos between attacks
    /// </summary>
    TimerFactory.Timer attackCounterTimer;

    /// <summary>
    /// third degree ability key
    /// </summary>
    const string thirdDegree = "Third Degree";

    /// <summary>
    /// big league ability key
    /// </summary>
    const string bigLeague = "Big League";

    /// <summary>
    /// attacking 1 ability key
    /// </summary>
    const string attacking1 = "Attacking 1";

    /// <summary>
    /// attacking 2 ability key
    /// </summary>
    const string attacking2 = "Attacking 2";

    /// <summary>
    /// shield ability key
    /// </summary>
    const string shield = "Shield";

    /// <summary>
    /// phase shift ability key
    /// </summary>
    const string phaseShift = "Phase Shift";

    /// <summary>
    /// reference to the parry swaft effect
    /// </summary>
    [SerializeField]
    Effect parrySwaft;

    /// <summary>
    /// stun timer that keeps track of how long the
    /// character should be stunned for
    /// </summary>
    TimerFactory.Timer stunTimer;

    /// <summary>
    /// onhit flash fade timer
    /// </summary>
    TimerFactory.Timer onHitFlashFadeTimer;

    /// <summary>
    /// onhit flash timer
    /// </summary>
    TimerFactory.Timer onHitFlashTimer;

    /// <summary>
    /// Holds the latest instance of each inflicted effect, keyed by the template asset's name.
    /// Inflict uses it to refuse reapplying an effect that is still running.
    /// </summary>
    Dictionary<string, Effect> activeEffects = new Dictionary<string, Effect>();

    /// <summary>
    /// getter for focus mana pool
    /// </summary>
    public float Focus {
        get { return focus; }
        set {
            // if we are overcharged on focus, don't overcharge it even
            // higher, (capped at 100)
            if (focus >= 100f && value >= focus) {
                return;
            }

            // if we're about to be caught with a negative value of focus,
            // don't proceed (we want it to be locked to 0)
            if (focus <= 0f && value <= focus) {
                return;
            }

            focus = value;
            // Every accepted change is pushed to the UI.
            GAME.Ui.UpdateFocus(focus);
        }
    }

    public AudioClip FootSteps {
        get {
            // Loaded on first use from the active location.
            if (footSteps == null) {
                footSteps = GAME.ActiveLocation.FootstepSound;
            }
            return footSteps;
        }
    }

    void Awake() {
        // A GameController tagged object must exist before any character wakes, otherwise this
        // line throws.
        GAME = GameObject.FindWithTag("GameController").GetComponent<GameController>();
        this.Animator = this.GetComponent<Animator>();
        this.Body = this.GetComponent<Rigidbody2D>();
        this.Ability = this.GetComponent<CharacterAbility>();
        this.Audio = this.GetComponent<AudioSource>();
        this.Sprite = this.GetComponent<SpriteRenderer>();
        this.Collider = this.GetComponent<CircleCollider2D>();

        shaderGUItext = Shader.Find("GUI/Text Shader");
        // The sprite's own shader and color are captured here, before any flash swaps them, so the
        // flash timers can restore them.
        shaderSpritesDefault = this.Sprite.material.shader;
        defaultColor = this.Sprite.color;
    }

    protected virtual void Start() {
        
        // The step interval scales inversely with speed. At 80 a step plays every 0.27s, and at
        // 160 every 0.135s. Move revives the timer using the current speed.
        footstepTimer = GAME.TimerFactory.CreateAnonymous(0.27f * (baseSpeed / speed), () => {
            if (this.Audio != null && FootSteps != null) {
                Audio.PlayOneShot(FootSteps, 0.25f * GameController.MasterVolume * GameController.SFXVolume);
            }

        });
        footstepTimer.Destroy(false);

        // If 0.5s pass without Attack restarting this timer, the combo counter resets and the
        // swing side returns to the left.
        attackCounterTimer = GAME.TimerFactory.CreateAnonymous(0.5f, () => {
            attackCounter = 0;
            this.Ability.swingingRight = false;
            comboEnded = true;
        });
        attackCounterTimer.Loop = true;

        stunTimer = GAME.TimerFactory.CreateAnonymous(1f, () => {

            stunned = false;
        });
        stunTimer.Destroy(false);

        // create a timer that fades out the color of the sprite
        // back to its default
        onHitFlashFadeTimer = GAME.TimerFactory.CreateAnonymous(1f, () => {
            this.Sprite.color = defaultColor;
        }, () => {
            onHitFlashFadeElapsedTime += Time.deltaTime;
            // Each frame the sprite lerps from its current color, with t equal to elapsed time
            // over 5. Over a 1s flash t only reaches 0.2, and then the completion callback snaps
            // the color back to default.
            Sprite.color = Color.Lerp(this.Sprite.color, defaultColor, onHitFlashFadeElapsedTime / 5f);
        });

        onHitFlashFadeTimer.onRevival = () => {
            // Reviving the timer restarts the fade from t 0.
            onHitFlashFadeElapsedTime = 0f;
        };

        // keep the timer stopped until it is revived
        onHitFlashFadeTimer.Destroy(false);

        // on-hit flash timer that restores the default shader and color
        onHitFlashTimer = GAME.TimerFactory.CreateAnonymous(1f, () => {
            Sprite.material.shader = shaderSpritesDefault;
            Sprite.color = defaultColor;
        });

        onHitFlashTimer.Destroy(false);
    }

    protected virtual void Update() {
        // we don't want the character to do anything if
        // they are dead
        if (alive == false) {
            return;
        }

        // Movement animations are driven here only when the ability cooldown is exactly zero, so
        // they never override an ability animation.
        if (this.Ability.cooldown == 0f) {
            if (this.Body.velocity != Vector2.zero) {
                this.Animator.Play("Moving");
            }
            else {
                this.Animator.Play("Idle");
            }
        }

        if (bypassChangesInTime == false) {
            // Focus regenerates at 100 per second unless the character bypasses time changes.
            Focus += 100f * Time.deltaTime;
        }
    }

    /// <summary>
    /// The character is marked dead last, after the cleanup and the knockback. Flash timers are
    /// stopped so they cannot restore the default look over the death look.
    /// </summary>
    public virtual void Kill(Transform source) {
        Audio.PlayOneShot(GAME.onDeath, 3f * GameController.MasterVolume * GameController.SFXVolume);
        this.Ability.ClearActiveAbility();
        this.Ability.DestroyAttackTelegraph();
        this.Animator.Play("Idle");
        this.onHitFlashFadeTimer.Destroy(false);
        this.onHitFlashTimer.Destroy(false);

        this.Sprite.material.shader = this.shaderGUItext;
        this.Sprite.color = new Color(255, 255, 0);
        this.Knockback(source.position, 660f);
        this.alive = false;
    }

    public virtual void Kill(Character aggressor) {
        // The aggressor is notified before any of this character's own cleanup.
        aggressor.OnKill(this);
        Audio.PlayOneShot(GAME.onDeath, 3f * GameController.MasterVolume * GameController.SFXVolume);
        this.Ability.ClearActiveAbility();
        this.Ability.DestroyAttackTelegraph();
        this.Animator.Play("Idle");
        this.onHitFlashFadeTimer.Destroy(false);
        this.onHitFlashTimer.Destroy(false);

        this.Sprite.material.shader = this.shaderGUItext;
        this.Sprite.color = new Color(255, 255, 0);
        this.Knockback(aggressor.transform.position, 660f);
        this.alive = false;
    }

    public virtual float OnHit(Transform source, float damage) {
        if (this.godded) {
            return 0f;
        }

        // Health is not clamped at zero. Kill runs only on the hit that first takes a living
        // character to zero or below.
        Health -= damage;
        if (Health <= 0f && this.alive == true) {
            Kill(source);
        }

        return damage;
    }

    public virtual float OnHit(Character aggressor, float damage) {
        Ability activeAbility = aggressor.Ability.activeAbility;
        // The ability's on-hit logic runs before the godded check, so its effects apply even when
        // no damage is taken.
        activeAbility.OnHit(this, aggressor, GAME);

        if (this.godded) {
            return 0f;
        }

        Health -= (damage * aggressor.Damage);
        if (Health <= 0f && this.alive == true) {
            Kill(aggressor);
        }

        return damage * aggressor.Damage;
    }

    public virtual void OnEnterCombat(Character aggressor) {
        // prevent an enemy from having multiple targetable instances of the
        // same character
        if (this as Player == null && aggressors.Contains(aggressor)) {
            return;
        }

        // the player only keeps a single aggressor at a time
        if (this as Player != null && aggressors.Count >= 1) {
            return;
        }

        aggressors.Add(aggressor);
    }

    public virtual void OnLeaveCombat(Character aggressor) {
        aggressors.Remove(aggressor);
    }

    /// <summary>
    /// pushes the character back away from a specific location with a certain amount of force
    /// </summary>
    /// <param name="source"></param>
    /// <param name="units"></param>
    public void Knockback(Vector3 source, float units) {
        // The push points away from the source. A source at this exact position gives a zero
        // vector, so no force is applied.
        this.Body.AddForce((this.transform.position - source).normalized * units);
    }

    /// <summary>
    /// pushes the character towards the direction they are facing with a certain amount of force
    /// </summary>
    /// <param name="source"></param>
    /// <param name="units"></param>
    public void RelativeKnockback(Vector3 source, float units) {
        // The vector is taken in the body's local space, so it pushes relative to facing.
        this.Body.AddRelativeForce(source.normalized * units);
    }

    /// <summary>
    /// wraps the move function but instead includes a destination vector
    /// </summary>
    /// <param name="destination"></param>
    /// <param name="speedMod"></param>
    public void MoveToDestination(Vector3 destination, float speedMod = 1f) {
        Vector3 direction = (destination - this.transform.position).normalized;
        Move(direction, speedMod);
    }

    /// <summary>
    /// pushes the character towards a direction with a certain amount of force
    /// </summary>
    /// <param name="direction"></param>
    /// <param name="speedMod"></param>
    public void Move(Vector3 direction, float speedMod = 1f) {
        // Movement is ignored while an ability is busy, while stunned, dead or interacting.
        if (this.Ability.busy == true) {
            return;
        }

        if (stunned == true) {
            return;
        }

        if (alive == false) {
            return;
        }

        if (interacting == true) {
            return;
        }

        // The force is scaled by the time bypass factor so characters that ignore time scale keep
        // their usual speed.
        this.Body.AddForce(direction * this.speed * speedMod * calculateTimeBypassMod());

        if (this.Ability.activeAbility == null) {
            // The animation plays at the move's speed factor, so a 0.1 wander walks at a tenth of
            // normal animation speed.
            this.Animator.speed = speedMod;
        }

        if (footstepTimer.IsFinished()) {
            footstepTimer.Revive(0.27f * (baseSpeed / speed));
        }
    }

    /// <summary>
    /// heals the current character with a certian amount of health
    /// </summary>
    /// <param name="amount"></param>
    public virtual void Heal(float amount) {
        // Health is clamped to MaximumHealth. At 90 of 100, healing 25 gives 100.
        if (Health + amount > MaximumHealth) {
            Health = MaximumHealth;
        }
        else {
            Health += amount;
        }
    }

    /// <summary>
    /// orients the character to face a location
    /// </summary>
    /// <param name="target"></param>
    /// <param name="targetIsScreenPoint"></param>
    /// <param name="isDirection"></param>
    public void Turn(Vector3 target, bool targetIsScreenPoint = false, bool isDirection = false) {
        // A busy ability blocks turning unless it allows it. Activeness is checked only through
        // busy.
        if (this.Ability.busy == true && this.Ability.activeAbility.allowTurning == false) {
            return;
        }

        if (stunned == true) {
            return;
        }

        if (isDirection == true) {
            // The angle is measured from the +x axis. With isDirection, the target is taken as a
            // direction rather than a point.
            angleToTurn = Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg;
        } else if (targetIsScreenPoint == true) {
            // For screen points, the character's position is converted to screen space first, so
            // both operands share the same space.
            Vector3 screenPoint = target - Camera.main.WorldToScreenPoint(transform.position);
            angleToTurn = Mathf.Atan2(screenPoint.y, screenPoint.x) * Mathf.Rad2Deg;
        } else {
            Vector3 difference = target - transform.position;
            angleToTurn = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        }

        // The 90 degrees are subtracted because the sprite faces +y. A target straight above gives
        // 90 degrees and therefore no rotation.
        Quaternion targetrotation = Quaternion.AngleAxis(angleToTurn - 90, Vector3.forward);
        if (turnSmoothing == 0f) {
            this.transform.rotation = targetrotation;
        } else {
            // Turning is capped at turnSmoothing degrees per second. At 1000 that is about 16.7
            // degrees per frame at 60 fps.
            this.transform.rotation = Quaternion.RotateTowards(this.transform.rotation, targetrotation, turnSmoothing * Time.deltaTime);
        }
    }

    /// <summary>
    /// main attack function for characters
    /// </summary>
    public virtual bool Attack() {
        // The combo reset timer is stopped on every attempt, even one that fails because an
        // ability is still active.
        comboEnded = false;
        this.attackCounterTimer.Destroy(false);
        if (this.Ability.activeAbility != null) {
            return false;
        }

        // prioritize combo moves are a varying count of achieved combos
        if (attackCounter >= 2) {
            endCombo = true;
            if (attackCounter == 2) {
                if (this.Ability.UseAbility(thirdDegree)) {
                    attackCounter++;
                    return true;
                } else if (this.Ability.HasAbility(thirdDegree)) {
                    // If the character owns a finisher that could not fire now, the combo is kept
                    // alive and a basic swing is tried instead.
                    endCombo = false;
                }
                else if (this.Ability.HasAbility(bigLeague)) {
                    endCombo = false;
                }
            }

            if (attackCounter == 3) {
                if (this.Ability.UseAbility(bigLeague)) {
                    attackCounter++;
                    return true;
                }
                else if (this.Ability.HasAbility(bigLeague)) {
                    endCombo = false;
                }
            }

            // When no finisher is owned, the combo is marked ended. The basic swing below still
            // runs.
            if (endCombo) {
                this.attackCounterTimer.Destroy(true);
                comboEnded = true;
            }
        }

        // play the appropriate anmation
        if (this.Ability.swingingRight == true) {
            if (this.Ability.UseAbility(attacking2)) {
                attackCounter++;
                return true;
            }
        }
        else if (this.Ability.UseAbility(attacking1)) {
            attackCounter++;
            return true;
        }

        return false;
    }

    /// <summary>
    /// shield, used specifically only for unwavering stance enhancement
    /// </summary>
    /// <returns></returns>
    public bool Shield() {
        return this.Ability.UseAbility(shield, false, true);
    }

    public bool Unshield() {
        return this.Ability.UseAbility(shield, false, false);
    }

    /// <summary>
    /// enables focus mode, player-only.
    /// </summary>
    public void EnableFocus() {
        // Phase shift cannot start with no focus left.
        if (focus <= 0) {
            return;
        }

        this.Ability.UseAbility(phaseShift, false, true);
    }

    /// <summary>
    /// modifies the stun duration if the enemy is parrying
    /// </summary>
    public float Parry(Character aggressor = null, Transform source = null) {
        // The parrying character applies the parry effect to itself and is knocked back from the
        // attacker, or from the given source.
        Inflict(parrySwaft);

        // knockback source
        if (aggressor != null) {
            Knockback(aggressor.transform.position, 500f);
        } else if (source != null) {
            Knockback(source.position, 500f);
        }

        // The caller multiplies the stun duration by this value. A 0.5s stun becomes 3s.
        return 6f;
    }
    /// <summary>
    /// stuns this character
    /// </summary>
    /// <param name="duration"></param>
    /// <param name="aggressor"></param>
    /// <param name="source"></param>
    public void Stun(float duration, Character aggressor = null, Transform source = null) {
        // if the stun has no duration at all, don't bother
        if (duration <= 0f) {
            return;
        }

        // if we are the player, also don't bother
        if (this as Player != null) {
            return;
        }

        // we also shouldn't stun if we are dead
        if (alive == false) {
            return;
        }

        // A stun that lands while a short ability is active, one lasting 1/3s or less, counts as a
        // parry.
        if (this.Ability.busy == true && this.Ability.activeAbility.duration <= 1f / 3f) {
            duration *= this.Parry(aggressor, source);
        }

        // cease attacking
        this.Ability.ClearActiveAbility();
        this.Ability.DestroyAttackTelegraph();
        // The stun cancels the current ability and its telegraph, and resets the combo counter to
        // zero.
        this.attackCounter = 0;


        this.stunned = true;

        // A fresh stun uses the full duration. Stunning again while already stunned only adds a
        // third, so a 3s stun extends the current one by 1s.
        if (stunTimer.IsFinished()) {
            stunTimer.Revive(duration);
        }
        else {
            stunTimer.Extend(duration / 3);
        }
    }

    /// <summary>
    /// readjusts the current movement speed of the character
    /// </summary>
    private void RecalculateSpeed() {
        // Speed is rebuilt from the base by multiplying in every active effect. Two 0.5 effects
        // give 20, and with no effects the base is restored, replacing any speed set in the
        // inspector.
        speed = baseSpeed;

        foreach (Effect effect in MovementMultEffects) {
            speed *= effect.magnitude;
        }
    }

    public LinkedList<Effect> MovementMultEffects {
        get {
            return movementMultEffects;
        }
    }

    /// <summary>
    /// apply a speed bonus or setback effect
    /// </summary>
    /// <param name="effect"></param>
    public void AddSpeedMult(LinkedListNode<Effect> effect) {
        // The node is added before recalculating so the new multiplier is included. The UI status
        // circle is tied to the same node.
        MovementMultEffects.AddLast(effect);
        RecalculateSpeed();
        GAME.Ui.CreateStatusCircle(effect);
    }

    /// <summary>
    /// remove a speed boons or setbacks due the the effect ending
    /// </summary>
    /// <param name="effect"></param>
    public void RemoveSpeedMult(LinkedListNode<Effect> effect) {
        MovementMultEffects.Remove(effect);
        RecalculateSpeed();
        GAME.Ui.RemoveStatusCircle(effect);
    }

    public virtual void OnDamage(Character victim) { }

    public virtual void OnKill(Character victim) { }

    public LinkedList<Effect> VisualEffects {
        get {
            return visualEffects;
        }
    }

    public LinkedList<Effect> PassiveEffects {
        get {
            return passiveEffects;
        }
    }

    public void FlashFadeColor(Color color, float duration) {
        if (!alive) {
            return;
        }
        Sprite.color = color;
        onHitFlashFadeTimer.Revive(duration);
    }

    public void FlashColor(Color color, float duration) {
        if (alive == false) {
            return;
        }
        Sprite.material.shader = shaderGUItext;
        Sprite.color = color;
        onHitFlashTimer.Revive(duration);
    }

    /// <summary>
    /// corrects this entity's physics values if it is immune/can bypass changes in time
    /// </summary>
    public float calculateTimeBypassMod() {
        // This undoes the time scale. At a timeScale of 0.5 the factor is 2, so forces match
        // normal time.
        return (bypassChangesInTime == true ? 1f / Time.timeScale : 1f);
    }

    public void Inflict(Effect effect, float customDuration = 0f, float customMagnitude = 1f) {
        // An effect with the same name is not reapplied while the earlier one is still running.
        // Once it has finished, a fresh copy replaces it.
        if (activeEffects.ContainsKey(effect.name)) {
            if (activeEffects[effect.name].IsFinished() == false) {
                return;
            }
        }

        // Each infliction works on its own copy, so the shared effect asset itself is never
        // changed.
        Effect newEffect = Instantiate(effect);
        newEffect.Inflict(GAME.TimerFactory, this, customDuration, customMagnitude);
        activeEffects[effect.name] = newEffect;
    }
}
