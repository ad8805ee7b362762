/*
 * Reads keyboard and mouse each frame and turns them into calls on the Player and its
 * CharacterAbility. Dead or interacting players ignore every input except the skills key. Movement
 * and mouse facing are applied in FixedUpdate, while the one-off actions are handled in Update.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
  private GameController GAME;
  private Player player;
  private MainCamera mainCamera;
  [SerializeField]
  private Effect rabidScurry;

  private void Start()
  {
    GAME = GameObject.FindWithTag("GameController").GetComponent<GameController>();
    player = GetComponent<Player>();
    mainCamera = Camera.main.GetComponent<MainCamera>();
  }

  private void Update()
  {
    if (Input.GetKeyDown(KeyCode.Tab))
    {
      GAME.Ui.DisplaySkills();
    }

    if (!player.alive)
    {
      return;
    }

    if (player.interacting)
    {
      return;
    }

    // Owning "Aetheric Dash" replaces the ordinary dash on the same key.
    if (Input.GetButtonDown("Jump"))
    {
      if (player.Ability.HasAbility("Aetheric Dash"))
      {
        player.Ability.UseAbility("Aetheric Dash");
      }
      else
      {
        player.Ability.UseAbility("Dash");

      }

    }

    // Lock-on lasts only while the left button is held.
    if (Input.GetMouseButtonDown(0))
    {
      player.LockOnTarget();
    }

    if (Input.GetMouseButtonUp(0))
    {
      player.ReleaseLockOnTarget();
    }

    if (Input.GetKey("x"))
    {
      player.Shield();
    }
    else
    {
      player.Unshield();
    }

    if (Input.GetKey(KeyCode.LeftShift))
    {
      player.EnableFocus();
    } else
    {
      // Called every frame Shift is up. With toggleTo false, UseAbility only switches an active
      // toggleable Phase Shift off and never starts it.
      player.Ability.UseAbility("Phase Shift", false, false);
    }

    if (Input.GetButtonDown("Fire1"))
    {
      Attack();
    }

    if (Input.GetButtonDown("Cancel"))
    {
      GAME.Ui.TogglePause();
    }
  }

  private void Attack()
  {
    // The facing is captured before attacking, so the camera kick follows the pre-attack
    // direction.
    Vector3 rotation = transform.up;

    if (player.Attack())
    {
      if (player.IsLockingOn() && player.Ability.HasAbility("Rabid Scurry"))
      {
        player.Inflict(rabidScurry);
        // Activate Rabid Scurry
        player.RelativeKnockback(Vector2.up, Mathf.Min(1000f, 1000f * Vector2.Distance(player.transform.position, player.LockedTarget.transform.position)));
      }

      // The camera kick scales with the started ability's operatingForce.
      mainCamera.KnockbackCamera(rotation, player.Ability.activeAbility.operatingForce * 1.33f);
    }
  }

  private void FixedUpdate()
  {
    if (!player.alive)
    {
      return;
    }

    Vector2 direction = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
    if (direction != Vector2.zero)
    {
      player.Move(direction);
    }

    if (!player.IsLockingOn())
    {
      // Mouse facing applies only when not locked on.
      player.Turn(Input.mousePosition, true);
    }
  }

}
