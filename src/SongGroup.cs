using UnityEngine;

/// <summary>
/// An idle song and a combat song played together, with the position each was left at.
/// </summary>
[System.Serializable]
public class SongGroup
{
  public AudioClip IdleSong;
  public AudioClip CombatSong;
  public float Duration;
  public float IdleSongTime;
  public float CombatSongTime;
}
