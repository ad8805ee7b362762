/*
 * A wall that breaks when a Character hits it fast enough. Breaking plays a sound, clears the
 * sprite and disables the collider. Respawn puts back the sprite cached in Start and turns the
 * collider on again.
 */
using UnityEngine;

public class BreakableWall : MonoBehaviour
{
    [SerializeField] AudioClip breakSound;
    AudioSource audioSource;

    SpriteRenderer sprite;
    Sprite defaultSprite;
    BoxCollider2D boxCollider;

    void Start()
    {
        sprite = GetComponent<SpriteRenderer>();
        // Cached so that Respawn can restore it after Break sets the sprite to null.
        defaultSprite = sprite.sprite;
        boxCollider = GetComponent<BoxCollider2D>();
        audioSource = GetComponent<AudioSource>();
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        Character character = other.gameObject.GetComponent<Character>();
        if (character == null)
            return;

        // Contacts from non-characters, or at a speed below 2.66, leave the wall standing; a
        // character moving at 3 breaks it.
        if (character.Body.velocity.magnitude < 2.66f)
            return;

        Break();
    }

    void Break()
    {
        audioSource.PlayOneShot(breakSound, GameController.MasterVolume * GameController.SFXVolume);
        sprite.sprite = null;
        boxCollider.enabled = false;
    }

    public void Respawn()
    {
        sprite.sprite = defaultSprite;
        boxCollider.enabled = true;
    }
}
