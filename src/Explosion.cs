/*
 * A delayed explosion. Characters inside its trigger are collected. Three seconds after Start it
 * plays the blast sound, and 1.7 s later it calls OnHit on each collected character with that
 * character's Health minus one, knocks it back and plays an ear-ringing clip on it. It then
 * triggers an optional scenario, swaps the banner particles for its own, and removes itself 10 s
 * later.
 */
using System.Collections.Generic;
using UnityEngine;

public class Explosion : MonoBehaviour
{
	GameController game;
	List<Character> explosionTargets = new List<Character>();

	[SerializeField] AudioClip earRing;
	[SerializeField] AudioClip explosionSound;
	[SerializeField] Scenario linkedScenario;

	AudioSource audioSource;

	[SerializeField] ParticleSystem nihilBanner;

    void Start()
    {
        game = GameObject.FindWithTag("GameController").GetComponent<GameController>();
		audioSource = GetComponent<AudioSource>();
		// Paused so the explosion particles wait for detonation.
		GetComponent<ParticleSystem>().Pause();

		game.TimerFactory.CreateAnonymous(3, () =>
		{
			// Unity's null check is also true for a destroyed component, so this skips detonation
			// if the object is gone after the 3 s wait.
			if (audioSource == null)
				return;

			audioSource.PlayOneShot(explosionSound, GameController.MasterVolume * GameController.SFXVolume);

			game.TimerFactory.CreateAnonymous(1.7f, () =>
			{
				foreach (Character character in explosionTargets)
				{
					character.OnHit(transform, character.Health - 1);
					character.Knockback(transform.position, 10000);

					character.Audio.PlayOneShot(earRing, GameController.MasterVolume * GameController.SFXVolume);
				}

				if (linkedScenario != null)
					linkedScenario.Trigger(null);

				GetComponent<ParticleSystem>().Play();
				nihilBanner.Stop();
				Destroy(gameObject, 10);
				Destroy(nihilBanner.gameObject);
			});
		});
    }

	void OnTriggerEnter2D(Collider2D collider)
	{
		Character character = collider.GetComponent<Character>();
		if (character == null)
			return;

		explosionTargets.Add(character);
	}

	void OnTriggerExit2D(Collider2D collider)
	{
		Character character = collider.GetComponent<Character>();
		if (character == null)
			return;

		// A character that leaves before detonation is dropped and escapes the hit.
		explosionTargets.Remove(character);
	}
}
