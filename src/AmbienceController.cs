/*
 * Sets the volume of each listed ambient audio source from the global master and SFX volumes. One
 * second after Start, it gives every source the active location's ambient clip and plays it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AmbienceController : MonoBehaviour
{
    GameController game;

    [SerializeField] List<AudioSource> ambientSources;

    void Start()
    {
        game = GameObject.FindWithTag("GameController").GetComponent<GameController>();
        UpdateAmbientVolume();

        // Clips are set and played after a one-second timer instead of in Start.
        game.TimerFactory.CreateAnonymous(1f, () =>
        {
            foreach (AudioSource source in ambientSources)
            {
                source.clip = game.ActiveLocation.AmbientNoise;
                source.Play();
            }
        });
    }

    /// <summary>
    /// Can be called again after the static volume settings change. Each source gets master × SFX ×
    /// 0.33, so values of 1 and 0.6 give about 0.2.
    /// </summary>
    public void UpdateAmbientVolume()
    {
        foreach (AudioSource source in ambientSources)
            source.volume = GameController.MasterVolume * GameController.SFXVolume * 0.33f;
    }
}
