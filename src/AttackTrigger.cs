using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attack trigger that occurs when entering/exiting certain zones
/// </summary>
public class AttackTrigger : MonoBehaviour {

    /// <summary>
    /// the parent character of this trigger
    /// </summary>
    Character character;

    /// <summary>
    /// a blacklist of characters already hit by the current ability,
    /// so they aren't hit again while still inside the zone
    /// </summary>
    Dictionary<string, Character> blacklist;


    /// <summary>
    /// base initialization before gameplay
    /// </summary>
    void Start() {
        // Assumes this trigger sits two levels below the character in the hierarchy.
        character = this.transform.parent.parent.GetComponent<Character>();
        blacklist = new Dictionary<string, Character>();
    }

    /// <summary>
    /// triggers when something enters the zone
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter2D(Collider2D other) {
        // Characters are keyed by name, so two characters sharing a name also share one blacklist
        // entry.
        Character otherChar = other.GetComponent<Character>();
        if (otherChar == null) {
            return;
        }

        if (otherChar == character || blacklist.ContainsKey(otherChar.name)) {
            return;
        }

        // Contact only counts while an ability is active. Brushing past a trigger between attacks
        // does nothing.
        if (character.Ability.activeAbility == null) {
            return;
        }

        // friendly fire is off
        if (otherChar as Ai != null && character as Ai != null) {
            return;
        }

        // cache that the enemy has been impacted in the current ability animation
        blacklist.Add(otherChar.name, otherChar);

        // Base damage of 33 is scaled by the attacker's Damage. At Damage 1, a 100 HP target dies
        // on the fourth hit.
        character.OnDamage(otherChar);
        otherChar.OnHit(character, 33);
    }

    /// <summary>
    /// triggers when something exits the zone
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerExit2D(Collider2D other) {
        Character otherChar = other.GetComponent<Character>();
        if (otherChar == null) {
            return;
        }
        if (otherChar == character || blacklist == null || !blacklist.ContainsKey(otherChar.name)) {
            return;
        }
        // Blacklisted targets are released on exit only for multi-hit abilities, so they can be
        // struck again on re-entry. For other abilities they stay blacklisted.
        if(character.Ability.activeAbility == null || character.Ability.activeAbility.allowSeveralHits == false) {
            return;
        }
        blacklist.Remove(otherChar.name);
    }
}
