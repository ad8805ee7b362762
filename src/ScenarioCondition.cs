/*
 * Serializable gate checked by Scenario.Trigger, using the lazily found game controller.
 */
using UnityEngine;

[System.Serializable]
public class ScenarioCondition
{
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
  public bool ifArenaFinished;

  public bool Check()
  {
    // Passes only with ifArenaFinished set and exactly 10 rounds; otherwise it always fails.
    if (ifArenaFinished && Game.roundCount == 10)
    {
      return true;
    }
    return false;
  }
}
