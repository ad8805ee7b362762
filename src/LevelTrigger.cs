using UnityEngine;

/// <summary>
/// A zone that, once a scenario armed it, sends the living player into the arena or out of the
/// level.
/// </summary>
public class LevelTrigger : MonoBehaviour
{
  public bool forceFirstArena;
  public bool leaveArena;
  [SerializeField] string sceneName;
  GameController game;

  void Start()
  {
    game = GameObject.FindWithTag("GameController").GetComponent<GameController>();
  }

  private void OnTriggerEnter2D(Collider2D collider)
  {
    Player player = collider.GetComponent<Player>();
    if (player == null || !player.alive)
    {
      return;
    }

    if (forceFirstArena)
    {
      game.EnterArena();
    }
    else if (leaveArena)
    {
      game.LoadScene(sceneName);
    }
  }
}
