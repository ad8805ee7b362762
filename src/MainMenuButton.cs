/*
 * Whenever the pointer enters this UI element, plays the hover clip once through this object's
 * AudioSource.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainMenuButton : MonoBehaviour, IPointerEnterHandler
{
    private AudioSource audioSource;
    [SerializeField] private AudioClip onButtonHover;

    // Use this for initialization
    void Start () {
        audioSource = GetComponent<AudioSource>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // PlayOneShot lets quick repeated hovers overlap rather than cutting each other off.
        audioSource.PlayOneShot(onButtonHover);
    }
}
