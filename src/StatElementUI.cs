/*
 * Shows and buys upgrades for one player stat, chosen by the first true flag among damage, speed
 * and range. On Start it reads the saved capsule count and replays that many free upgrades through
 * the stat panel, so the player's stats match the save. It then colours the capsules and shows the
 * grade and the next cost. A paid purchase advances the count, recolours and writes the count back
 * to the game state only when the panel accepts it.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatElementUI : MonoBehaviour {
	[SerializeField] StatPanelUI statPanel;
	[SerializeField] Text grade, skillPointRequirement;
	[SerializeField] bool damage, speed, range;
	[SerializeField] Image[] capsules = new Image[4];
	[SerializeField] Color attained = new Color(209f / 255f, 138f / 255f, 83f / 255f);
	int numberBought;
	GameController game;
	GameState gameState;


	void Start() {
		game = GameObject.FindWithTag("GameController").GetComponent<GameController>();
		gameState = game.gameState;

		if(damage) {
			numberBought = gameState.damageCapsules;
			for (int j = 0; j < numberBought; j++) {
				statPanel.BuyDamage();
			}
		} else if(speed) {
			numberBought = gameState.speedCapsules;
			for (int j = 0; j < numberBought; j++) {
				statPanel.BuySpeed();
			}
		} else if(range) {
			numberBought = gameState.rangeCapsules;
			for (int j = 0; j < numberBought; j++) {
				statPanel.BuyRange();
			}
		}
		

		for (int i = 0; i < numberBought; i++) {
			capsules[i].color = attained;
		}

		grade.text = GetGrade();
		skillPointRequirement.text = string.Format("+{0}", statPanel.GetRequirement(numberBought));
	}

	string GetGrade() {
		if (numberBought == 0) {
			return "D";
		} else if (numberBought == 1) {
			return "C";
		} else if (numberBought == 2) {
			return "B";
		} else if (numberBought == 3) {
			return "A";
		} else if (numberBought == 4) {
			grade.color = attained;
			return "S";
		}
		return "EX";
	}

	void UpdateStateCapsules() {
		if(damage) {
			gameState.damageCapsules = numberBought;
		} else if(speed) {
			gameState.speedCapsules = numberBought;
		} else if (range) {
			gameState.rangeCapsules = numberBought;
		}
	}

	void UpdatePostPurchaseDisplay() {
		// The capsule at the old count is coloured before incrementing, so the first purchase
		// colours index 0.
		capsules[numberBought].color = attained;
		numberBought++;
		grade.text = GetGrade();
		UpdateStateCapsules();
		skillPointRequirement.text = string.Format("+{0}", statPanel.GetRequirement(numberBought));
	}

	public void BuyDamage() {
		// Four purchases is the cap, matching the four capsules; at that point GetRequirement
		// returns 0 and the label reads +0.
		if(numberBought == 4) {
			return;
		}
		if(statPanel.BuyDamage(numberBought)){
			UpdatePostPurchaseDisplay();
		}
	}

	public void BuySpeed() {
		if (numberBought == 4) {
			return;
		}
		if (statPanel.BuySpeed(numberBought)) {
			UpdatePostPurchaseDisplay();
		}
	}

	public void BuyRange() {
		if (numberBought == 4) {
			return;
		}
		if (statPanel.BuyRange(numberBought)) {
			UpdatePostPurchaseDisplay();
		}
	}
}
