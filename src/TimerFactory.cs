/*
 * Runs named countdowns from Update using unscaled time, so changing timeScale does not slow them.
 * Active timers sit in a dictionary by unique id; each tick counts down, calls onIteration on
 * non-final ticks and onEnd at zero, and a Loop timer re-registers after ending. Delays are
 * handled by a separate chained timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimerFactory : MonoBehaviour
{
  Dictionary<string, Timer> activeTimers = new Dictionary<string, Timer>();
  static int counter = 0;
  public class Timer
  {
    readonly TimerFactory factory;
    public readonly string id;
    float originalDuration;
    float duration;
    public float Duration
    {
      get
      {
        return duration;
      }
    }
    System.Action onEnd;
    System.Action onIteration;
    bool ended;
    public bool Loop;
    public System.Action onRevival;

    public Timer(TimerFactory factory, string id, float duration, System.Action onEnd, System.Action onIteration = null)
    {
      this.factory = factory;
      this.id = id;
      this.duration = duration;
      originalDuration = duration;
      this.onEnd = onEnd;
      this.onIteration = onIteration;
    }

    public void Tick()
    {
      duration -= Time.unscaledDeltaTime;

      if (duration <= 0)
      {
        Destroy(true);
      }
      else if (onIteration != null)
      {
        onIteration();
      }
    }

    public void Destroy(bool shouldFinish = false)
    {
      // The ended flag makes repeat calls do nothing; onEnd runs before the Loop check, so an
      // onEnd that clears Loop stops the repeat.
      if (ended) return;
      factory.Remove(id);
      ended = true;
      if (shouldFinish && onEnd != null) onEnd();

      if (Loop)
      {
        Revive();
      }
    }

    public bool IsFinished()
    {
      return ended;
    }

    public void Revive(float newDuration = 0, System.Action _onEnd = null)
    {
      if (!ended) return;

      // Zero keeps the last length; a new value also becomes the length for later revivals.
      if (newDuration != 0)
      {
        originalDuration = newDuration;
        duration = newDuration;
      }
      else
      {
        duration = originalDuration;
      }

      if (_onEnd != null)
      {
        onEnd = _onEnd;
      }

      if (onRevival != null) onRevival();

      ended = false;

      // Re-registration uses Dictionary.Add, which throws if another timer has taken the id
      // meanwhile.
      factory.RegisterTimer(this);
    }

    public void Extend(float amount)
    {
      // Only the current run grows; a revival restores the original length.
      duration += amount;
    }
  }

  private void Update()
  {
    // Keys are copied and rechecked because callbacks may add or remove timers during the pass.
    foreach (string each in new List<string>(activeTimers.Keys))
    {
      if (activeTimers.ContainsKey(each))
      {
        activeTimers[each].Tick();
      }
    }
  }

  void RegisterTimer(Timer timer)
  {
    activeTimers.Add(timer.id, timer);
  }

  void Remove(string id)
  {
    activeTimers.Remove(id);
  }

  public void Destroy(string id, bool shouldFinish = false)
  {
    if (activeTimers.ContainsKey(id))
    {
      activeTimers[id].Destroy(shouldFinish);
    }
  }

  public bool CheckExists(string id)
  {
    if (activeTimers.ContainsKey(id))
    {
      return true;
    }
    return false;
  }

  public Timer Create(string id, float duration, System.Action onEnd, System.Action onIteration = null, float delay = 0, System.Action onDelayEnd = null)
  {
    // A non-positive duration runs onEnd synchronously, skipping delay, onDelayEnd and
    // onIteration; the null result counts as finished for IsFinished.
    if (duration <= 0)
    {
      onEnd();

      return null;
    }

    if (activeTimers.ContainsKey(id)) return null;

    // The returned handle is the delay timer; the real one is created only when it ends, and not
    // at all if the id is taken by then.
    if (delay > 0)
    {
      return Create($"{id} DelayTimer", delay, delegate
      {
        if (onDelayEnd != null) onDelayEnd();
        Create(id, duration, onEnd, onIteration);
      });
    }

    Timer timer = new Timer(this, id, duration, onEnd, onIteration);

    activeTimers.Add(timer.id, timer);

    return timer;
  }

  public Timer CreateQueueable(string id, float duration, System.Action onEnd, System.Action onIteration = null, float delay = 0, System.Action onDelayEnd = null)
  {
    if (!activeTimers.ContainsKey(id) && !activeTimers.ContainsKey($"{id} DelayTimer"))
    {
      return Create(id, duration, onEnd, onIteration, delay, onDelayEnd);
    }
    // Suffixes 2 to 27 are appended without a space, e.g. busy "Fade" and "Fade2" give "Fade3".
    for (int i = 2; i < 28; i++)
    {
      if (!activeTimers.ContainsKey(id + i) && !activeTimers.ContainsKey($"{id + i} DelayTimer"))
      {
        return Create(id + i, duration, onEnd, onIteration, delay, onDelayEnd);
      }
    }

    Debug.LogError($"{id} (Timer) has caused a multiple timer overflow.");
    return null;
  }

  public Timer CreateAnonymous(float duration, System.Action onEnd, System.Action onIteration = null, float delay = 0, System.Action onDelayEnd = null)
  {
    // The counter is static, so ids stay unique across every factory instance.
    counter++;
    return Create($"ANONYMOUS-{counter}", duration, onEnd, onIteration, delay, onDelayEnd);
  }

  public static bool IsFinished(Timer timer)
  {
    if (timer == null) return true;
    return timer.IsFinished();
  }
}
