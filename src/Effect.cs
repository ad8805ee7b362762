using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A status effect. Inflict works on a copy of the asset: it applies the effect to a character,
/// ticks it for its duration and undoes it when the timer ends or Finish is called.
/// </summary>
[CreateAssetMenu(menuName = "Effect/Passive")]
public class Effect : ScriptableObject {

    /// <summary>
    /// seconds the effect lasts, counting down while it runs
    /// </summary>
    public float duration;

    /// <summary>
    /// the strength of the effect, e.g. a speed multiplier
    /// </summary>
    public float magnitude = 1f;

    /// <summary>
    /// an object shown on the target while the effect runs, may be none
    /// </summary>
    [SerializeField]
    GameObject inflictObject;

    protected Character target;
    protected LinkedListNode<Effect> node;
    protected float originalDuration;
    protected GameObject inflictObjectReference;
    TimerFactory.Timer timer;
    bool finished;

    /// <summary>
    /// A non-zero customDuration replaces the duration; customMagnitude scales the magnitude.
    /// </summary>
    public void Inflict(TimerFactory timerFactory, Character target, float customDuration = 0f, float customMagnitude = 1f) {
        this.target = target;
        if (customDuration != 0f) {
            duration = customDuration;
        }
        magnitude *= customMagnitude;
        originalDuration = duration;
        node = new LinkedListNode<Effect>(this);

        if (inflictObject != null) {
            inflictObjectReference = Instantiate(inflictObject, target.transform.position, target.transform.rotation, target.transform);
        }

        Apply();
        timer = timerFactory.CreateAnonymous(duration, Finish, Tick);
    }

    /// <summary>
    /// the base effect only sits in the character's passive list
    /// </summary>
    protected virtual void Apply() {
        target.PassiveEffects.AddLast(node);
    }

    protected virtual void Unapply() {
        target.PassiveEffects.Remove(node);
    }

    /// <summary>
    /// duration follows the time the timer has left
    /// </summary>
    public virtual void Tick() {
        duration = timer.Duration;
    }

    /// <summary>
    /// Runs once, whether the timer ended or the effect was cut short.
    /// </summary>
    public void Finish() {
        if (finished) {
            return;
        }
        finished = true;

        if (timer != null) {
            timer.Destroy(false);
        }
        Unapply();
        if (inflictObjectReference != null) {
            Destroy(inflictObjectReference);
        }
    }

    public bool IsFinished() {
        return finished;
    }
}
