/*
 * Attack that keeps thrusting forward for 0.25 s after the base use, with a green fade flash.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Unique Abilities/Moving Attack")]
public class UAbilityMovingAttack : Ability
{
  public override void OnUse(Character aggressor, GameController GAME)
  {
    base.OnUse(aggressor, GAME);
    ConstantForce(GAME, aggressor, 0.25f, operatingForce);
    FadeFlashColor(aggressor, new Color(0, 255, 0, 255));
  }
}
