/*
 * Ability subtype that adds no behaviour beyond the base Ability.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Unique Abilities/Guard")]
public class GuardAbility : Ability
{
}
