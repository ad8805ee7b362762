/*
 * Builds the game's shared assets in one pass and keeps them in static fields and in two
 * dictionaries keyed by name, which the scene builders read afterwards. Build clears the earlier
 * state and makes the sound clips, then hands BuildAll to Host.Build. BuildAll makes the effects,
 * then the abilities, the ability lists, the location, the songs, the enemy prefabs and the UI
 * prefabs, in that order, because each later step looks up objects made by an earlier one.
 * Character is also used by the scene code to equip the player.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example {

    /// <summary>
    /// The assets a Unity project would hold for the game: abilities, effects, ability lists, the
    /// location, the songs and the prefabs. Art and sound are blank placeholders.
    /// </summary>
    public static class Assets {
        /// <summary>
        /// Filled by AddAbility under each ability's name. List, the prerequisite lookups and the
        /// progression menu's skill cards read it, so an entry must exist before any of them asks
        /// for it.
        /// </summary>
        public static Dictionary<string, Ability> Abilities = new Dictionary<string, Ability>();
        public static AbilityList PlayerAbilities;
        /// <summary>
        /// Maps each enemy name to the prefab that Enemy made. The level reads it to instantiate
        /// enemies, to fill spawn lists and to blacklist Juggernaught.
        /// </summary>
        public static Dictionary<string, GameObject> Enemies = new Dictionary<string, GameObject>();
        public static Effect Telegraph, Parry, LockOn, RabidScurry, ExtremeForce;
        public static Location Outskirts;
        public static List<SongGroup> SongGroups;
        public static AudioClip MainMenuSong, Click, Hover, Speech, Death, Break, Blast, EarRing;
        public static GameObject Drop, StatusCircle;
        public static Button ChoiceButton;
        public static Sprite Blank;

        /// <summary>
        /// Makes a silent mono clip at 1000 samples per second, so the sample count is the seconds
        /// times 1000 and the clip lasts the given seconds. For example, 0.2 gives 200 samples and
        /// 60 gives 60000. The cast truncates, so anything below a thousandth of a second is
        /// dropped.
        /// </summary>
        public static AudioClip Clip(string name, float seconds = 1f) {
            return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);
        }

        /// <summary>
        /// SetParent with worldPositionStays false keeps the object's local values. The
        /// localPosition set next is therefore measured from the parent, and the default zero puts
        /// the child on the parent.
        /// </summary>
        public static GameObject Child(string name, Transform parent, Vector3 localPosition = default(Vector3)) {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent, false);
            child.transform.localPosition = localPosition;
            return child;
        }

        /// <summary>
        /// Every sprite shares the one Blank sprite and differs only by its tint. Build must
        /// therefore have set Blank before this runs.
        /// </summary>
        public static SpriteRenderer AddSprite(GameObject owner, Color color) {
            SpriteRenderer sprite = owner.AddComponent<SpriteRenderer>();
            sprite.sprite = Blank;
            sprite.color = color;
            return sprite;
        }

        /// <summary>
        /// Builds everything anew; the ability library is reloaded from the new abilities, as a
        /// fresh start of the engine would.
        /// </summary>
        public static void Build() {
            // Resetting the library and clearing both dictionaries lets Build run again without
            // keeping abilities or enemies from an earlier build. The indexer writes below would
            // replace entries of the same name, but they would not remove old ones.
            AbilityList.library = null;
            Abilities.Clear();
            Enemies.Clear();
            // Blank and the clips are set before BuildAll is handed over, because AddSprite inside
            // BuildAll reads Blank and the scenes read these clips.
            Blank = Sprite.Create("Blank");
            MainMenuSong = Clip("Main Menu Song", 60f);
            Click = Clip("Click");
            Hover = Clip("Hover");
            Speech = Clip("Speech");
            Death = Clip("Death");
            Break = Clip("Wall Break");
            Blast = Clip("Explosion");
            EarRing = Clip("Ear Ring");
            Host.Build(BuildAll);
        }

        static void BuildAll() {
            // Effects come first because the ability setups below hand out ExtremeForce, haste and
            // phaseShift, and Character hands out Parry.
            GameObject telegraphMark = Host.Prefab("Telegraph");
            AddSprite(telegraphMark, Color.green);
            Telegraph = Host.Asset<AttackTelegraph>("Attack Telegraph", e => e.Set("inflictObject", telegraphMark));
            Parry = Host.Asset<Effect>("Parry Swaft", e => e.duration = 1f);
            GameObject lockOnMark = Host.Prefab("Lock On Mark");
            AddSprite(lockOnMark, Color.yellow);
            LockOn = Host.Asset<Effect>("Locked On", e => { e.duration = 3600f; e.Set("inflictObject", lockOnMark); });
            RabidScurry = Host.Asset<MovementSpeedEffect>("Rabid Scurry Rush", e => { e.duration = 1f; e.magnitude = 1.5f; });
            ExtremeForce = Host.Asset<Effect>("Extreme Force", e => e.duration = 0.5f);
            Effect phaseShift = Host.Asset<MovementSpeedEffect>("Phase Shift Flow", e => { e.duration = 1f; e.magnitude = 1.5f; });
            Effect haste = Host.Asset<AttackSpeedEffect>("Aetheric Haste", e => { e.duration = 2f; e.magnitude = 1.5f; });

            // Swing gets a hit collider and guard does not. One swing prefab is shared by all four
            // attack abilities.
            GameObject swing = HitObject("Swing", true);
            GameObject guard = HitObject("Guard", false);
            // Each ability is added before any later one names it as a prerequisite, since the
            // Abilities indexer throws KeyNotFoundException for a missing key. Big League needs
            // Third Degree, Aetheric Dash needs Dash and Rabid Scurry needs Lock On.
            AddAbility<Ability>("Attacking 1", swing, a => { Attack(a, 0.3f, 1); a.swingingRight = false; });
            AddAbility<Ability>("Attacking 2", swing, a => { Attack(a, 0.3f, 1); a.swingingRight = true; });
            // The combo rises in time and cost. The two opening swings take 0.3 for 1 point, Third
            // Degree takes 0.4 for 2, and Big League takes 0.6 for 3.
            AddAbility<UAbilityTwoHit>("Third Degree", swing, a => {
                Attack(a, 0.4f, 2);
                a.allowSeveralHits = true;
                a.typeDescription = "Combo finisher: the third swing of a combo.";
                a.Set("extremeForceReference", ExtremeForce);
            });
            AddAbility<UAbilityMovingAttack>("Big League", swing, a => {
                Attack(a, 0.6f, 3);
                a.typeDescription = "Combo finisher: the fourth swing of a combo.";
                a.prerequisite = Abilities["Third Degree"];
            });
            // Dashes pass no hit object, so AddAbility leaves their animation empty. Aetheric Dash
            // pushes with 3000 instead of 2000 and costs 3 points instead of 1.
            AddAbility<UAbilityDash>("Dash", null, a => Dash(a, 2000f, 1));
            AddAbility<UAbilityDash>("Aetheric Dash", null, a => {
                Dash(a, 3000f, 3);
                a.prerequisite = Abilities["Dash"];
                a.effectDuration = 0.5f;
                a.Set("durationEffect", haste);
            });
            AddAbility<GuardAbility>("Shield", guard, a => {
                a.duration = 5f;
                a.toggleable = true;
                a.allowTurning = true;
                a.typeDescription = "Hold X to raise the shield.";
            });
            AddAbility<Ability>("Phase Shift", null, a => {
                a.toggleable = true;
                a.cooldown = 1f;
                a.effectDuration = 1f;
                a.typeDescription = "Hold SHIFT while focus lasts.";
                a.Set("durationEffect", phaseShift);
            });
            AddAbility<Ability>("Lock On", null, a => a.typeDescription = "Hold the mouse button to lock on.");
            AddAbility<Ability>("Rabid Scurry", null, a => {
                a.pointsRequired = 2;
                a.prerequisite = Abilities["Lock On"];
                a.typeDescription = "Attacking while locked on lunges at the target.";
            });

            // These five abilities are the player's starting set. The other five are the ones the
            // level offers as skill cards.
            PlayerAbilities = List("Player Abilities", null, "Attacking 1", "Attacking 2", "Dash", "Shield", "Phase Shift");
            // This list becomes the base of every enemy's own ability list.
            AbilityList enemyBase = List("Enemy Abilities", null, "Attacking 1", "Attacking 2");

            Outskirts = Host.Asset<Location>("Outskirts", l => {
                l.FootstepSound = Clip("Footstep", 0.2f);
                l.AmbientNoise = Clip("Wind", 30f);
                l.IdleTheme = Clip("Outskirts Theme", 90f);
            });
            SongGroups = new List<SongGroup> {
                new SongGroup { IdleSong = Clip("Calm One", 40f), CombatSong = Clip("Fight One", 40f) },
                new SongGroup { IdleSong = Clip("Calm Two", 40f), CombatSong = Clip("Fight Two", 40f) }
            };

            // The arguments after the base list are the health scale, exhaustive and sticky. A
            // scale of 1.5 gives Juggernaught 150 health.
            Enemy("Solid", enemyBase, 1f, false, false);
            Enemy("Comboist", enemyBase, 1f, true, false);
            Enemy("Professional", enemyBase, 1.2f, false, false);
            Enemy("Juggernaught", enemyBase, 1.5f, false, true);

            // The drop's circle is a trigger, so it senses contact without blocking movement.
            Drop = Host.Prefab("Health Drop");
            AddSprite(Drop, Color.red);
            Drop.AddComponent<CircleCollider2D>().isTrigger = true;
            Drop.AddComponent<HealthDrop>();

            StatusCircle = Host.Prefab("Status Circle");
            StatusCircle.AddComponent<Image>();
            StatusCircle.AddComponent<StatusCircleUI>();
            // The back image is white at half alpha.
            Child("Status Circle Back", StatusCircle.transform).AddComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);

            GameObject choice = Host.Prefab("Choice");
            ChoiceButton = choice.AddComponent<Button>();
            Child("Choice Text", choice.transform).AddComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// The object an ability spawns: an animator with the hit zone one level below it, so the
        /// zone sits two levels under the character.
        /// </summary>
        static GameObject HitObject(string name, bool hits) {
            GameObject hitObject = Host.Prefab(name);
            hitObject.AddComponent<Animator>();
            // The zone sits 0.7 above the hit object's origin in the hit object's local space.
            GameObject zone = Child(name + " Zone", hitObject.transform, new Vector3(0f, 0.7f, 0f));
            AddSprite(zone, Color.white);
            // Only hitting objects get a trigger collider and an AttackTrigger. A guard object
            // shows its sprite and nothing more.
            if (hits) {
                zone.AddComponent<CircleCollider2D>().isTrigger = true;
                zone.AddComponent<AttackTrigger>();
            }
            return hitObject;
        }

        /// <summary>
        /// Gives the ability defaults drawn from its name, then runs setup last so that any value
        /// setup assigns wins over them. The result is stored in Abilities, replacing any entry of
        /// the same name, and registered as an "Abilities" resource.
        /// </summary>
        static void AddAbility<T>(string name, GameObject hitObject, System.Action<T> setup) where T : Ability {
            T ability = Host.Asset<T>(name, a => {
                // An ability with no spawned object gets an empty animation; any other ability's
                // animation is named after the ability.
                a.animation = hitObject == null ? string.Empty : name;
                a.abilityObject = hitObject;
                a.description = name + ".";
                a.onUse = Clip(name + " Use");
                a.onImpact = Clip(name + " Impact");
                setup(a);
            });
            Abilities[name] = ability;
            Host.RegisterResource("Abilities", ability);
        }

        /// <summary>
        /// Shared values for the melee attacks; only the duration and the point cost differ between
        /// them.
        /// </summary>
        static void Attack(Ability ability, float duration, int points) {
            ability.duration = duration;
            ability.encumber = true;
            ability.pointsRequired = points;
            ability.stunDuration = 0.5f;
            ability.operatingForce = 100f;
            ability.impactForce = 300f;
        }

        /// <summary>
        /// Shared values for dashes: a fixed 0.2 duration and 0.5 cooldown, with the impact force
        /// and the point cost given per dash.
        /// </summary>
        static void Dash(Ability ability, float force, int points) {
            ability.duration = 0.2f;
            ability.cooldown = 0.5f;
            ability.encumber = true;
            ability.impactForce = force;
            ability.pointsRequired = points;
        }

        /// <summary>
        /// Resolves each name through Abilities, so an unknown name throws. With no names the raw
        /// list is empty and only the base list carries abilities, which is the case for every
        /// enemy.
        /// </summary>
        static AbilityList List(string name, AbilityList baseList, params string[] names) {
            List<Ability> raw = new List<Ability>();
            foreach (string each in names) {
                raw.Add(Abilities[each]);
            }
            return Host.Asset<AbilityList>(name, l => l.Set("baseRawList", baseList).Set("rawList", raw));
        }

        /// <summary>
        /// A character: sprite, animator, body, collider, audio and abilities.
        /// </summary>
        public static T Character<T>(GameObject body, AbilityList abilities) where T : Character {
            // The components go on in this order, so CharacterAbility already holds the list when
            // the character component T is added. The drag of 40 and the radius of 0.4 are the
            // same for the player and for every enemy.
            AddSprite(body, Color.white);
            body.AddComponent<Animator>();
            body.AddComponent<Rigidbody2D>().drag = 40f;
            body.AddComponent<CircleCollider2D>().radius = 0.4f;
            body.AddComponent<AudioSource>();
            body.AddComponent<CharacterAbility>().abilityList = abilities;
            T character = body.AddComponent<T>();
            character.Set("parrySwaft", Parry);
            return character;
        }

        /// <summary>
        /// Builds an enemy prefab with its own empty ability list on top of baseList. Health and
        /// MaximumHealth are both set to 100 times the scale, so Professional at 1.2 starts at a
        /// full 120.
        /// </summary>
        static void Enemy(string name, AbilityList baseList, float health, bool exhaustive, bool sticky) {
            GameObject prefab = Host.Prefab(name);
            AbilityList own = List(name + " Abilities", baseList);
            Ai ai = Character<Ai>(prefab, own);
            ai.Health = ai.MaximumHealth = 100f * health;
            ai.beginAttackRange = 1f;
            ai.exhaustiveCombatant = exhaustive;
            ai.stickyCombatant = sticky;
            ai.Set("sightRadius", 6f);
            // The prefab is stored under the enemy's name. The level uses that name to instantiate
            // enemies, to blacklist Juggernaught and to unblock it again.
            Enemies[name] = prefab;
        }
    }
}
