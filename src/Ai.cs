using System;
using UnityEngine;

/// <summary>
/// AI class for in-game enemies
/// </summary>
public class Ai : Character {
    /// <summary>
    /// if set, the current target intended to be attacked
    /// </summary>
    private Character currentTarget;

    /// <summary>
    /// if a random location has been designated for idle purposes
    /// </summary>
    private bool randomDestinationIssued = false;

    /// <summary>
    /// the location to wander to while idling
    /// </summary>
    private Vector2 randomDestination;

    /// <summary>
    /// the distance to the target within which the enemy starts attacking
    /// </summary>
    public float beginAttackRange;

    /// <summary>
    /// if TRUE, the enemy will not currently attack the player
    /// </summary>
    public bool passive = false;

    /// <summary>
    /// lazy reference to the player
    /// </summary>
    Player player;

    /// <summary>
    /// a timer to fire at regular intervals for target evaluation processes.
    /// </summary>
    TimerFactory.Timer evaluateTargetsTimer;

    /// <summary>
    /// if TRUE, enemy combat works differently to be more fitting for
    /// arena mode fights
    /// </summary>
    bool hordeMode = false;

    /// <summary>
    /// if TRUE, the enemy will continue attack until combo is broken
    /// </summary>
    public bool exhaustiveCombatant = false;

    /// <summary>
    /// if TRUE, this enemy is in the middle of attacking
    /// </summary>
    bool exhausting = false;

    /// <summary>
    /// if TRUE, this enemy will consistently face their target
    /// </summary>
    public bool stickyCombatant = false;

    /// <summary>
    ///  the focus of the enemy in combat
    /// </summary>
    Vector3 targetPos;

    /// <summary>
    /// the current position of the enemy
    /// </summary>
    Vector3 pos;

    /// <summary>
    /// open field to set the distance within which the enemy spots the player
    /// </summary>
    [SerializeField] private float sightRadius = 10f;

    /// <summary>
    /// base setup before game start
    /// </summary>
    protected override void Start() {
        base.Start();
        GAME.AddEnemy(this);

        player = GAME.Player;
        // Targets are chosen only on this 0.5s looping timer, so currentTarget can lag up to half
        // a second behind the aggressor list.
        evaluateTargetsTimer = GAME.TimerFactory.CreateAnonymous(0.5f, EvaluateTargets);
        evaluateTargetsTimer.Loop = true;

        // if this is an arena round, this enemy keeps an overall 'sight' on the player
        // in-case they hide in a spot player line of sight wouldn't give them away
        if (GAME.IsArena()) {
            hordeMode = true;
        }
    }

    /// <summary>
    /// spots the player and either fights or wanders around
    /// </summary>
    void FixedUpdate() {
        // abort if this enemy has died
        if (this.alive == false) {
            return;
        }

        // abort if this enemy is set to passive
        if (this.passive == true) {
            return;
        }

        // abort if this enemy can't be interacted with at the moment
        if (this.interacting == true) {
            return;
        }

        // refetch player if our current reference to them is void
        if (player == null) {
            player = GAME.Player;
        }

        // run some distance checks if not in horde mode
        if (!hordeMode) {
            if (Vector3.Distance(player.transform.position, transform.position) <= sightRadius) {
                OnSight(player);
            }
        }
        else {
            // In horde mode the player is sighted every step, whatever the distance.
            OnSight(player);
        }

        // finally, if we have a viable target, engage in combat
        // else, wander around
        if (currentTarget == null) {
            this.Idle();
        }
        else {
            this.Combat();
        }
    }

    /// <summary>
    /// sorts potential targets from the lowest to the highest distance away from the enemy
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    int CompareTargetsByDistance(Character x, Character y) {
        // if the two targets are missing or dead, treat them as equal
        if (x == null || x.alive == false) {
            if (y == null || y.alive == false) {
                return 0;
            }
            else {
                return -1;
            }
        }

        // if the second target is missing, the first one goes after it
        if (y == null) {
            return 1;
        }

        // evaluate distance away from the enemy
        return Vector2.Distance(x.transform.position, this.transform.position).CompareTo(
            Vector2.Distance(y.transform.position, this.transform.position)
        );
    }

    /// <summary>
    /// ran at fixed increments, evaluates the target with the lowest distance away from the enemy
    /// </summary>
    void EvaluateTargets() {
        // With no aggressors the previous target stays in place. It is cleared only by OnSightLoss
        // or by the check below.
        if (this.aggressors.Count == 0) {
            return;
        }

        aggressors.Sort(CompareTargetsByDistance);
        // Only the first entry after sorting is considered. If it is dead or untargetable, the AI
        // has no target until the next evaluation.
        currentTarget = aggressors[0];

        if (currentTarget.alive == false || currentTarget.targetable == false) {
            currentTarget = null;
        }
    }

    /// <summary>
    /// lets this enemy wander around aimlessly
    /// </summary>
    void Idle() {
        // set a new random destination
        if (randomDestinationIssued == false) {
            // After 3s the named timer clears the flag, which picks a new destination. Until then
            // the AI keeps heading to the old one.
            GAME.TimerFactory.Create(this.name + " changeDirection", 3f, () => { randomDestinationIssued = false; });
            // Each offset is an integer from -50 to 49 per axis, because the upper bound of
            // Random.Range is exclusive for ints.
            randomDestination = (Vector2)this.transform.position + new Vector2(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(-50, 50));
            randomDestinationIssued = true;
        }

        // move to said new random destination and orient to face it
        MoveToDestination(randomDestination, 0.1f);
        Turn(randomDestination);
    }

    /// <summary>
    /// main combat logic
    /// </summary>
    void Combat() {
        targetPos = currentTarget.transform.position;
        pos = this.transform.position;

        // if the target is far away, we first want to get closer.
        // unless we have exhaustive priority then we want to make
        // combos resulting in knockbacks a priority.
        if (Vector3.Distance(pos, targetPos) > this.beginAttackRange) {
            // While an exhaustive combo is running, the AI keeps attacking from out of range
            // instead of closing in, until the combo ends.
            if (this.exhausting == true) {
                if (this.stickyCombatant == false) {
                    Turn(targetPos);
                }

                Attack();
                if (this.comboEnded == true) {
                    this.exhausting = false;
                }
            }
            else {
                // A sticky combatant stands still while an attack is being readied. Others keep
                // chasing.
                if (this.Ability.IsReadyingAttack() == true) {
                    if (this.stickyCombatant == true) {
                        return;
                    }
                }
                Turn(targetPos);
                MoveToDestination(targetPos, 1f);
            }
        }
        else {
            // Sticky combatants never turn while in attack range, so they strike in whatever
            // direction they already face.
            if (this.stickyCombatant == false) {
                Turn(targetPos);
            }
            bool attacked = Attack();
            if (attacked && this.exhaustiveCombatant) {
                this.exhausting = true;
            }
        }
    }

    /// <summary>
    /// kills this AI, only to be called by the player
    /// </summary>
    /// <param name="aggressor"></param>
    public override void Kill(Character aggressor) {
        // The base Kill runs first and notifies the aggressor through OnKill before combat links
        // are dropped. The player is always paid one skill point, whoever landed the kill.
        base.Kill(aggressor);
        this.aggressors.Clear();
        aggressor.OnLeaveCombat(this);
        this.OnLeaveCombat(aggressor);
        GAME.SpawnDrop(this.transform.position);
        GAME.Player.Ability.GiveSkillPoints(1);
        GAME.RemoveEnemy(this);
    }

    /// <summary>
    /// called whenever something is in range
    /// </summary>
    /// <param name="target"></param>
    public void OnSight(Character target) {
        if (target.alive == false || this.alive == false) {
            return;
        }

        // we don't want the enemy to consider interactive objects
        // as targets
        if (target as Player == null) {
            return;
        }

        // if a potential target isn't actually targetable, don't
        // add them to the target list
        if (target.targetable == false) {
            return;
        }

        // run the combat entry counterparts for both sides
        // as the AI will be wandering around.
        target.OnEnterCombat(this);
        this.OnEnterCombat(target);
    }

    /// <summary>
    /// called when something goes out of sight range
    /// </summary>
    /// <param name="target"></param>
    public void OnSightLoss(Character target) {
        // Combat links are dropped in both directions, and the AI stops pursuing the lost target
        // at once instead of waiting for the next evaluation.
        target.OnLeaveCombat(this);
        this.OnLeaveCombat(target);

        if (currentTarget == target) {
            currentTarget = null;
        }
    }
}
