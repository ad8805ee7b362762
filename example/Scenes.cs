/*
 * Builds the MainMenu and Level scenes from code and registers each builder with the host under
 * its scene name. Small helpers make named objects, UI elements, trigger zones, walls and enemies,
 * and fill component fields through chained Set calls. Both builders make the camera, timers, UI
 * and music first and the game controller last, which reparents the timers, UI and music under
 * itself. Scenario and Event share the scenarioEvents dictionary, which Level clears on each
 * build. Level also replaces the material factory each time it runs.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

namespace Example {

    /// <summary>
    /// Builds the two scenes in code, as Unity would load them: MainMenu and Level. Every object has
    /// a unique name; the README lists where they stand.
    /// </summary>
    public static class Scenes {
        /// <summary>
        /// The level's material factory; Level replaces it on each build and Program disposes the
        /// last one at exit.
        /// </summary>
        public static MaterialFactory Materials;
        /// <summary>
        /// Holds, for each scenario, the same list that scenario receives as its scenarioEvents, so
        /// Event can append to it after the scenario exists.
        /// </summary>
        static Dictionary<Scenario, List<ScenarioEvent>> scenarioEvents = new Dictionary<Scenario, List<ScenarioEvent>>();

        /// <summary>
        /// Each line names its speaker before the colon. The two starred lines begin alternative
        /// branches, each followed by its indented lines, and the line starting with a dash comes
        /// after both.
        /// </summary>
        const string gateStory = @"Guard: Halt. Nobody passes the gate.
PLY: I am only looking for the arena.
Guard: Then tell me why I should let you.
* [I have fought before.]
    PLY: I have fought before, and I won.
    Guard: We will see about that.
* [I am lost.]
    PLY: I am lost, to be honest.
    Guard: Then the arena will find you.
- Guard: The gate to the south is open now.";
        const string gateAftermath = "The guard lies still. The road is quiet again.";
        const string exitStory = "Announcer: Ten rounds! The crowd roars and the way out opens.";

        /// <summary>
        /// These names match the loads the code makes: Program loads MainMenu, Play loads Level,
        /// and the arena exit goes back to MainMenu.
        /// </summary>
        public static void Register() {
            Host.RegisterScene("MainMenu", MainMenu);
            Host.RegisterScene("Level", Level);
        }

        /// <summary>
        /// The parent is set with worldPositionStays false, then the world position is set, so
        /// position is in world space even for children. The helpers below pass parent.position, so
        /// their children sit on their parent.
        /// </summary>
        public static GameObject Obj(string name, Vector3 position, Transform parent = null) {
            GameObject created = new GameObject(name);
            if (parent != null) {
                created.transform.SetParent(parent, false);
            }
            created.transform.position = position;
            return created;
        }

        static Text Label(string name, Transform parent, string text = "") {
            Text label = Obj(name, parent.position, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        static Image Picture(string name, Transform parent) {
            return Obj(name, parent.position, parent).AddComponent<Image>();
        }

        /// <summary>
        /// A UI element; canvas groups get their CanvasGroup.
        /// </summary>
        static T Element<T>(string name, Transform parent, bool awake = false, float duration = 0.3f) where T : UiElement {
            // The CanvasGroup is added before T, and only for UiCanvasGroup and its subclasses;
            // the element then gets it under group. Every element gets the Click clip as toggle
            // feedback, starts awake only when asked, and has a duration of 0.3 unless given
            // another.
            GameObject owner = Obj(name, parent.position, parent);
            if (typeof(UiCanvasGroup).IsAssignableFrom(typeof(T))) {
                owner.AddComponent<CanvasGroup>();
            }
            T element = owner.AddComponent<T>();
            element.awake = awake;
            element.duration = duration;
            element.Set("toggleFeedback", Assets.Click);
            if (element is UiCanvasGroup) {
                element.Set("group", owner.GetComponent<CanvasGroup>());
            }
            return element;
        }

        static Button Button(string name, Transform parent, UnityAction onClick) {
            Button button = Obj(name, parent.position, parent).AddComponent<Button>();
            // The label shows the button's own name, so Program's click command finds the button
            // by its object name or by its label alike; for example, "click Play".
            Label(name + " Label", button.transform, name);
            button.onClick.AddListener(onClick);
            return button;
        }

        static Slider Slider(string name, Transform parent, float value, UnityAction<float> onChange) {
            Slider slider = Obj(name, parent.position, parent).AddComponent<Slider>();
            // The start value is set before the listener is added, so it doesn't pass through
            // onChange.
            slider.value = value;
            slider.onValueChanged.AddListener(onChange);
            return slider;
        }

        static GameObject Camera() {
            GameObject camera = Obj("Main Camera", new Vector3(0f, 0f, -10f));
            // The MainCamera tag is what Camera.main looks up, which Program's aim command uses.
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<MainCamera>();
            return camera;
        }

        static GameObject Music(AudioClip mainMenuSong) {
            GameObject music = new GameObject("Music");
            MusicController controller = music.AddComponent<MusicController>();
            // The song groups are copied into a new list, so the controller's list is separate
            // from Assets.SongGroups while the clips are shared. Both players are children of
            // Music.
            controller.Set("songGroups", new List<SongGroup>(Assets.SongGroups))
                .Set("idlePlayer", Obj("Idle Music", Vector3.zero, music.transform).AddComponent<AudioSource>())
                .Set("combatPlayer", Obj("Combat Music", Vector3.zero, music.transform).AddComponent<AudioSource>())
                .Set("mainMenuSong", mainMenuSong);
            return music;
        }

        /// <summary>
        /// The screens both scenes share: fades and loading.
        /// </summary>
        static void CommonUi(Ui ui) {
            // Both MainMenu and LevelUi call this, so each scene has the fade, white fade and
            // loading screens.
            Transform at = ui.transform;
            ui.Set("fadeScreen", Element<UiCanvasGroup>("Fade Screen", at))
                .Set("whiteFadeScreen", Element<UiCanvasGroup>("White Fade Screen", at))
                .Set("loadingScreen", Element<UiCanvasGroup>("Loading Screen", at));
        }

        /// <summary>
        /// The game controller is made last, so the parts it starts have started before it.
        /// </summary>
        static GameController Controller(Location location, params GameObject[] parts) {
            GameObject root = new GameObject("GameController");
            root.tag = "GameController";
            root.AddComponent<AudioSource>();
            GameController game = root.AddComponent<GameController>();
            // The main menu passes a null location; the level passes Outskirts.
            game.ActiveLocation = location;
            game.onDeath = Assets.Death;
            game.attackTelegraph = Assets.Telegraph;
            // Juggernaught starts blacklisted, and the gate scenario's unblock event names the
            // same prefab.
            game.Set("drop", Assets.Drop).Set("blacklistedPrefabs", new List<GameObject> { Assets.Enemies["Juggernaught"] });
            foreach (GameObject part in parts) {
                // Parts keep their local values, so each one now sits under the GameController
                // object.
                part.transform.SetParent(root.transform, false);
            }
            return game;
        }

        static void MainMenu() {
            Camera();
            GameObject timers = new GameObject("Timers");
            timers.AddComponent<TimerFactory>();
            GameObject uiObject = new GameObject("Ui");
            Ui ui = uiObject.AddComponent<Ui>();
            Transform at = uiObject.transform;
            // game is still null when the Play listener is made. The lambda reads the variable at
            // click time, and Controller sets it at the end of this method.
            GameController game = null;

            UiElement buttons = Element<UiCanvasGroup>("Main Menu Buttons", at);
            foreach (Button button in new[] {
                Button("Play", buttons.transform, () => game.LoadScene("Level")),
                Button("Credits", buttons.transform, ui.OpenCredits)
            }) {
                // Each menu button gets its own AudioSource and a MainMenuButton that holds the
                // hover clip.
                button.gameObject.AddComponent<AudioSource>();
                button.gameObject.AddComponent<MainMenuButton>().Set("onButtonHover", Assets.Hover);
            }
            UiElement credits = Element<UiCanvasGroup>("Credits Screen", at);
            Label("Credits Text", credits.transform, "A game by its makers. Thanks for playing.");
            ui.Set("mainMenuLogo", Element<UiCanvasGroup>("Main Menu Logo", at))
                .Set("mainMenuEmblem", Obj("Main Menu Emblem", Vector3.zero, at).AddComponent<Animator>())
                .Set("mainMenuText", Obj("Main Menu Title", Vector3.zero, at).AddComponent<Animator>())
                .Set("mainMenuStream", Element<UiCanvasGroup>("Main Menu Stream", at))
                .Set("mainMenuButtons", buttons)
                .Set("credits", credits);
            CommonUi(ui);

            // Only the menu passes a song to Music; the level passes null.
            game = Controller(null, timers, uiObject, Music(Assets.MainMenuSong));
        }

        static void Level() {
            // Clearing drops the event lists of an earlier Level build, whose scenarios were made
            // by that build.
            scenarioEvents.Clear();
            Camera();
            GameObject timers = new GameObject("Timers");
            timers.AddComponent<TimerFactory>();

            // The player starts at the origin and is tagged Player.
            GameObject playerObject = Obj("Player", Vector3.zero);
            playerObject.tag = "Player";
            // Character gives the player the starting abilities and Parry. The player then gets
            // the lock-on effect, and PlayerInput gets the Rabid Scurry rush effect.
            Player player = Assets.Character<Player>(playerObject, Assets.PlayerAbilities);
            player.Set("lockOnEffect", Assets.LockOn);
            playerObject.AddComponent<PlayerInput>().Set("rabidScurry", Assets.RabidScurry);

            // Each enemy is a copy of the Solid prefab under its own name, so commands can find it
            // by that name. Survivor starts inactive until the blast scenario's appear event
            // toggles it, and Victim is passive.
            Enemy("Solid", "Grunt", new Vector3(8f, 4f, 0f));
            Ai guard = Enemy("Solid", "Guard", new Vector3(-8f, 1f, 0f));
            Ai survivor = Enemy("Solid", "Survivor", new Vector3(14f, -9f, 0f));
            survivor.gameObject.SetActive(false);
            Enemy("Solid", "Victim", new Vector3(12.5f, -6f, 0f)).passive = true;

            Wall("Old Wall", new Vector3(2f, 0f, 0f));

            // the arena, east of the start
            GameObject arenaObject = Obj("Arena", new Vector3(40f, 0f, 0f));
            // The arena's parts are children of the object at x 40.
            Arena arena = arenaObject.AddComponent<Arena>();
            SpawnPoint spawnPoint = Obj("Arena Spawn Point", new Vector3(40f, 3f, 0f), arenaObject.transform).AddComponent<SpawnPoint>();
            // The spawn point gets a copy of every enemy prefab, Juggernaught included.
            spawnPoint.Set("prefab", new List<GameObject>(Assets.Enemies.Values));
            // The barrier is a 4 by 0.5 trigger at y -6. The arrow sits one unit further south at
            // y -7, and the entry node sits at y -3.
            BoxCollider2D barrier = Obj("Arena Barrier", new Vector3(40f, -6f, 0f), arenaObject.transform).AddComponent<BoxCollider2D>();
            barrier.size = new Vector2(4f, 0.5f);
            barrier.isTrigger = true;
            UiElement arrow = Element<UiFadeSprite>("Arena Arrow", arenaObject.transform, true);
            arrow.transform.position = new Vector3(40f, -7f, 0f);
            Assets.AddSprite(arrow.gameObject, Color.yellow);
            // The breakable walls stand at x 37 and x 43, three units either side of the arena's
            // center.
            arena.Set("teleportNodeDestination", Obj("Arena Entry", new Vector3(40f, -3f, 0f), arenaObject.transform))
                .Set("spawnPoint", spawnPoint)
                .Set("breakableWalls", new List<BreakableWall> { Wall("Arena Wall West", new Vector3(37f, 0f, 0f)), Wall("Arena Wall East", new Vector3(43f, 0f, 0f)) })
                .Set("arrow", arrow)
                .Set("arrowBarrier", barrier);
            // The scoreboard is a 2 by 2 trigger box east of the entry.
            Zone("Scoreboard", new Vector3(44f, -3f, 0f), new Vector2(2f, 2f)).AddComponent<ScoreboardTrigger>();

            // The gate trigger gets no scene name; the gate scenario's arm event hands it over
            // together with forceFirstArena. Only the exit trigger is set to go back to MainMenu.
            LevelTrigger arenaGate = Zone("Arena Gate", new Vector3(0f, -5f, 0f), new Vector2(2f, 1f)).AddComponent<LevelTrigger>();
            LevelTrigger arenaExit = Zone("Arena Exit", new Vector3(40f, -10f, 0f), new Vector2(4f, 1f)).AddComponent<LevelTrigger>();
            arenaExit.Set("sceneName", "MainMenu");

            // the gate scenario, west of the start
            Scenario gate = Scenario("Gate Scenario", new Vector3(-5f, 0f, 0f), true, gateStory, gateAftermath);
            // The guard is the scenario's linked character, and passify is set on the scenario.
            gate.Set("linkedCharacters", new List<Ai> { guard }).Set("passify", true);
            // The events chain through dependentOn. The HUD sleeps, then the guard moves. Both the
            // HUD wake and the guard hold wait on the move, and freeing the guard waits on the
            // hold. Unblock and arm depend on nothing.
            ScenarioEvent sleepHud = Event(gate, "Gate Sleep HUD", null);
            sleepHud.sleepHud = true;
            ScenarioEvent move = Event(gate, "Gate Move Guard", sleepHud);
            move.linkedCharacter = guard;
            move.moveCharacterToDestination = true;
            // The guard, placed at (-8, 1), is sent to (-7, 3) with a duration of 1.
            move.moveCharacterToDestination_Destination = new Vector3(-7f, 3f, 0f);
            move.duration = 1f;
            Event(gate, "Gate Wake HUD", move).awakeHud = true;
            ScenarioEvent hold = Event(gate, "Gate Hold Guard", move);
            hold.linkedCharacter = guard;
            hold.enableInteracting = true;
            ScenarioEvent free = Event(gate, "Gate Free Guard", hold);
            free.linkedCharacter = guard;
            free.disableInteracting = true;
            ScenarioEvent unblock = Event(gate, "Gate Unblock Juggernaught", null);
            unblock.unblacklistPrefab = true;
            unblock.targetPrefab = Assets.Enemies["Juggernaught"];
            ScenarioEvent arm = Event(gate, "Gate Arm Arena", null);
            arm.forceFirstArena = true;
            arm.levelTrigger = arenaGate;

            // the way out of the arena, open once the tenth round is won
            Scenario exit = Scenario("Arena Exit Scenario", new Vector3(40f, -8f, 0f), true, null, null);
            // The exit scenario has no story of its own. Its dialogue comes from the announce
            // event, and opening the exit waits on that announcement.
            exit.Set("scenarioConditions", new List<ScenarioCondition> { new ScenarioCondition { ifArenaFinished = true } });
            ScenarioEvent announce = Event(exit, "Exit Announcement", null);
            announce.triggerDialogue = true;
            announce.dialogue = new TextAsset(exitStory);
            ScenarioEvent leave = Event(exit, "Exit Open", announce);
            leave.forceLeaveArena = true;
            leave.levelTrigger = arenaExit;

            // the explosion, south east, with the survivor it brings out
            Scenario blast = Scenario("Blast Scenario", new Vector3(14f, -8f, 0f), false, null, null);
            // The appear event toggles the inactive Survivor's object after a delay of 0.5.
            ScenarioEvent appear = Event(blast, "Blast Survivor Appears", null);
            appear.linkedCharacter = survivor;
            appear.toggleCharacterObject = true;
            appear.delay = 0.5f;
            // A zero size with a radius of 2 makes Zone choose a circle.
            GameObject explosionObject = Zone("Explosion", new Vector3(12f, -6f, 0f), Vector2.zero, 2f);
            explosionObject.AddComponent<AudioSource>();
            explosionObject.AddComponent<ParticleSystem>();
            // The explosion gets both clips, the blast scenario it links to, and a separate
            // particle system for the banner.
            explosionObject.AddComponent<Explosion>().Set("earRing", Assets.EarRing).Set("explosionSound", Assets.Blast)
                .Set("linkedScenario", blast)
                .Set("nihilBanner", Obj("Nihil Banner", new Vector3(12f, -4f, 0f)).AddComponent<ParticleSystem>());

            // The ambush point, 20 units north, is given only Solid and Juggernaught.
            DynamicSpawnPoint ambush = Obj("Ambush Point", new Vector3(0f, 20f, 0f)).AddComponent<DynamicSpawnPoint>();
            ambush.Set("enemyTypes", new List<GameObject> { Assets.Enemies["Solid"], Assets.Enemies["Juggernaught"] });

            GameObject ambience = Obj("Ambience", Vector3.zero);
            // The two ambient sources are children of Ambience, 10 units north and 10 south of the
            // origin.
            ambience.AddComponent<AmbienceController>().Set("ambientSources", new List<AudioSource> {
                Obj("Ambient Source North", new Vector3(0f, 10f, 0f), ambience.transform).AddComponent<AudioSource>(),
                Obj("Ambient Source South", new Vector3(0f, -10f, 0f), ambience.transform).AddComponent<AudioSource>()
            });

            // the post-processing example: a wheel whose motion shows on a material
            if (Materials != null) {
                // The earlier factory is disposed before a new one replaces it, so a reloaded
                // level keeps one factory at a time.
                Materials.Dispose();
            }
            Materials = new MaterialFactory();
            // The shader is added under its name before Materials.Get asks for the same name.
            Host.AddShader("Hidden/Post FX/Motion Vectors");
            GameObject wheel = Obj("Wheel", new Vector3(-20f, -20f, 0f));
            wheel.AddComponent<Rigidbody>();
            SpriteRenderer motion = Obj("Motion Vectors", wheel.transform.position, wheel.transform).AddComponent<SpriteRenderer>();
            motion.material = Materials.Get("Hidden/Post FX/Motion Vectors");
            ExampleWheelController wheelController = wheel.AddComponent<ExampleWheelController>();
            // The wheel controller gets an acceleration of 20 and the renderer whose material
            // shows the motion.
            wheelController.acceleration = 20f;
            wheelController.motionVectorRenderer = motion;

            GameObject uiObject = new GameObject("Ui");
            Ui ui = uiObject.AddComponent<Ui>();
            // LevelUi runs before Controller, so the UI object exists when it is reparented. The
            // effects UI gets the controller only after Controller returns it.
            ActiveEffectsUI effects = LevelUi(ui);
            GameController game = Controller(Assets.Outskirts, timers, uiObject, Music(null));
            game.Set("arena", arena);
            effects.Set("gameController", game);
        }

        static Ai Enemy(string type, string name, Vector3 position) {
            // Copies the prefab at the position with no rotation; a type missing from
            // Assets.Enemies throws.
            GameObject enemy = Object.Instantiate(Assets.Enemies[type], position, Quaternion.identity);
            enemy.name = name;
            return enemy.GetComponent<Ai>();
        }

        static BreakableWall Wall(string name, Vector3 position) {
            GameObject wall = Obj(name, position);
            // Walls are gray sprites with a solid 0.5 by 3 box, not a trigger.
            Assets.AddSprite(wall, new Color(0.5f, 0.5f, 0.5f));
            wall.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 3f);
            wall.AddComponent<AudioSource>();
            // Returns the BreakableWall so the arena can list its walls.
            return wall.AddComponent<BreakableWall>().Set("breakSound", Assets.Break);
        }

        /// <summary>
        /// A trigger zone: a box of the given size, or a circle of the given radius.
        /// </summary>
        static GameObject Zone(string name, Vector3 position, Vector2 size, float radius = 0f) {
            GameObject zone = Obj(name, position);
            Collider2D collider;
            // A positive radius chooses a circle. Otherwise the box takes the size; for example,
            // the scoreboard passes no radius and gets a 2 by 2 box.
            if (radius > 0f) {
                CircleCollider2D circle = zone.AddComponent<CircleCollider2D>();
                circle.radius = radius;
                collider = circle;
            } else {
                BoxCollider2D box = zone.AddComponent<BoxCollider2D>();
                box.size = size;
                collider = box;
            }
            collider.isTrigger = true;
            return zone;
        }

        static Scenario Scenario(string name, Vector3 position, bool trigger, string story, string aftermath) {
            // Every scenario zone is a 2 by 4 box. The new list is stored in scenarioEvents and
            // set on the scenario in one step, so later Event calls fill the list the scenario
            // holds. Event throws for a scenario that this method didn't make.
            Scenario scenario = Zone(name, position, new Vector2(2f, 4f)).AddComponent<Scenario>();
            scenario.Set("shouldUseTriggerComponent", trigger)
                .Set("linkedCharacters", new List<Ai>())
                .Set("linkedObjects", new List<GameObject>())
                .Set("scenarioEvents", scenarioEvents[scenario] = new List<ScenarioEvent>());
            // A null story or aftermath leaves that field unset.
            if (story != null) {
                scenario.Set("inkJSONToTrigger", new TextAsset(story));
            }
            if (aftermath != null) {
                scenario.Set("aftermathInkJSONToTrigger", new TextAsset(aftermath));
            }
            return scenario;
        }

        static ScenarioEvent Event(Scenario scenario, string name, ScenarioEvent dependentOn) {
            // Each event is a child at the scenario's position. The list keeps the order in which
            // events are made, and a null dependentOn leaves the event without one.
            ScenarioEvent scenarioEvent = Obj(name, scenario.transform.position, scenario.transform).AddComponent<ScenarioEvent>();
            scenarioEvent.dependentOn = dependentOn;
            scenarioEvents[scenario].Add(scenarioEvent);
            return scenarioEvent;
        }

        /// <summary>
        /// The level's HUD and menus: health, focus, effects, dialogue, skills, stats, pause, death.
        /// </summary>
        static ActiveEffectsUI LevelUi(Ui ui) {
            Transform at = ui.transform;
            // The shared screens are added first, then the level's own.
            CommonUi(ui);

            LocationOverviewUI overview = Element<LocationOverviewUI>("Location Overview", at);
            overview.Set("locationName", Label("Location Overview Name", overview.transform));
            LocationUI location = Element<LocationUI>("Location Name", at);
            location.Set("locationName", Label("Location Name Text", location.transform));

            // The health and focus bars start awake, and each one's fill image is a child.
            HudElement health = Element<HudElement>("Health Bar", at, true);
            health.Set("image", Picture("Health Fill", health.transform));
            HudElement focus = Element<HudElement>("Focus Bar", at, true);
            focus.Set("image", Picture("Focus Fill", focus.transform));
            // The status circles are spawned from the StatusCircle prefab under this object, which
            // the UI gets as hudCanvasObject.
            GameObject circles = Obj("Status Circles", at.position, at);
            Text effectsText = Obj("Active Effects", at.position, at).AddComponent<Text>();
            ActiveEffectsUI effects = effectsText.gameObject.AddComponent<ActiveEffectsUI>();

            UiDeathScreen death = Element<UiDeathScreen>("Death Screen", at);
            death.Set("summary", Label("Death Summary", death.transform))
                .Set("killsSummary", Label("Death Kills Caption", death.transform, "Kills"))
                .Set("killsFg", Label("Death Kills", death.transform))
                .Set("killsBg", Label("Death Kills Shadow", death.transform));
            // Respawn calls the death screen's own Respawn.
            Button("Respawn", death.transform, death.Respawn);

            UiScoreboardKills kills = Element<UiScoreboardKills>("Kills Counter", at);
            // The kills counter starts at "0" in both the label and its shadow.
            kills.Set("foreground", Label("Kills", kills.transform, "0")).Set("background", Label("Kills Shadow", kills.transform, "0"));

            UiFlashOverview wave = Element<UiFlashOverview>("Wave Overview", at);
            wave.Set("solids", Label("Wave Solids", wave.transform))
                .Set("comboists", Label("Wave Comboists", wave.transform))
                .Set("professionals", Label("Wave Professionals", wave.transform))
                .Set("juggernaughts", Label("Wave Juggernaughts", wave.transform));

            UiElement pause = Element<UiCanvasGroup>("Pause Screen", at);
            Button("Options", pause.transform, ui.ToggleOptions);
            Button("Save and Exit", pause.transform, ui.SaveAndExit);
            UiElement options = Element<UiCanvasGroup>("Options Menu", at);
            Button("Back", options.transform, ui.ToggleOptions);
            // The master and SFX sliders start at the current static volumes on GameController;
            // the music slider starts at 1.
            Slider("Master Volume", options.transform, GameController.MasterVolume, ui.ChangeMasterVolume);
            Slider("SFX Volume", options.transform, GameController.SFXVolume, ui.ChangeSFXVolume);
            Slider("Music Volume", options.transform, 1f, ui.ChangeMusicVolume);

            ui.Set("locationOverview", overview).Set("locationUI", location)
                .Set("deathScreen", death)
                .Set("criticalScreen", Element<UiCanvasGroup>("Critical Screen", at))
                .Set("healthBar", health).Set("focusBar", focus)
                .Set("progressionMenu", Progression(at))
                .Set("killsCounter", kills)
                .Set("flashOverview", wave)
                .Set("hudCanvasObject", circles).Set("statusCirclePrefab", Assets.StatusCircle)
                .Set("pauseScreen", pause).Set("optionsMenu", options);

            // The dialogue controller is on the UI object. Choice buttons come from the
            // ChoiceButton prefab and go under the Choices transform, whose labels Program's click
            // command matches.
            DialogueController dialogue = ui.gameObject.AddComponent<DialogueController>();
            UiElement speaker = Element<UiCanvasGroup>("Speaker Plate", at);
            Text speakerName = Label("Speaker Name", speaker.transform);
            UiElement box = Element<UiCanvasGroup>("Dialogue Box", at);
            UiElement choices = Element<UiCanvasGroup>("Choices Panel", at);
            dialogue.playerName = "Vanguard";
            dialogue.Set("buttonPrefab", Assets.ChoiceButton)
                .Set("speakerElement", speaker).Set("dialogueElement", box)
                .Set("speechSound", Assets.Speech)
                .Set("speakerTextShadow", speakerName.gameObject.AddComponent<Shadow>())
                .Set("speakerText", speakerName)
                .Set("dialogueText", Obj("Dialogue Text", at.position, box.transform).AddComponent<TextMeshProUGUI>())
                .Set("scrollView", Obj("Choices", at.position, choices.transform).transform)
                .Set("scrollViewObject", choices);
            return effects;
        }

        /// <summary>
        /// The progression menu: skill cards with Learn, and the stat rows with Buy.
        /// </summary>
        static UiElement Progression(Transform at) {
            // The progression menu uses a duration of 1 instead of the default 0.3.
            ProgressionMenuUI menu = Element<ProgressionMenuUI>("Progression Menu", at, false, 1f);
            Transform menuAt = menu.transform;
            // Each name is also the field its object goes into; for example, "Progression
            // titlePlane" goes into titlePlane.
            string[] decorations = { "decoration1", "decoration2", "decoration3", "decoration4", "decoration5", "decoration6", "decoration7", "titlePlane", "camelLayer", "blueLayer" };
            foreach (string decoration in decorations) {
                menu.Set(decoration, Obj("Progression " + decoration, menuAt.position, menuAt));
            }
            // The seven transitions go into transition1 through transition7.
            for (int i = 1; i <= 7; i++) {
                menu.Set("transition" + i, Element<UiCanvasGroup>("Progression Transition " + i, menuAt));
            }

            UiSkills skills = Element<UiSkills>("Skills", menuAt, true);
            Image learn = Picture("Learn Mark", skills.transform);
            skills.Set("skillName", Label("Skill Name", skills.transform))
                .Set("description", Label("Skill Description", skills.transform))
                .Set("skillPoints", Label("Skill Points", skills.transform))
                .Set("learn", learn)
                .Set("selectFeedback", Assets.Click).Set("positiveFeedback", Assets.Click).Set("negativeFeedback", Assets.Click);
            Button("Learn", skills.transform, skills.Learn);
            menu.Set("skillsLayer", skills);
            // The five cards are the abilities left out of PlayerAbilities. Each card's button is
            // named "Select" plus the ability; for example, "Select Lock On".
            foreach (string name in new[] { "Third Degree", "Big League", "Aetheric Dash", "Lock On", "Rabid Scurry" }) {
                GameObject card = Obj(name + " Card", menuAt.position, skills.transform);
                UiSkillsElement element = card.AddComponent<UiSkillsElement>();
                element.ability = Assets.Abilities[name];
                element.Set("master", skills)
                    .Set("thumbName", Label(name + " Card Name", card.transform))
                    .Set("background", card.AddComponent<Image>())
                    .Set("skillPoints", Label(name + " Card Cost", card.transform));
                Button("Select " + name, card.transform, element.Select);
            }

            StatPanelUI stats = Obj("Stats", menuAt.position, menuAt).AddComponent<StatPanelUI>();
            stats.Set("skillPointsNumber", Label("Stat Skill Points", stats.transform));
            foreach (string stat in new[] { "Damage", "Speed", "Range" }) {
                StatElementUI row = Obj(stat + " Stat", menuAt.position, stats.transform).AddComponent<StatElementUI>();
                // Each stat row has four capsule images.
                Image[] capsules = new Image[4];
                for (int i = 0; i < 4; i++) {
                    capsules[i] = Picture(stat + " Capsule " + (i + 1), row.transform);
                }
                // The stat's name in lower case is set to true as a field, so the Damage row sets
                // damage.
                row.Set("statPanel", stats).Set(stat.ToLower(), true).Set("capsules", capsules)
                    .Set("grade", Label(stat + " Grade", row.transform))
                    .Set("skillPointRequirement", Label(stat + " Cost", row.transform));
                // The casts give both branches of the conditional one delegate type. Damage maps
                // to BuyDamage, Speed to BuySpeed, and any other name to BuyRange.
                Button("Buy " + stat, row.transform, stat == "Damage" ? (UnityAction)row.BuyDamage : stat == "Speed" ? (UnityAction)row.BuySpeed : row.BuyRange);
            }
            return menu;
        }
    }
}
