/*
 * Writes a plain-text snapshot of the running game to a TextWriter. Print writes one header line
 * with the active scene, time, time scale and volumes, then hands each active object from
 * Host.SceneObjects to Line. Line starts with the object's name and position, then asks Show to
 * describe each of its components, skipping any it returns null for. The F overloads and the Names
 * and Floats helpers format every number the same way, so outputs taken at different times can be
 * compared.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example {

    /// <summary>
    /// Prints what a player would see and hear: the scene, then a line per active object.
    /// </summary>
    public static class State {

        /// <summary>
        /// "0.##" with the invariant culture gives at most two decimals, drops trailing zeros and
        /// always uses a dot: 3.14159 prints "3.14" and 2.0 prints "2".
        /// </summary>
        static string F(float value) {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Only x and y are printed, so (1.5, 2, -10) shows as "(1.5, 2)".
        /// </summary>
        static string F(Vector3 value) {
            return "(" + F(value.x) + ", " + F(value.y) + ")";
        }

        static string F(Color value) {
            return "rgba(" + F(value.r) + ", " + F(value.g) + ", " + F(value.b) + ", " + F(value.a) + ")";
        }

        /// <summary>
        /// Each effect becomes "name seconds" followed by "s", and an empty sequence gives an empty
        /// string. Effect.Tick keeps duration equal to the timer's remaining time, so this is the
        /// time left.
        /// </summary>
        static string Names(IEnumerable<Effect> effects) {
            List<string> names = new List<string>();
            foreach (Effect effect in effects) {
                names.Add(effect.name + " " + F(effect.duration) + "s");
            }
            return string.Join(", ", names);
        }

        public static void Print(TextWriter output) {
            MusicController music = Object.FindObjectOfType<MusicController>();
            // If no MusicController is found, the music volume prints as "-".
            output.WriteLine("scene " + SceneManager.GetActiveScene().name + " | time " + F(Time.time) + " | timeScale " + F(Time.timeScale)
                + " | master " + F(GameController.MasterVolume) + " | sfx " + F(GameController.SFXVolume)
                + " | music " + (music == null ? "-" : F(music.Volume)));
            foreach (GameObject each in Host.SceneObjects) {
                // Objects inactive in the hierarchy get no line.
                if (each.activeInHierarchy) {
                    output.WriteLine(Line(each));
                }
            }
        }

        public static string Line(GameObject each) {
            StringBuilder line = new StringBuilder(each.name + " @ " + F(each.transform.position));
            // Components are described in the order GetComponents returns them, each as a " | "
            // segment.
            foreach (Component component in each.GetComponents<Component>()) {
                string shown = Show(component);
                if (shown != null) {
                    line.Append(" | " + shown);
                }
            }
            return line.ToString();
        }

        /// <summary>
        /// The first matching type decides the text. Types not listed return null, which Line
        /// leaves out.
        /// </summary>
        static string Show(Component component) {
            if (component is Character character) {
                string shown = "health " + F(character.Health) + " focus " + F(character.Focus) + (character.alive ? " alive" : " dead")
                    + (character.stunned ? " stunned" : "") + (character.interacting ? " interacting" : "") + (character.godded ? " godded" : "")
                    + " active " + (character.Ability.activeAbility == null ? "-" : character.Ability.activeAbility.name)
                    + " attackSpeed " + F(character.Ability.attackSpeed) + " points " + character.Ability.skillPoints
                    + " damage " + F(character.Damage) + " speedStat " + F(character.AttackSpeed) + " range " + F(character.Range);
                string effects = Names(character.MovementMultEffects) + Names(character.VisualEffects) + Names(character.PassiveEffects);
                // The three lists print as movement, visual and passive, split by "|". The bracket
                // part is added only when at least one list has a name.
                if (effects.Length > 0) shown += " effects [" + Names(character.MovementMultEffects) + "|" + Names(character.VisualEffects) + "|" + Names(character.PassiveEffects) + "]";
                if (character is Player player) shown += " kills " + player.kills + (player.IsLockingOn() ? " lockedOn " + player.LockedTarget.name : "");
                if (character is Ai ai && ai.passive) shown += " passive";
                return shown;
            }
            if (component is CharacterAbility abilities) {
                return "abilities [" + string.Join(", ", abilities.abilityList.GetAllNamesFromAbilities()) + "]";
            }
            if (component is UiElement element) return element.awake ? "awake" : "asleep";
            // Newlines are escaped so each object stays on one output line.
            if (component is Text text) return "text \"" + text.text.Replace("\n", "\\n") + "\"";
            // Prints the smaller of the visible limit and the real character count, so a limit of
            // 99999 on 12 characters prints 12.
            if (component is TextMeshProUGUI tmp) return "text \"" + tmp.text.Replace("\n", "\\n") + "\" visible " + System.Math.Min(tmp.maxVisibleCharacters, tmp.textInfo.characterCount);
            if (component is AudioSource audio) {
                return "audio " + (audio.clip == null ? "-" : audio.clip.name) + " volume " + F(audio.volume) + (audio.isPlaying ? " playing" : " stopped")
                    + (audio.LastOneShot == null ? "" : " last " + audio.LastOneShot.name);
            }
            if (component is SpriteRenderer sprite) {
                return "sprite " + (sprite.sprite == null ? "none" : "shown") + " " + F(sprite.color) + Floats(sprite.material);
            }
            if (component is Collider2D collider) return "collider " + (collider.enabled ? "on" : "off") + (collider.isTrigger ? " trigger" : " solid");
            if (component is Image image) return "image fill " + F(image.fillAmount) + " " + F(image.color);
            if (component is Slider slider) return "slider " + F(slider.value);
            if (component is Animator animator) return "animator " + (animator.enabled ? (animator.CurrentState ?? "-") : "off");
            if (component is ParticleSystem particles) return "particles " + (particles.isPlaying ? "playing" : "stopped");
            // Casting the 2D velocity to Vector3 lets F print its x and y.
            if (component is Rigidbody2D body) return "velocity " + F((Vector3)body.velocity);
            if (component is Rigidbody wheel) return "spin " + F(wheel.angularVelocity.x);
            if (component is LevelTrigger trigger) return "trigger" + (trigger.forceFirstArena ? " arena" : "") + (trigger.leaveArena ? " leave" : "");
            return null;
        }

        /// <summary>
        /// Appends " key value" for each entry and returns an empty string when there are none.
        /// </summary>
        static string Floats(Material material) {
            string shown = "";
            foreach (KeyValuePair<string, float> each in material.Floats) {
                shown += " " + each.Key + " " + F(each.Value);
            }
            return shown;
        }
    }
}
