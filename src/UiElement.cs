/*
 * Base class for UI pieces that slide between a sleep and an awake local position. Start registers
 * the element with GameController's Ui and snaps it to the position that matches its awake flag.
 * UiAwake and UiSleep cancel the opposite timer, set the flag, play a feedback sound, and start a
 * timer named after the object. Each tick of that timer calls TransitionTick and its end calls
 * TransitionEnd; subclasses override these hooks to animate differently. The UpdateDisplay
 * overloads are empty hooks, and the parameterless one runs on every wake or sleep.
 */
using UnityEngine;

public class UiElement : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so UiAwake or UiSleep called before this element's Start would hit a null
    /// GAME.
    /// </summary>
    [HideInInspector] public GameController GAME;

    public bool awake;
    [SerializeField] protected Vector3 sleepPos;
    [SerializeField] protected Vector3 awakePos;
    public float duration;
    /// <summary>
    /// Seconds into the current transition; reset to 0 when the timer finishes.
    /// </summary>
    protected float elapsedTime;
    protected bool currentlyTransitioning = false;

    [SerializeField] protected AudioClip toggleFeedback;
    [SerializeField] protected AudioClip positiveFeedback;
    [SerializeField] protected AudioClip negativeFeedback;

    protected virtual void Start()
    {
        GAME = GameObject.FindWithTag("GameController").GetComponent<GameController>();
        GAME.Ui.Register(this);

        // Jumps straight to the final position with no animation or sound.
        if (awake)
            TransitionEnd(false);
        else
            TransitionEnd(true);
    }

    public virtual void TransitionStart(bool goingToSleep)
    {
        // Jumps to the opposite end first, so reversing a transition partway through restarts it
        // from that end.
        if (goingToSleep)
            transform.localPosition = awakePos;
        else
            transform.localPosition = sleepPos;
    }

    public virtual void TransitionTick(bool goingToSleep)
    {
        // The lerp starts from the current position rather than the start, with t = elapsedTime /
        // duration, so the movement eases out. With a duration of 0.5 and 0.25 elapsed, the
        // element covers half the remaining distance each tick.
        if (goingToSleep)
            transform.localPosition = Vector3.Lerp(transform.localPosition, sleepPos, elapsedTime / duration);
        else
            transform.localPosition = Vector3.Lerp(transform.localPosition, awakePos, elapsedTime / duration);
    }

    public virtual void TransitionEnd(bool goingToSleep)
    {
        if (goingToSleep)
            transform.localPosition = sleepPos;
        else
            transform.localPosition = awakePos;
    }

    public void ToggleWake()
    {
        if (awake)
            UiSleep();
        else
            UiAwake();
    }

    public void UiAwake()
    {
        // Cancels a running sleep timer by name so the two transitions do not compete.
        GAME.TimerFactory.Destroy($"{name} Sleep", false);

        awake = true;
        currentlyTransitioning = true;
        TransitionStart(false);

        GAME.Audio.PlayOneShot(toggleFeedback, GameController.MasterVolume * GameController.SFXVolume);

        // The first lambda sets the final position and resets elapsedTime; the second advances the
        // lerp each frame using Time.deltaTime.
        GAME.TimerFactory.Create($"{name} Awake", duration, () =>
        {
            TransitionEnd(false);
            currentlyTransitioning = false;
            elapsedTime = 0;
        }, () =>
        {
            TransitionTick(false);
            elapsedTime += Time.deltaTime;
        });

        // Runs right away, before the slide finishes, so the content is already current as the
        // element moves.
        UpdateDisplay();
    }

    public void UiSleep()
    {
        GAME.TimerFactory.Destroy($"{name} Awake", false);

        awake = false;
        currentlyTransitioning = true;
        TransitionStart(true);

        GAME.Audio.PlayOneShot(toggleFeedback, GameController.MasterVolume * GameController.SFXVolume);

        GAME.TimerFactory.Create($"{name} Sleep", duration, () =>
        {
            TransitionEnd(true);
            currentlyTransitioning = false;
            elapsedTime = 0;
        }, () =>
        {
            TransitionTick(true);
            elapsedTime += Time.deltaTime;
        });

        UpdateDisplay();
    }

    public virtual void UpdateDisplay(float value) {}
    public virtual void UpdateDisplay(int value) {}
    public virtual void UpdateDisplay(int value, int value2) {}
    public virtual void UpdateDisplay() {}
    public virtual void UpdateDisplay(params object[] list) {}
}
