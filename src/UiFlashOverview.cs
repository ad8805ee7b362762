using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The arena's wave overview: how many of each enemy type the wave holds.
/// </summary>
public class UiFlashOverview : UiElement
{
    [SerializeField] Text solids;
    [SerializeField] Text comboists;
    [SerializeField] Text professionals;
    [SerializeField] Text juggernaughts;

    /// <summary>
    /// Takes the four counts in that order.
    /// </summary>
    public override void UpdateDisplay(params object[] list)
    {
        solids.text = list[0].ToString();
        comboists.text = list[1].ToString();
        professionals.text = list[2].ToString();
        juggernaughts.text = list[3].ToString();
    }
}
