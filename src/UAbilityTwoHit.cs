/*
 * Two-hit attack: the first hit on a target during one use is light. Hitting the same living
 * target again during that use slows time, plays a louder impact and applies an extreme-force
 * effect.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Unique Abilities/Two Hit")]
public class UAbilityTwoHit : Ability
{
  [SerializeField]
  private Effect extremeForceReference;
  private List<Character> firstHit = new List<Character>();

  public override void OnHit(Character target, Character aggressor, GameController GAME)
  {
    if (target.alive && firstHit.Contains(target))
    {
      SlowTime(GAME);
      PlayImpact(target, 2);
      Effect reference = Instantiate(extremeForceReference);

      reference.Inflict(GAME.TimerFactory, target);

      // The knockback is scaled by the inverse of the current timeScale. For example, 0.05
      // multiplies it by 20.
      Knockback(target, aggressor, 1 / Time.timeScale);
    }
    else
    {
      PlayImpact(target);
    }

    firstHit.Add(target);
    Stun(target, aggressor);
    FlashWhite(target);
    Knockback(target, aggressor, 0.25f);
  }

  public override void OnUse(Character aggressor, GameController GAME)
  {
    // Cleared on each use, so only hits from the same swing count as a second hit.
    firstHit.Clear();
    base.OnUse(aggressor, GAME);
    FadeFlashColor(aggressor, Color.blue);
    ConstantForce(GAME, aggressor, 0.5f, operatingForce);
  }
}
