using UnityEngine;

/// <summary>
/// Left behind by a killed enemy; heals the player who walks over it and is gone.
/// </summary>
public class HealthDrop : MonoBehaviour
{
  [SerializeField] float amount = 25f;

  private void OnTriggerEnter2D(Collider2D collider)
  {
    Player player = collider.GetComponent<Player>();
    if (player == null || !player.alive)
    {
      return;
    }

    player.Heal(amount);
    Destroy(gameObject);
  }
}
