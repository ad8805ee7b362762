/*
 * Player-specific character behaviour layered over Character. It drives the health bar, the
 * critical-health screen, camera kicks on hits, the kill counter and the switch between combat and
 * idle music. It also owns lock-on, which picks the enemy nearest the mouse cursor, marks it with
 * an effect and turns the player toward it every frame until it is released.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player : Character
{
  [SerializeField]
  private Effect lockOnEffect;
  private Character lockedTarget;
  private Effect lockOnEffectReference;

  public List<AudioSource> crowdSources;

  private MainCamera mainCamera;

  private int previousAggressorsCount;

  public int kills = 0;

  protected override void Start()
  {
    base.Start();
    mainCamera = GAME.MainCamera;
  }

  protected override void Update()
  {
    base.Update();
    // While locked on, facing follows the target. PlayerInput stops turning toward the mouse in
    // this case.
    if (lockedTarget != null)
    {
      Turn(lockedTarget.transform.position);
    }
  }

  public override float OnHit(Character aggressor, float damage)
  {
    damage = base.OnHit(aggressor, damage);

    GAME.Ui.UpdateHealthBar(Health);
    // The critical screen shows only when health is above 0 and at most 33 after a damaging hit.
    if (Health <= 33 && Health > 0 && damage > 0)
    {
      GAME.Ui.DisplayCriticalScreen();
    }

    // The camera kick scales with the force of the aggressor's current ability, times 1.5.
    mainCamera.KnockbackCamera((transform.position - aggressor.transform.position).normalized, aggressor.Ability.activeAbility.impactForce * 1.5f);

    return damage;
  }

  public override void Kill(Character aggressor)
  {
    base.Kill(aggressor);

    GAME.OnPlayerDeath();
    GAME.Music.StopPlay();
  }

  public override float OnHit(Transform source, float damage)
  {
    damage = base.OnHit(source, damage);

    GAME.Ui.UpdateHealthBar(Health);
    if (Health <= 33 && Health > 0 && damage > 0)
    {
      GAME.Ui.DisplayCriticalScreen();
    }

    // Hits from a plain Transform use a fixed kick strength.
    mainCamera.KnockbackCamera((transform.position - source.position).normalized, 6000f);

    return damage;
  }

  public override void Kill(Transform source)
  {
    base.Kill(source);

    GAME.OnPlayerDeath();
    GAME.Music.StopPlay();
  }

  public override void OnKill(Character victim)
  {
    base.OnKill(victim);

    kills++;

    GAME.Ui.UpdateKills(kills);
  }

  public override void OnEnterCombat(Character aggressor)
  {
    // The count is taken before the base call so the first aggressor can be told apart from later
    // ones.
    previousAggressorsCount = aggressors.Count;

    base.OnEnterCombat(aggressor);

    if (previousAggressorsCount == 0)
    {
      inCombat = true;
      GAME.Music.PlayCombat();
    }
  }

  public override void OnLeaveCombat(Character aggressor)
  {
    base.OnLeaveCombat(aggressor);

    // Leaving combat with the locked target drops the lock so it cannot outlive the fight.
    if (aggressor == lockedTarget)
    {
      ReleaseLockOnTarget();
    }

    if (this.aggressors.Count == 0)
    {
      inCombat = false;

      GAME.Music.PlayIdle();
    }
  }

  public override void Heal(float amount)
  {
    // The critical screen is dismissed only when this heal lifts health from at most 33 to above
    // 33.
    if (Health <= 33 && amount + Health > 33)
    {
      GAME.Ui.SleepCriticalScreen();
    }

    base.Heal(amount);

    GAME.Ui.UpdateHealthBar(Health);
  }

  public Character LockedTarget
  {
    get { return lockedTarget; }
  }

  public bool IsLockingOn()
  {
    if (lockedTarget == null)
    {
      return false;
    }
    return true;
  }

  public void ReleaseLockOnTarget()
  {
    if (!this.Ability.HasAbility("Lock On")) return;

    if (lockedTarget == null)
    {
      return;
    }


    lockedTarget = null;
    lockOnEffectReference.Finish();
    Destroy(lockOnEffectReference);
    lockOnEffectReference = null;
  }

  public void LockOnTarget()
  {
    // Lock-on is owned like an ability. Without "Lock On" both locking and releasing do nothing.
    if (!this.Ability.HasAbility("Lock On")) return;
    if (lockedTarget != null)
    {
      return;
    }

    Character closestEnemy = null;
    float smallestDistance = 0f;

    foreach (Character enemy in GAME.ActiveEnemies)
    {
      if (enemy == null) continue;
      // Distance is measured in screen pixels between the enemy and the cursor, not in world
      // space.
      float dist = Vector2.Distance(Camera.main.WorldToScreenPoint(enemy.transform.position), Input.mousePosition);

      if (closestEnemy == null || dist < smallestDistance)
      {
        closestEnemy = enemy;
        smallestDistance = dist;
      }
    }

    if (closestEnemy == null)
    {
      return;
    }

    lockedTarget = closestEnemy;
    // A fresh effect copy marks the target. ReleaseLockOnTarget finishes and destroys it.
    lockOnEffectReference = Instantiate(lockOnEffect);
    lockOnEffectReference.Inflict(GAME.TimerFactory, lockedTarget);
  }
}
