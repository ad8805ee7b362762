using UnityEngine;

/// <summary>
/// multiplies the target's movement speed by the magnitude while it runs
/// </summary>
[CreateAssetMenu(menuName = "Effect/Movement Speed")]
public class MovementSpeedEffect : Effect {

    protected override void Apply() {
        target.AddSpeedMult(node);
    }

    protected override void Unapply() {
        target.RemoveSpeedMult(node);
    }
}
