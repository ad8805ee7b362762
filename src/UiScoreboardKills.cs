/*
 * Shows a kill count in two stacked Text fields, a foreground and a background, both set through
 * the int UpdateDisplay overload.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiScoreboardKills : UiElement
{
    [SerializeField] Text background;
    [SerializeField] Text foreground;

    public override void UpdateDisplay(int value)
    {
        foreground.text = value.ToString();
        background.text = value.ToString();
    }
}
