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
    // A second hit on the same target in one use slows time and adds a heavy knockback scaled by
    // 1/timeScale, e.g. 20 times at a scale of 0.05.
    if (target.alive && firstHit.Contains(target))
    {
      base.SlowTime(GAME, 0f, 0.05f);
      base.PlayImpact(target, 2);
      Effect reference = Instantiate(extremeForceReference);

      reference.Inflict(GAME.TimerFactory, target);

      base.Knockback(target, aggressor, 1 / Time.timeScale);
    }
    else
    {
      base.PlayImpact(target, 1);
    }

    // Targets are added on every hit, so only the second and later hits count as repeats.
    firstHit.Add(target);
    base.Stun(target, aggressor);
    base.FlashWhite(target);
    base.Knockback(target, aggressor, 0.25f);
  }

  public override void OnUse(Character aggressor, GameController GAME)
  {
    // Cleared on each use so repeats are counted per swing.
    firstHit.Clear();
    base.OnUse(aggressor, GAME);
    base.FadeFlashColor(aggressor, Color.blue);
    base.ConstantForce(GAME, aggressor, 0.5f, operatingForce);
  }
}
