/*
 * A death screen panel. When it is displayed, it fills a summary line and two copies of the kill
 * count (foreground and background) from the player's kill total. Respawn passes the request to
 * GameController.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiDeathScreen : UiCanvasGroup
{
    [SerializeField] Text summary;
    [SerializeField] Text killsSummary;
    [SerializeField] Text killsFg;
    [SerializeField] Text killsBg;

    public override void UpdateDisplay()
    {
        // Thresholds are checked from the highest down and the first match wins. 41 kills gives
        // "Absolutely godlike." and exactly 40 gives the brilliant-performance line. 3 to 10 kills
        // get "Not bad", 1 or 2 kills get the one-more-guy line, and only 0 reaches the last line.
        int kills = GAME.Player.kills;
        if (kills > 400)
            summary.text = "Vanguard, you are here at last. Welcome to the end of the world.";
        else if (kills > 200)
            summary.text = "When asked if I'm afraid of God, I say no. Because I'm afraid of you.";
        else if (kills > 100)
            summary.text = "You are not like god. You are god.";
        else if (kills > 40)
            summary.text = "Absolutely godlike.";
        else if (kills > 20)
            summary.text = "Damn brilliant performance.";
        else if (kills > 10)
            summary.text = "Good job.";
        else if (kills >= 3)
            summary.text = "Not bad, you could have done better.";
        else if (kills < 3 && kills != 0)
            summary.text = "Is one more guy too much for you?";
        else
            summary.text = "Maybe you should get some sleep.";

        killsFg.text = kills.ToString();
        killsBg.text = kills.ToString();
    }

    public void Respawn()
    {
        GAME.Respawn();
    }
}
