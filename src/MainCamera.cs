using UnityEngine;

/// <summary>
/// Keeps the player in view and shakes when knocked back, settling back over time.
/// </summary>
public class MainCamera : MonoBehaviour
{
  /// <summary>
  /// world units the camera moves per unit of force
  /// </summary>
  [SerializeField] float knockbackScale = 0.0005f;
  [SerializeField] float settleSpeed = 8f;
  Transform player;
  Vector3 knockback;

  void Start()
  {
    // There is no player in the main menu, and the camera then stays where it is.
    GameObject playerObject = GameObject.FindWithTag("Player");
    if (playerObject != null)
    {
      player = playerObject.transform;
    }
  }

  public void KnockbackCamera(Vector3 direction, float force)
  {
    knockback += direction.normalized * force * knockbackScale;
  }

  void LateUpdate()
  {
    knockback = Vector3.Lerp(knockback, Vector3.zero, settleSpeed * Time.unscaledDeltaTime);
    if (player != null)
    {
      transform.position = new Vector3(player.position.x, player.position.y, transform.position.z) + knockback;
    }
  }
}
