using UnityEngine;

/// <summary>
/// The sounds of one place: footsteps, ambient noise and the idle music theme.
/// </summary>
[CreateAssetMenu(menuName = "Location")]
public class Location : ScriptableObject
{
  public AudioClip FootstepSound;
  public AudioClip AmbientNoise;
  public AudioClip IdleTheme;
}
