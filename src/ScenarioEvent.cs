/*
 * One step of a Scenario, placed on a child of the Scenario's object. Act runs every enabled
 * action in a fixed order. Each action calls MarkAsComplete when done, immediately or from a timer
 * or dialogue callback, which sets complete and asks the parent Scenario whether all its events
 * are done.
 */
using UnityEngine;

[System.Serializable]
public class ScenarioEvent : MonoBehaviour
{
  public Character linkedCharacter;
  public bool toggleCharacterObject;
  public bool moveCharacterToDestination;
  public Vector3 moveCharacterToDestination_Destination;
  public bool triggerDialogue;
  public TextAsset dialogue;
  public bool enableInteracting;
  public bool disableInteracting;
  public bool sleepHud;
  public bool awakeHud;
  public bool unblacklistPrefab;
  public GameObject targetPrefab;
  public bool forceFirstArena;
  public bool forceLeaveArena;
  public LevelTrigger levelTrigger;
  public float delay;
  public float duration;
  public float magnitude = 1;
  public ScenarioEvent dependentOn;

  public bool complete;
  GameController game;
  public GameController Game
  {
    get
    {
      if (game == null)
      {
        game = GameObject.FindWithTag("GameController").GetComponent<GameController>();
      }
      return game;
    }
  }

  public bool Act()
  {
    // This is the only false result, after which Scenario retries every 0.25 s; otherwise true is
    // returned even while timed actions are pending.
    if (dependentOn != null && !dependentOn.complete)
    {
      return false;
    }
    if (toggleCharacterObject)
    {
      ToggleCharacterObject();
    }
    if (moveCharacterToDestination)
    {
      MoveCharacterToDestination();
    }
    if (triggerDialogue)
    {
      TriggerDialogue();
    }
    if (enableInteracting)
    {
      EnableInteracting();
    }
    if (disableInteracting)
    {
      DisableInteracting();
    }
    if (sleepHud)
    {
      SleepHUD();
    }
    if (awakeHud)
    {
      AwakeHUD();
    }
    if (unblacklistPrefab)
    {
      UnblacklistPrefab();
    }
    if (forceFirstArena)
    {
      ForceFirstArena();
    }
    if (forceLeaveArena)
    {
      ForceLeaveArena();
    }
    return true;
  }

  void ForceLeaveArena()
  {
    levelTrigger.leaveArena = true;
    MarkAsComplete();
  }

  void ForceFirstArena()
  {
    levelTrigger.forceFirstArena = true;
    MarkAsComplete();
  }

  void UnblacklistPrefab()
  {
    Game.UnblacklistPrefab(targetPrefab);
    MarkAsComplete();
  }

  void MarkAsComplete()
  {
    // With several actions enabled, the first to finish sets complete, so dependent events may
    // proceed before the rest end.
    complete = true;
    transform.parent.GetComponent<Scenario>().CheckForCompletion();
  }

  void SleepHUD()
  {
    Game.Ui.HudSleep();
    MarkAsComplete();
  }

  void AwakeHUD()
  {
    Game.Ui.HudAwake();
    MarkAsComplete();
  }

  void EnableInteracting()
  {
    linkedCharacter.interacting = true;
    MarkAsComplete();
  }

  void DisableInteracting()
  {
    linkedCharacter.interacting = false;
    MarkAsComplete();
  }

  void MoveCharacterToDestination()
  {
    // A zero vector counts as unset; the event then never completes.
    if (moveCharacterToDestination_Destination != Vector3.zero)
    {
      // After delay, each tick moves by magnitude × 8 × fixedDeltaTime, e.g. 1 × 8 × 0.02 = 0.16
      // units, until duration ends; a duration of 0 or less completes at once without moving.
      Game.TimerFactory.CreateAnonymous(duration, delegate
      {
        MarkAsComplete();
      }, delegate
      {
        linkedCharacter.MoveToDestination(moveCharacterToDestination_Destination, magnitude * 8 * Time.fixedDeltaTime);
      }, delay);
    }
    else
    {
      Debug.LogError("No destination specified for event.");
    }
  }

  void ToggleCharacterObject()
  {
    // A delay of 0 or less runs this at once, because the factory calls onEnd directly.
    Game.TimerFactory.CreateAnonymous(delay, delegate
    {
      linkedCharacter.gameObject.SetActive(!linkedCharacter.gameObject.activeSelf);
      Game.RemoveEnemy(linkedCharacter);
      MarkAsComplete();
    });
  }

  void TriggerDialogue()
  {
    Game.Ui.GetComponent<DialogueController>().StartStory(dialogue, delegate
    {
      MarkAsComplete();
    });
  }
}
