/*
 * Toggles the scoreboard on 2D trigger enter and exit, ignoring colliders without a Player
 * component.
 */
using UnityEngine;

/// <summary>
/// Shows the scoreboard while the player stands inside.
/// </summary>
public class ScoreboardTrigger : MonoBehaviour
{
  GameController GAME;

  private void Start()
  {
    // Looked up once, so a GameController-tagged object must exist when Start runs.
    GAME = GameObject.FindWithTag("GameController").GetComponent<GameController>();
  }

  private void OnTriggerEnter2D(Collider2D other)
  {
    if (other.GetComponent<Player>() == null) return;

    GAME.Ui.DisplayScoreboard(true);
  }

  private void OnTriggerExit2D(Collider2D other)
  {
    if (other.GetComponent<Player>() == null) return;

    GAME.Ui.DisplayScoreboard(false);
  }
}
