/*
 * Every frame, rewrites this object's Text with a fixed heading followed by one line per player
 * movement multiplier effect, giving its name and remaining duration.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActiveEffectsUI : MonoBehaviour {
    private Text text;
    [SerializeField] private GameController gameController;
    private string prefix = "Active Effects:\n";
    
    // Use this for initialization
    void Start () {
        text = GetComponent<Text>();
    }
	
	// Update is called once per frame
	void Update () {
        // Resetting to the heading first stops lines from piling up across frames.
        text.text = prefix;
        foreach (Effect effect in gameController.Player.MovementMultEffects)
        {
            text.text += string.Format("{0} with {1} remaining.\n", effect.name, effect.duration);
        }   
	}
}
