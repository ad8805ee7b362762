/// <summary>
/// The large location title shown for a moment after a level starts, before the location UI.
/// </summary>
public class LocationOverviewUI : LocationUI
{
}
