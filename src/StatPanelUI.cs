/*
 * Prices stat upgrades and applies them to the player found by the Player tag. The parameterless
 * Buy methods apply an upgrade without charging, which is how saved purchases are replayed. The
 * overloads taking a count first charge skill points and then refresh the points label.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatPanelUI : MonoBehaviour {
	Player player;
	[SerializeField] Text skillPointsNumber;


	void Start() {
		if(player == null) {
			player = GameObject.FindWithTag("Player").GetComponent<Player>();
		}
	}

	public int GetRequirement(int numberBought) {
		// The cost doubles per level: 8, 16, 32 and 64 for counts 0–3. Any other count gives 0.
		if(numberBought == 0) {
			return 8;
		} else if(numberBought == 1) {
			return 16;
		} else if(numberBought == 2) {
			return 32;
		} else if(numberBought == 3) {
			return 64;
		}
		return 0;
	}

	public bool BuyDamage() {
		if (player == null) {
			player = GameObject.FindWithTag("Player").GetComponent<Player>();
		}
		// A stat of exactly 1.0 becomes 1.1; any other value is squared, so damage goes 1.1, 1.21,
		// 1.4641, about 2.14.
		player.Damage = player.Damage == 1.0f ? 1.1f : Mathf.Pow(player.Damage, 2);
		return true;
	}

	public bool BuySpeed() {
		if (player == null) {
			player = GameObject.FindWithTag("Player").GetComponent<Player>();
		}
		// Speed and range use the power 1.5 instead: 1.1, then about 1.154, then about 1.239.
		player.AttackSpeed = player.AttackSpeed == 1.0f ? 1.1f : Mathf.Pow(player.AttackSpeed, 1.5f);
		return true;
	}

	public bool BuyRange() {
		if (player == null) {
			player = GameObject.FindWithTag("Player").GetComponent<Player>();
		}
		player.Range = player.Range == 1.0f ? 1.1f : Mathf.Pow(player.Range, 1.5f);
		return true;
	}

	public bool BuyDamage(int numberBought) {
		// These overloads do not look up the player, so it must already be set by Start or a
		// parameterless Buy. No stat changes when TakeSkillPoints returns false.
		if(!player.Ability.TakeSkillPoints(GetRequirement(numberBought))) {
			return false;
		}
		player.Damage = player.Damage == 1.0f ? 1.1f : Mathf.Pow(player.Damage, 2);
		skillPointsNumber.text = player.Ability.skillPoints.ToString();
		return true;
	}

	public bool BuySpeed(int numberBought) {
		if (!player.Ability.TakeSkillPoints(GetRequirement(numberBought))) {
			return false;
		}
		player.AttackSpeed = player.AttackSpeed == 1.0f ? 1.1f : Mathf.Pow(player.AttackSpeed, 1.5f);
		skillPointsNumber.text = player.Ability.skillPoints.ToString();
		return true;
	}

	public bool BuyRange(int numberBought) {
		if (!player.Ability.TakeSkillPoints(GetRequirement(numberBought))) {
			return false;
		}
		player.Range = player.Range == 1.0f ? 1.1f : Mathf.Pow(player.Range, 1.5f);
		skillPointsNumber.text = player.Ability.skillPoints.ToString();
		return true;
	}
}
