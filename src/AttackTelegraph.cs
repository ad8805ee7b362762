using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// controls a sprite next to the character that warns of an incoming attack
/// </summary>
[CreateAssetMenu(menuName = "Effect/Attack Telegraph")]
public class AttackTelegraph : Effect {

    /// <summary>
    /// the sprite renderer of the telegraph 
    /// </summary>
    SpriteRenderer sprite;


    /// <summary>
    /// when created
    /// </summary>
    protected override void Apply() {
        // The node is owned by this effect, and Unapply removes the same node.
        target.VisualEffects.AddLast(node);
        sprite = inflictObjectReference.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// when destroyed
    /// </summary>
    protected override void Unapply() {
        // Remove throws if the node is no longer in the list, for example after it was cleared
        // elsewhere. That case is ignored.
        try {
            target.VisualEffects.Remove(node);
        } catch {
            // do nothing
        }
    }

    /// <summary>
    /// called regularly between every tick
    /// </summary>
    public override void Tick() {
        base.Tick();
        // The ratio is 1 when the effect starts and falls toward 0, so the sprite shifts from
        // green to red as the attack nears.
        sprite.color = Color.Lerp(Color.red, Color.green, duration / originalDuration);
        sprite.transform.rotation = target.transform.rotation;
    }
}
