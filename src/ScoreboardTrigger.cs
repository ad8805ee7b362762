using UnityEngine;

/// <summary>
/// Any Character shows the scoreboard, not only the player. Any Character leaving hides it, even if
/// another is still inside.
/// </summary>
public class ScoreboardTrigger : MonoBehaviour
{
  GameController GAME;

  private void Start()
  {
    GAME = GameObject.FindWithTag("GameController").GetComponent<GameController>();
  }

  private void OnTriggerEnter2D(Collider2D other)
  {
    Character character = other.GetComponent<Character>();
    if (character == null) return;

    GAME.Ui.DisplayScoreboard(true);
  }

  private void OnTriggerExit2D(Collider2D other)
  {
    Character character = other.GetComponent<Character>();
    if (character == null) return;

    GAME.Ui.DisplayScoreboard(false);
  }
}
