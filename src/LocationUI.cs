using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the active location's name whenever it wakes or sleeps.
/// </summary>
public class LocationUI : UiElement
{
    [SerializeField] Text locationName;

    public override void UpdateDisplay()
    {
        if (GAME.ActiveLocation != null)
            locationName.text = GAME.ActiveLocation.name;
    }
}
