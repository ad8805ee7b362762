using UnityEngine;

/// <summary>
/// multiplies the target's attack speed by the magnitude while it runs
/// </summary>
[CreateAssetMenu(menuName = "Effect/Attack Speed")]
public class AttackSpeedEffect : Effect {

    protected override void Apply() {
        target.Ability.AddAttackSpeedMult(node);
    }

    protected override void Unapply() {
        target.Ability.RemoveAttackSpeedMult(node);
    }
}
