/*
 * Stages a scripted scene of linked characters, objects, conditions and child events. Start asks
 * the game controller whether the scene should still run and otherwise destroys it with everything
 * linked. Trigger, run by a living player entering or by an outside caller, checks conditions,
 * starts dialogue and fires the events. The scene finishes once, and can then replay an aftermath
 * story after every linked character dies.
 */
using System.Collections.Generic;
using UnityEngine;
using Ink.Runtime;
using UnityEngine.SceneManagement;

public class Scenario : MonoBehaviour
{
  [SerializeField] private List<Ai> linkedCharacters;
  [SerializeField] private List<GameObject> linkedObjects;
  [SerializeField] private bool passify;

  [SerializeField] private List<ScenarioCondition> scenarioConditions = new List<ScenarioCondition>();
  [SerializeField] private List<ScenarioEvent> scenarioEvents = new List<ScenarioEvent>();

  bool scenarioComplete;
  [SerializeField] bool shouldUseTriggerComponent;
  [SerializeField] TextAsset inkJSONToTrigger;
  [SerializeField] TextAsset aftermathInkJSONToTrigger;

  void Start()
  {
    game = GameObject.FindWithTag("GameController").GetComponent<GameController>();

    TurnOffColliders();
    // The decision waits 0.1 s with colliders off, so a scene about to be destroyed cannot be
    // triggered meanwhile.
    game.TimerFactory.CreateAnonymous(0.1f, delegate
    {
      if (!game.ShouldActScenario(name))
      {
        for (int i = 0; i < linkedObjects.Count; i++)
        {
          Destroy(linkedObjects[i]);
        }
        for (int i = 0; i < linkedCharacters.Count; i++)
        {
          Destroy(linkedCharacters[i].gameObject);
        }
        Destroy(gameObject);
        return;
      }
      if (shouldUseTriggerComponent)
      {
        TurnOnColliders();
      }
    });

    foreach (Ai each in linkedCharacters)
    {
      if (passify)
      {
        each.passive = true;
      }
    }
    if (!shouldUseTriggerComponent)
    {
      TurnOffColliders();
    }
  }

  private void TurnOffColliders()
  {
    // Only one collider is handled: a CircleCollider2D wins, and a BoxCollider2D is used only when
    // no circle exists.
    if (GetComponent<CircleCollider2D>() != null)
    {
      GetComponent<CircleCollider2D>().enabled = false;
    }
    else if (GetComponent<BoxCollider2D>() != null)
    {
      GetComponent<BoxCollider2D>().enabled = false;
    }
  }

  private void TurnOnColliders()
  {
    if (GetComponent<CircleCollider2D>() != null)
    {
      GetComponent<CircleCollider2D>().enabled = true;
    }
    else if (GetComponent<BoxCollider2D>() != null)
    {
      GetComponent<BoxCollider2D>().enabled = true;
    }
  }

  private void ToggleColliders()
  {
    if (GetComponent<CircleCollider2D>() != null)
    {
      GetComponent<CircleCollider2D>().enabled = !GetComponent<CircleCollider2D>().enabled;
    }
    else if (GetComponent<BoxCollider2D>() != null)
    {
      GetComponent<BoxCollider2D>().enabled = !GetComponent<BoxCollider2D>().enabled;
    }
  }

  private void OnTriggerEnter2D(Collider2D collider)
  {
    Player player = collider.GetComponent<Player>();
    if (player == null || !player.alive)
    {
      return;
    }
    Trigger();
  }

  public void CheckForCompletion()
  {
    // Every event must be complete; with an empty event list any call finishes the scene at once.
    for (int i = 0; i < scenarioEvents.Count; i++)
    {
      if (!scenarioEvents[i].complete) return;
    }

    Finish();
  }

  public void Trigger(TextAsset nonmainlineInput = null)
  {
    // check conditions
    foreach (ScenarioCondition condition in scenarioConditions)
    {
      // One failing condition aborts before colliders go off, so a later entry can try again; an
      // empty list passes.
      if (!condition.Check()) return;
    }

    TurnOffColliders();

    if (nonmainlineInput != null)
    {
      game.Ui.GetComponent<DialogueController>().StartStory(nonmainlineInput, Finish);
    }
    else if (inkJSONToTrigger != null)
    {
      game.Ui.GetComponent<DialogueController>().StartStory(inkJSONToTrigger, Finish);
    }

    for (int i = 0; i < scenarioEvents.Count; i++)
    {
      // The closure needs a per-iteration copy; capturing i would see its final value when the
      // timer fires.
      int eventIndex = i;
      // Act returns false while its dependency is incomplete; the event is then retried every 0.25
      // s by a looping timer.
      if (!scenarioEvents[i].Act())
      {
        TimerFactory.Timer eventQueuer = null;
        eventQueuer = game.TimerFactory.CreateAnonymous(0.25f, delegate
        {
          if (scenarioEvents[eventIndex].Act())
          {
            // Clearing Loop is what stops the retries: the factory ends this timer before running
            // onEnd, so Destroy here returns at once and only Loop decides revival.
            eventQueuer.Loop = false;
            eventQueuer.Destroy();
          }
        });
        eventQueuer.Loop = true;
      }
    }
  }

  GameController game;

  private void Finish()
  {
    // Both the dialogue callback and CheckForCompletion lead here; this flag lets only the first
    // call count.
    if (scenarioComplete) return;
    scenarioComplete = true;
    game.MarkScenarioAsComplete(name);
    foreach (Ai each in linkedCharacters)
    {
      each.interacting = false;
      each.passive = false;
    }

    if (aftermathInkJSONToTrigger != null)
    {
      TimerFactory.Timer aftermath = null;
      // Polls every second until no linked character is alive, true at once for an empty list,
      // then reruns Trigger with the aftermath story, re-checking conditions and re-firing events.
      aftermath = game.TimerFactory.CreateAnonymous(1, delegate
      {
        bool isAllDead = true;
        foreach (Ai each in linkedCharacters)
        {
          if (each.alive)
          {
            isAllDead = false;
            break;
          }
        }

        if (isAllDead)
        {
          Trigger(aftermathInkJSONToTrigger);
          aftermath.Loop = false;
          aftermath.Destroy();
        }
      });
      aftermath.Loop = true;
    }
  }
}
