/*
 * Dash ability that pushes the character along the movement keys, or forward at double force when
 * no key is held, before the base thrust and sound.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Unique Abilities/Dash")]
public class UAbilityDash : Ability
{
  private void Awake()
  {
    typeDescription = "All dashes are used by pressing SPACEBAR. Pressing WASD directs the dash.";
  }

  public override void OnUse(Character aggressor, GameController GAME)
  {
    Vector2 direction = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));

    if (direction != Vector2.zero)
    {
      aggressor.Body.AddForce(direction.normalized * impactForce * aggressor.calculateTimeBypassMod());
    }
    else
    {
      aggressor.Body.AddRelativeForce(Vector2.up * impactForce * 2 * aggressor.calculateTimeBypassMod());
    }

    // Stored copies carry the "(Clone)" suffix, so this name check targets the instantiated
    // Aetheric Dash and charges 70 focus.
    if (this.name == "Aetheric Dash(Clone)")
    {
      aggressor.Focus -= 70f;
    }
    base.OnUse(aggressor, GAME);
  }
}
