using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives two AudioSources, one for calm music and one for combat, and cross-fades between them.
/// Music is drawn from song groups, and each player's position is saved so a song resumes where it
/// left off.
/// </summary>
public class MusicController : MonoBehaviour
{
  GameController game;
  public GameController Game
  {
    get
    {
      if (game == null)
      {
        // Looked up lazily by tag, so an object tagged GameController must exist before first use.
        game = GameObject.FindWithTag("GameController").GetComponent<GameController>();
      }
      return game;
    }
  }

  [SerializeField] private List<SongGroup> songGroups = new List<SongGroup>();
  [SerializeField] private AudioSource idlePlayer;
  [SerializeField] private AudioSource combatPlayer;
  [SerializeField] private float transitionTime = 0.75f;
  [SerializeField] private float volume = 1;
  public float Volume
  {
    get
    {
      return volume;
    }
    set
    {
      // Values outside 0..1 are ignored without any error.
      if (value > 1 || value < 0)
      {
        return;
      }
      volume = value;
      idlePlayer.volume = volume;
      combatPlayer.volume = volume;
    }
  }
  private SongGroup activeSongGroup;

  [SerializeField] private AudioClip mainMenuSong;
  private bool shouldTransition;
  private bool playing;
  public bool Playing
  {
    get
    {
      return playing;
    }
  }

  private void Start()
  {
    game = Game;
  }

  /// <summary>
  /// The first call picks a random group, and it and each later pick start a timer for the group's
  /// idle plus combat length. The timer only sets a flag, so the group actually changes on a later
  /// PlayCombat or PlayIdle call.
  /// </summary>
  private void CheckForTransition()
  {
    if (activeSongGroup == null)
    {
      activeSongGroup = songGroups[Random.Range(0, songGroups.Count)];
      StartSongGroupTimer();
    }

    if (shouldTransition)
    {
      // The current group is taken out of the draw so the next pick differs from it, unless it is
      // the only one. It is then re-added at the end of the list.
      songGroups.Remove(activeSongGroup);
      SongGroup lastActiveSongGroup = activeSongGroup;
      activeSongGroup = songGroups.Count > 0 ? songGroups[Random.Range(0, songGroups.Count)] : lastActiveSongGroup;
      songGroups.Add(lastActiveSongGroup);
      shouldTransition = false;
      StartSongGroupTimer();
    }
  }

  /// <summary>
  /// Times the active group for its idle plus combat length; when the timer ends, the next
  /// PlayCombat or PlayIdle call rotates to another group.
  /// </summary>
  private void StartSongGroupTimer()
  {
    activeSongGroup.Duration = activeSongGroup.IdleSong.length + activeSongGroup.CombatSong.length;
    Game.TimerFactory.CreateQueueable("MusicController ActiveSongGroup", activeSongGroup.Duration, delegate
    {
      shouldTransition = true;
    });
  }

  public void PlayMainMenuSong()
  {
    PlayIdle(mainMenuSong);
  }

  public void PlayCombat()
  {
    CheckForTransition();

    // Fades in the opposite direction are cancelled so they cannot fight the new ones.
    Game.TimerFactory.Destroy("MusicController FadeOutSong PlayIdle");
    Game.TimerFactory.Destroy("MusicController FadeInSong PlayIdle");
    Game.TimerFactory.CreateQueueable("MusicController FadeOutSong PlayCombat", transitionTime, delegate
    {
      idlePlayer.volume = 0;
      idlePlayer.Pause();
    }, delegate
    {
      // Linear fade, for example volume 1 over 0.75 s gives 1.33 per second. While the group's idle
      // song plays, its position is saved every tick so it can resume later.
      idlePlayer.volume -= volume / transitionTime * Time.unscaledDeltaTime;
      if (idlePlayer.clip == activeSongGroup.IdleSong) activeSongGroup.IdleSongTime = idlePlayer.time;
    });

    combatPlayer.time = activeSongGroup.CombatSongTime;
    combatPlayer.clip = activeSongGroup.CombatSong;

    // playing becomes true only if Play did not throw.
    try
    {
      combatPlayer.Play();
      playing = true;
    }
    catch { }

    Game.TimerFactory.CreateQueueable("MusicController FadeInSong PlayCombat", transitionTime, delegate
    {
      combatPlayer.volume = volume;
    }, delegate
    {
      combatPlayer.volume += volume / transitionTime * Time.unscaledDeltaTime;
    });
  }

  public void PlayIdle(AudioClip custom = null)
  {
    CheckForTransition();

    // A location's idle theme overrides any clip passed in, including the main menu song.
    if (Game.ActiveLocation != null && Game.ActiveLocation.IdleTheme != null)
    {
      custom = Game.ActiveLocation.IdleTheme;
    }

    Game.TimerFactory.Destroy("MusicController FadeOutSong PlayCombat");
    Game.TimerFactory.Destroy("MusicController FadeInSong PlayCombat");
    // Calm fades take six times longer than combat ones, for example 0.75 × 6 = 4.5 s.
    Game.TimerFactory.CreateQueueable("MusicController FadeOutSong PlayIdle", transitionTime * 6, delegate
    {
      combatPlayer.volume = 0;
      combatPlayer.Pause();
    }, delegate
    {
      combatPlayer.volume -= volume / transitionTime / 6 * Time.unscaledDeltaTime;
      if (combatPlayer.clip == activeSongGroup.CombatSong) activeSongGroup.CombatSongTime = combatPlayer.time;
    });

    // Custom clips always start from the beginning. The group's idle song resumes from its saved
    // time.
    if (custom != null)
    {
      idlePlayer.time = 0;
    }
    else
    {
      idlePlayer.time = activeSongGroup.IdleSongTime;
    }

    if (custom != null)
    {
      idlePlayer.clip = custom;
    }
    else
    {
      idlePlayer.clip = activeSongGroup.IdleSong;
    }

    try
    {
      idlePlayer.Play();
      playing = true;
    }
    catch { }

    Game.TimerFactory.CreateQueueable("MusicController FadeInSong PlayIdle", transitionTime * 6, delegate
    {
      idlePlayer.volume = volume;
    }, delegate
    {
      idlePlayer.volume += volume / transitionTime / 6 * Time.unscaledDeltaTime;
    });
  }

  /// <summary>
  /// Fades both players out over the slow 4.5 s span. Null checks cover players destroyed before
  /// the timer ends.
  /// </summary>
  public void StopPlay()
  {
    Game.TimerFactory.CreateQueueable("MusicController StopPlay", transitionTime * 6, delegate
    {
      if (idlePlayer != null)
      {
        idlePlayer.volume = 0;
        idlePlayer.Pause();
      }
      if (combatPlayer != null)
      {
        combatPlayer.volume = 0;
        combatPlayer.Pause();
      }
      playing = false;
    }, delegate
    {
      if (idlePlayer == null) return;
      if (combatPlayer == null) return;
      idlePlayer.volume -= volume / transitionTime / 6 * Time.unscaledDeltaTime;
      combatPlayer.volume -= volume / transitionTime / 6 * Time.unscaledDeltaTime;
    });
  }
}
