using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A HUD bar (health, focus) whose image fills with a value out of 100. It registers as HUD, so
/// Ui.HudSleep and Ui.HudAwake reach it.
/// </summary>
public class HudElement : UiElement
{
    [SerializeField] Image image;

    protected override void Start()
    {
        GAME = GameObject.FindWithTag("GameController").GetComponent<GameController>();
        GAME.Ui.Register(this);
        TransitionEnd(!awake);
    }

    public override void UpdateDisplay(float value)
    {
        image.fillAmount = value / 100f;
    }
}
