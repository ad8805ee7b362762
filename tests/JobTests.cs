/*
 * Drives the game end to end with Program.Run script lines such as "wait", "press", "hold", "aim",
 * "click" and "slide", then reads scene objects by name through the GameTest helpers. Each test
 * starts from the fresh engine and save folder set up by the base constructor. Tests that need
 * owned abilities, skill points or stat purchases write a save with StartWithSave before calling
 * EnterLevel. Several tests move enemies directly, or hold keys with Host.SetKey so that a key
 * stays down across Run calls, which a single "press" does not do. Every test ends by asserting
 * that Host.Errors stayed empty.
 */
using System.IO;
using System.Linq;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests {

    /// <summary>
    /// One test a job of the job list, each driven as a player would: keys, clicks and waits.
    /// </summary>
    public class JobTests : GameTest {

        /// <summary>
        /// Reads an Image's tint, so that card and capsule colours can be compared with exact Color
        /// values.
        /// </summary>
        static Color Colour(string name) {
            return Get<Image>(name).color;
        }

        /// <summary>
        /// Clicks through the gate scenario's story, taking the second choice.
        /// </summary>
        void FinishGateStory() {
            Run("press mouse0", "wait 0.1", "press mouse0", "wait 0.1", "press mouse0", "wait 0.1", "click I am lost.", "wait 0.1");
            // Three more clicks run the reply to its end, so the gate scenario's story finishes
            // and the player is released.
            Run("press mouse0", "wait 0.1", "press mouse0", "wait 0.1", "press mouse0", "wait 0.1");
        }

        [Fact]
        public void MainMenuShowsLogoThenSongAndButtonsAndPlayLoadsTheLevel() {
            // Early on only the logo is awake, and a click on Play at this point is ignored.
            Assert.True(Awake("Main Menu Logo"));
            Assert.False(Awake("Main Menu Buttons"));
            Run("click Play", "wait 1");
            // The game is still in the menu after 1 s, which shows that the early click did
            // nothing.
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // With the earlier 1 s this reaches 3.1 s, the same wait EnterLevel uses before its
            // click.
            Run("wait 2.1");
            Assert.True(Awake("Main Menu Buttons"));
            Assert.Equal("Main Menu Song", Get<AudioSource>("Idle Music").clip.name);
            Assert.True(Get<AudioSource>("Idle Music").isPlaying);
            Run("hover Play");
            // Hovering a button plays its hover sound as a one-shot on the button's own
            // AudioSource.
            Assert.Equal("Hover", Get<AudioSource>("Play").LastOneShot.name);
            // Opening the credits does not block Play, which loads the level 1 s after the click.
            Run("click Credits");
            Assert.True(Awake("Credits Screen"));
            Run("click Play", "wait 1");
            Assert.Equal("Level", SceneManager.GetActiveScene().name);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void KeysMoveThePlayerWithFootstepsAndTheMouseTurnsIt() {
            EnterLevel();
            // Holding w for 1 s moves the player about 2 units up; the range of 1.5 to 2.5 allows
            // for acceleration and frame timing.
            Run("hold w 1");
            Assert.InRange(Player.transform.position.y, 1.5f, 2.5f);
            Assert.Equal("Footstep", Player.Audio.LastOneShot.name);
            Run("aim Grunt", "wait 0.3");
            Vector3 toGrunt = (Find("Grunt").transform.position - Player.transform.position).normalized;
            // A dot product above 0.98 puts the player's up axis within about 11 degrees of the
            // direction to the grunt.
            Assert.True(Vector3.Dot(Player.transform.up, toGrunt) > 0.98f);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ComboSwingsFinishersAndKillsAnEnemy() {
            // Owning both finishers lets the combo reach a third and a fourth swing.
            StartWithSave(Owning("Third Degree", "Big League"));
            EnterLevel();
            Ai grunt = Get<Ai>("Grunt");
            // Places the grunt 1 unit above the player at the origin, inside swing reach.
            grunt.transform.position = new Vector3(0f, 1f, 0f);
            Run("aim Grunt", "wait 0.2", "press left ctrl", "wait 0.05");
            Assert.Equal("Attacking 1(Clone)", Player.Ability.activeAbility.name);
            // One basic swing takes the grunt from 100 to 67 health, stuns it and switches its
            // sprite material to that shader.
            Assert.Equal(67f, grunt.Health);
            Assert.True(grunt.stunned);
            Assert.Equal("GUI/Text Shader", grunt.Sprite.material.shader.name);
            // Each wait (0.35, 0.35, then 0.45 s) lets the previous swing end while keeping the
            // combo going, so the four swings run in order.
            Run("wait 0.35", "press left ctrl");
            Assert.Equal("Attacking 2(Clone)", Player.Ability.activeAbility.name);
            Run("wait 0.35", "press left ctrl");
            Assert.Equal("Third Degree(Clone)", Player.Ability.activeAbility.name);
            Run("wait 0.45", "press left ctrl");
            Assert.Equal("Big League(Clone)", Player.Ability.activeAbility.name);
            // The fourth swing kills the grunt within 0.2 s, leaving a health drop, one counted
            // kill, one skill point, and the grunt removed from ActiveEnemies.
            Assert.True(Until(() => !grunt.alive, 0.2f));
            Assert.NotNull(Host.Find("Health Drop(Clone)"));
            Assert.Equal(1, Player.kills);
            Assert.Equal(1, Player.Ability.skillPoints);
            Assert.DoesNotContain(grunt, Game.ActiveEnemies);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void SpaceDashesForwardOrAlongTheKeysAndAethericDashCostsFocus() {
            EnterLevel();
            // A dash with no movement key travels about 2 units along x.
            Run("press space", "wait 0.4");
            Assert.InRange(Player.transform.position.x, 1.5f, 2.5f);
            // The 0.5 s wait lets the first dash's cooldown pass; holding w with space then dashes
            // along y.
            Run("wait 0.5", "hold w+space 0.1", "wait 0.3");
            Assert.True(Player.transform.position.y > 0.8f);

            // A second StartWithSave restarts the engine mid-test with three skill points, enough
            // to buy Aetheric Dash.
            StartWithSave(new GameState { skillPoints = 3 });
            EnterLevel();
            // The progression menu takes 1.1 s to open and again to close; once Aetheric Dash is
            // learned, space uses it in place of Dash.
            Run("press tab", "wait 1.1", "click Select Aetheric Dash", "click Learn", "press tab", "wait 1.1", "press space");
            Assert.Equal("Aetheric Dash(Clone)", Player.Ability.activeAbility.name);
            // Aetheric Dash leaves Focus between 30 and 33.
            Assert.InRange(Player.Focus, 30f, 33f);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void HoldingXKeepsTheShieldOn() {
            EnterLevel();
            // SetKey keeps X down across frames, and the shield stays active only while the key is
            // held.
            Host.SetKey(KeyCode.X, true);
            Run("wait 0.5");
            Assert.Equal("Shield(Clone)", Player.Ability.activeAbility.name);
            Host.SetKey(KeyCode.X, false);
            Run("wait 0.1");
            Assert.Null(Player.Ability.activeAbility);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ShiftPhaseShiftsWhileHeldAndFocusRegenerates() {
            StartWithSave(Owning("Aetheric Dash"));
            EnterLevel();
            Host.SetKey(KeyCode.LeftShift, true);
            Run("wait 0.2");
            // Holding left shift adds exactly one movement effect, Phase Shift Flow, which is gone
            // 0.1 s after release.
            Assert.Equal("Phase Shift Flow(Clone)", Player.MovementMultEffects.Single().name);
            Host.SetKey(KeyCode.LeftShift, false);
            Run("wait 0.1");
            Assert.Empty(Player.MovementMultEffects);

            Run("press space");
            // Right after the dash the focus bar's fill is 0.3 to 0.33, in line with the 30 to 33
            // Focus that Aetheric Dash leaves.
            Assert.InRange(Get<Image>("Focus Fill").fillAmount, 0.3f, 0.33f);
            Run("wait 0.3");
            // Within 0.3 s Focus climbs back to between 55 and 70.
            Assert.InRange(Player.Focus, 55f, 70f);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void MouseButtonLocksOnTheEnemyNearestTheCursorAndRabidScurryLunges() {
            StartWithSave(Owning("Lock On", "Rabid Scurry"));
            EnterLevel();
            // A single click while aiming at the guard locks on to it at once.
            Run("aim Guard", "press mouse0");
            Assert.Equal(Get<Ai>("Guard"), Player.LockedTarget);
            Run("wait 1");
            Ai grunt = Get<Ai>("Grunt");
            // Moves the grunt 3 units above the player so that it is the enemy nearest the cursor
            // for the second lock.
            grunt.transform.position = new Vector3(0f, 3f, 0f);
            Run("aim Grunt", "wait 0.2");
            Host.SetKey(KeyCode.Mouse0, true);
            Run("wait 0.1");
            Assert.Equal(grunt, Player.LockedTarget);
            // Holding the button marks the grunt with Locked On and gives the player Rabid Scurry
            // Rush, which carries the player upward past y = 0.3, toward the grunt.
            Assert.Contains(grunt.PassiveEffects, effect => effect.name == "Locked On(Clone)");
            Assert.Contains(Player.MovementMultEffects, effect => effect.name == "Rabid Scurry Rush(Clone)");
            Assert.True(Player.transform.position.y > 0.3f);
            // Aiming at another enemy while locked does not turn the player, who still faces the
            // grunt.
            Run("aim Victim", "wait 0.3");
            Vector3 toGrunt = (grunt.transform.position - Player.transform.position).normalized;
            Assert.True(Vector3.Dot(Player.transform.up, toGrunt) > 0.98f);
            Host.SetKey(KeyCode.Mouse0, false);
            Run("wait 0.1");
            // Releasing the button ends the lock and removes Locked On from the grunt.
            Assert.False(Player.IsLockingOn());
            Assert.Empty(grunt.PassiveEffects);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AnEnemyThatSightsThePlayerFightsAndOneWithoutTargetWanders() {
            EnterLevel();
            Ai grunt = Get<Ai>("Grunt");
            // With no target the grunt wanders, so its position changes within 1 s.
            Vector3 start = grunt.transform.position;
            Run("wait 1");
            Assert.NotEqual(start, grunt.transform.position);
            // At 4 units above the player the grunt sights it, which puts the player in combat,
            // adds the player to the grunt's aggressors and starts the combat music.
            grunt.transform.position = new Vector3(0f, 4f, 0f);
            Run("wait 0.1");
            Assert.True(Player.inCombat);
            Assert.Contains(Player, grunt.aggressors);
            Assert.True(Get<AudioSource>("Combat Music").isPlaying);
            // The grunt's telegraph appears as a visual effect within 3 s, and 0.05 s later its
            // colour holds more green than red.
            Assert.True(Until(() => grunt.VisualEffects.Count > 0, 3f));
            SpriteRenderer telegraph = Find("Telegraph(Clone)").GetComponent<SpriteRenderer>();
            Run("wait 0.05");
            Assert.True(telegraph.color.g > telegraph.color.r);
            // By then the grunt has closed to under 1.5 units, and it fires an ability within
            // another second.
            Assert.True(Vector3.Distance(grunt.transform.position, Player.transform.position) < 1.5f);
            Assert.True(Until(() => grunt.Ability.activeAbility != null, 1f));
            // The guard does not take part: its position is unchanged over 0.5 s.
            Vector3 guard = Find("Guard").transform.position;
            Run("wait 0.5");
            Assert.Equal(guard, Find("Guard").transform.position);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void HitsLowerHealthShowTheCriticalScreenAndDeathShowsTheDeathScreen() {
            EnterLevel();
            // A grunt 1.2 units above the player attacks until the player's health drops.
            Find("Grunt").transform.position = new Vector3(0f, 1.2f, 0f);
            Assert.True(Until(() => Player.Health < 100f, 5f));
            // One hit takes 33 of the 100 health, leaving 67, and the health bar fill is 0.67,
            // compared to two decimal places.
            Assert.Equal(67f, Player.Health);
            Assert.Equal(0.67f, Get<Image>("Health Fill").fillAmount, 2);
            // The camera ends up more than 0.05 units from the player after the hit.
            Assert.True(Vector2.Distance(Find("Main Camera").transform.position, Player.transform.position) > 0.05f);
            // The critical screen stays off at 67 and turns on once health is 33 or less.
            Assert.False(Awake("Critical Screen"));
            Assert.True(Until(() => Player.Health <= 33f, 5f));
            Assert.True(Awake("Critical Screen"));
            Assert.True(Until(() => !Player.alive, 5f));
            Run("wait 0.1");
            Assert.True(Awake("Death Screen"));
            // With no kills, the death screen shows the lowest tier's message and a count of "0".
            Assert.Equal("Maybe you should get some sleep.", Text("Death Summary"));
            Assert.Equal("0", Text("Death Kills"));
            // Five seconds after death the combat music has stopped.
            Run("wait 5");
            Assert.False(Get<AudioSource>("Combat Music").isPlaying);
            // Respawn brings the player back alive at the full 100 health.
            Run("click Respawn", "wait 1");
            Assert.True(Player.alive);
            Assert.Equal(100f, Player.Health);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ADropLeftByAKillHealsThePlayerAndEndsTheCriticalScreen() {
            EnterLevel();
            Ai grunt = Get<Ai>("Grunt");
            grunt.transform.position = new Vector3(0f, 1f, 0f);
            // With 1 health the grunt dies to a single swing and leaves a health drop.
            grunt.Health = 1f;
            Run("aim Grunt", "wait 0.2", "press left ctrl", "wait 0.1");
            Assert.False(grunt.alive);
            // A hit of 70 takes the player from 100 to 30, inside the critical range.
            Player.OnHit(Find("Explosion").transform, 70f);
            Assert.True(Awake("Critical Screen"));
            Run("hold w 0.5", "wait 0.1");
            // Walking up for 0.5 s picks up the drop: 30 plus the drop's 25 gives 55, which ends
            // the critical screen and removes the drop.
            Assert.Equal(55f, Player.Health);
            Assert.False(Awake("Critical Screen"));
            Assert.Null(Host.Find("Health Drop(Clone)"));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void EffectsRunTheirDurationThenUndoAndAParriedEnemyIsStunnedLonger() {
            StartWithSave(Owning("Aetheric Dash"));
            EnterLevel();
            // Inflicting Rabid Scurry twice keeps a single copy in MovementMultEffects.
            Player.Inflict(Assets.RabidScurry);
            Player.Inflict(Assets.RabidScurry);
            Assert.Single(Player.MovementMultEffects);
            Run("hold w 0.8");
            // Walking under the rush gives an upward velocity near 3, while a status circle and
            // the Active Effects text show the effect.
            Assert.InRange(Player.Body.velocity.y, 2.8f, 3.2f);
            Assert.NotNull(Host.Find("Status Circle(Clone)"));
            Assert.Contains("Rabid Scurry Rush(Clone) with", Text("Active Effects"));
            // By 1.1 s the effect, whose asset lasts 1 s, has ended and its status circle is gone.
            Run("wait 0.3");
            Assert.Empty(Player.MovementMultEffects);
            Assert.Null(Host.Find("Status Circle(Clone)"));

            // Aetheric Dash raises attack speed to 1.5 for less than 0.5 s, after which it returns
            // to 1.
            Run("press space");
            Assert.Equal(1.5f, Player.Ability.attackSpeed);
            Run("wait 0.5");
            Assert.Equal(1f, Player.Ability.attackSpeed);

            Ai grunt = Get<Ai>("Grunt");
            // The grunt, placed 1 unit above the player, attacks; pressing ctrl during its ability
            // parries it, stunning it and applying Parry Swaft.
            grunt.transform.position = Player.transform.position + new Vector3(0f, 1f, 0f);
            Run("aim Grunt");
            Assert.True(Until(() => grunt.Ability.activeAbility != null, 3f));
            Run("press left ctrl", "wait 0.05");
            Assert.True(grunt.stunned);
            Assert.Contains(grunt.PassiveEffects, effect => effect.name == "Parry Swaft(Clone)");
            Run("wait 2");
            // The parry stun still holds 2 s later.
            Assert.True(grunt.stunned);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void SkillsMenuShowsCardsAndLearnsWhenTheChecksPass() {
            StartWithSave(new GameState { skillPoints = 3 });
            EnterLevel();
            Run("press tab", "wait 1.1");
            // The open progression menu stops movement, so the player stays at the origin.
            Assert.True(Awake("Progression Menu"));
            Run("hold w 0.3");
            Assert.Equal(Vector3.zero, Player.transform.position);
            Run("click Select Rabid Scurry");
            Assert.Equal("Rabid Scurry", Text("Skill Name"));
            // Rabid Scurry's description begins with its Lock On requirement, and without Lock On
            // a click on Learn leaves it unlearned.
            Assert.StartsWith("Lock On must be known.", Text("Skill Description"));
            Run("click Learn");
            Assert.False(Player.Ability.HasAbility("Rabid Scurry"));
            Run("click Select Lock On");
            // With Lock On selected the three cards show these three colours; learning Lock On
            // turns its card green and takes one point, from 3 to 2.
            Assert.Equal(new Color(135 / 255f, 0, 135 / 255f, 1), Colour("Lock On Card"));
            Assert.Equal(new Color(1, 0, 0, 1), Colour("Rabid Scurry Card"));
            Assert.Equal(new Color(0, 0, 1, 1), Colour("Third Degree Card"));
            Run("click Learn");
            Assert.True(Player.Ability.HasAbility("Lock On"));
            Assert.Equal(2, Player.Ability.skillPoints);
            Assert.Equal(new Color(0, 1, 0, 1), Colour("Lock On Card"));
            // After the menu closes, holding the mouse button at the grunt locks on with the
            // ability just learned.
            Run("press tab", "wait 1.1", "aim Grunt");
            Host.SetKey(KeyCode.Mouse0, true);
            Run("wait 0.1");
            Assert.True(Player.IsLockingOn());
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void StatPurchasesCostDoublingPointsMoveTheGradeAndAreReplayed() {
            StartWithSave(new GameState { skillPoints = 30 });
            EnterLevel();
            // The first purchase, at 8 points, raises Damage from 1 to 1.1, moves the grade to C
            // and shows the next cost, 16.
            Run("press tab", "wait 1.1", "click Buy Damage");
            Assert.Equal(1.1f, Player.Damage);
            Assert.Equal("C", Text("Damage Grade"));
            Assert.Equal("+16", Text("Damage Cost"));
            Assert.Equal(new Color(209f / 255f, 138f / 255f, 83f / 255f), Colour("Damage Capsule 1"));
            // Of the 22 points left, the second purchase takes 16, leaving 6; the third costs 32
            // and is refused, so the grade stops at B.
            Run("click Buy Damage", "click Buy Damage");
            Assert.Equal(6, Player.Ability.skillPoints);
            Assert.Equal("B", Text("Damage Grade"));
            // With 6 points the speed purchase, costing 8, is refused and AttackSpeed stays 1.
            Run("click Buy Speed");
            Assert.Equal(1f, Player.AttackSpeed);
            // Save and Exit writes both purchases; entering again replays them for 1.1 × 1.1 =
            // 1.21 Damage and grade B.
            Run("press tab", "wait 1.1", "press escape", "click Save and Exit", "wait 1");
            EnterLevel();
            Assert.Equal(1.21f, Player.Damage, 3);
            Assert.Equal("B", Text("Damage Grade"));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AScenarioTriggerPlaysItsStoryLineByLineWithChoices() {
            EnterLevel();
            // Walking left for 2.2 s reaches the gate scenario's trigger and opens the dialogue.
            Run("hold a 2.2", "wait 0.2");
            Assert.Equal("Guard", Text("Speaker Name"));
            Assert.Contains("Halt", Get<TextMeshProUGUI>("Dialogue Text").text);
            // While interacting the player takes no damage, so a hit of 50 leaves health at 100.
            Assert.True(Player.interacting);
            Player.OnHit(Find("Explosion").transform, 50f);
            Assert.Equal(100f, Player.Health);
            Run("press mouse0", "wait 0.1");
            Assert.Equal("Vanguard", Text("Speaker Name"));
            // After the third line two choice buttons appear, and 0.6 s later each choice's text
            // is fully revealed.
            Run("press mouse0", "wait 0.1", "press mouse0", "wait 0.6");
            Assert.Equal(2, Host.SceneObjects.Count(each => each.name == "Choice(Clone)"));
            Assert.All(Host.SceneObjects.Where(each => each.name == "Choice Text").Select(each => each.GetComponent<TextMeshProUGUI>()),
                choice => Assert.Equal(choice.text.Length, choice.maxVisibleCharacters));
            Run("click I am lost.", "wait 0.1");
            Assert.Contains("I am lost, to be honest.", Get<TextMeshProUGUI>("Dialogue Text").text);
            Run("press mouse0", "wait 0.1", "press mouse0", "wait 0.1");
            Assert.Contains("The gate to the south is open now.", Get<TextMeshProUGUI>("Dialogue Text").text);
            Run("press mouse0", "wait 0.1");
            // Ending the story releases the player, lifts the protection, closes the dialogue and
            // leaves the scenario marked so it won't act again.
            Assert.False(Player.interacting);
            Assert.False(Player.godded);
            Assert.False(Awake("Dialogue Box"));
            Assert.False(Game.ShouldActScenario("Gate Scenario"));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ScenarioEventsRunInOrderAndACompletedScenarioIsNotPlayedAgain() {
            EnterLevel();
            Ai guard = Get<Ai>("Guard");
            // Before the gate scenario the guard is passive, the arena gate is not forced, and the
            // Juggernaught prefab is blacklisted.
            Assert.True(guard.passive);
            Assert.False(Get<LevelTrigger>("Arena Gate").forceFirstArena);
            Assert.False(Game.ShouldSpawnPrefab(Assets.Enemies["Juggernaught"]));
            // Triggering the exit scenario by hand leaves its announcement event incomplete.
            Get<Scenario>("Arena Exit Scenario").Trigger();
            Assert.False(Get<ScenarioEvent>("Exit Announcement").complete);
            // Distance from the guard to (-7, 3) before the walk, compared later to show that the
            // guard moved toward that point.
            float before = Vector3.Distance(guard.transform.position, new Vector3(-7f, 3f, 0f));

            Run("hold a 2.2");
            // Entering the gate trigger hides the health bar, forces the first arena and unblocks
            // the Juggernaught.
            Assert.False(Awake("Health Bar"));
            Assert.True(Get<LevelTrigger>("Arena Gate").forceFirstArena);
            Assert.True(Game.ShouldSpawnPrefab(Assets.Enemies["Juggernaught"]));
            Run("wait 1.5");
            Assert.True(Vector3.Distance(guard.transform.position, new Vector3(-7f, 3f, 0f)) < before);
            Assert.True(Awake("Health Bar"));
            // After 1.5 s the scenario's events have run: the health bar is back and the guard is
            // freed, no longer passive or interacting.
            Assert.True(Get<ScenarioEvent>("Gate Free Guard").complete);
            Assert.False(guard.interacting);
            Assert.False(guard.passive);
            // The gate scenario already counts as complete, before its story has been clicked
            // through.
            Assert.False(Game.ShouldActScenario("Gate Scenario"));

            FinishGateStory();
            // Killing the guard after the story starts a further dialogue within 10 s.
            guard.Kill(Player);
            Assert.True(Until(() => Text("Speaker Name") == "Me...", 10f));
            Assert.Contains("The guard lies still.", Get<TextMeshProUGUI>("Dialogue Text").text);

            // After a reload, both the completed gate scenario and the dead guard are absent.
            Game.LoadScene("Level");
            Run("wait 1");
            Assert.Null(Host.Find("Gate Scenario"));
            Assert.Null(Host.Find("Guard"));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheArmedGateSendsThePlayerIntoTenGrowingWavesThenLiftsTheLockdown() {
            EnterLevel();
            // Acting the arm event directly, then walking down into the gate, sends the player to
            // x = 40, checked to one decimal place.
            Get<ScenarioEvent>("Gate Arm Arena").Act();
            Run("hold s 2.4");
            Assert.Equal(40f, Player.transform.position.x, 1);
            // The arena is locked: the barrier is solid, the arrow hidden and the wave overview
            // shown, and the first wave has two enemies with no Juggernaut.
            Assert.False(Get<BoxCollider2D>("Arena Barrier").isTrigger);
            Assert.False(Awake("Arena Arrow"));
            Assert.True(Awake("Wave Overview"));
            int[] counts = new[] { "Wave Solids", "Wave Comboists", "Wave Professionals", "Wave Juggernaughts" }.Select(name => int.Parse(Text(name))).ToArray();
            Assert.Equal(2, counts.Sum());
            Assert.Equal(0, counts[3]);
            Run("wait 0.6");
            Assert.True(Player.inCombat);
            // The west wall is disabled here so that the end of the test can show that lifting the
            // lockdown enables it again.
            Get<BoxCollider2D>("Arena Wall West").enabled = false;
            // Each round kills every active enemy; 0.1 s later the round count has risen and the
            // next wave holds 2 × (round + 1) enemies, some of them west of x = 40.
            for (int round = 1; round <= 10; round++) {
                foreach (Character enemy in Game.ActiveEnemies.ToArray()) {
                    enemy.Kill(Player);
                }
                Run("wait 0.1");
                Assert.Equal(round, Game.roundCount);
                if (round < 10) {
                    Assert.Equal(2 * (round + 1), Game.ActiveEnemies.Count);
                    Assert.Contains(Game.ActiveEnemies, enemy => enemy.transform.position.x < 40f);
                }
            }
            Assert.True(Get<BoxCollider2D>("Arena Wall West").enabled);
            Assert.False(Game.IsArena());
            Assert.True(Get<BoxCollider2D>("Arena Barrier").isTrigger);
            Assert.True(Awake("Arena Arrow"));
            // The arrow is still fading in, with alpha strictly between 0 and 1, and it reaches 1
            // after the player walks right for 1.6 s.
            Assert.InRange(Get<SpriteRenderer>("Arena Arrow").color.a, 0.01f, 0.99f);
            Assert.False(Awake("Wave Overview"));
            Run("hold d 1.6");
            Assert.Equal(1f, Get<SpriteRenderer>("Arena Arrow").color.a);
            Assert.True(Awake("Kills Counter"));
            // The ten waves total 2 + 4 + ... + 20 = 110 enemies, which matches the kill count
            // shown.
            Assert.Equal("110", Text("Kills"));
            // Moving the grunt into the arena and back out leaves the kills counter shown.
            Transform grunt = Find("Grunt").transform;
            grunt.position = new Vector3(44f, -3.5f, 0f);
            Run("wait 0.1");
            grunt.position = new Vector3(8f, 4f, 0f);
            Run("wait 0.1");
            Assert.True(Awake("Kills Counter"));
            Run("hold a 1.6", "hold s 1.5", "wait 0.1");
            // Walking to the exit shows the crowd's line; after it the exit leads out of the arena
            // and back to the main menu.
            Assert.Contains("The crowd roars", Get<TextMeshProUGUI>("Dialogue Text").text);
            Run("press mouse0", "wait 0.5");
            Assert.True(Get<LevelTrigger>("Arena Exit").leaveArena);
            Run("hold s 2.5", "wait 1");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ADynamicSpawnPointSpawnsWhenNearAndAgainOnlyAfterTheGroupDiedAndThePlayerLeft() {
            EnterLevel();
            // The ambush point parents whatever it spawns, so its child Ai components are the
            // spawned group.
            Transform point = Find("Ambush Point").transform;
            Run("hold w 2.6");
            Ai[] group = point.GetComponentsInChildren<Ai>();
            // Walking up close spawns one or two Solids.
            Assert.InRange(group.Length, 1, 2);
            Assert.All(group, enemy => Assert.StartsWith("Solid(Clone)", enemy.name));
            foreach (Ai enemy in group) {
                enemy.Kill(Player);
            }
            Run("wait 0.5");
            // After the group dies nothing new spawns while the player stays near, so the child
            // count is unchanged.
            Assert.Equal(group.Length, point.GetComponentsInChildren<Ai>().Length);
            // Leaving, waiting 3 s and returning spawns a live enemy again.
            Run("hold s 2.7", "wait 3", "hold w 2.7");
            Assert.Contains(point.GetComponentsInChildren<Ai>(), enemy => enemy.alive);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ADashBreaksTheWallAndWalkingDoesNot() {
            EnterLevel();
            // Walking right into the wall for 0.8 s leaves its collider enabled.
            Run("hold d 0.8");
            Assert.True(Get<BoxCollider2D>("Old Wall").enabled);
            // Backing off for 0.6 s leaves room for a dash, which breaks the wall: the sprite is
            // cleared, the collider disabled and the break sound played.
            Run("hold a 0.6", "press space", "wait 0.3");
            Assert.Null(Get<SpriteRenderer>("Old Wall").sprite);
            Assert.False(Get<BoxCollider2D>("Old Wall").enabled);
            Assert.Equal("Wall Break", Get<AudioSource>("Old Wall").LastOneShot.name);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheExplosionSoundsThenLeavesCharactersAtOneHealthAndTriggersItsScenario() {
            EnterLevel();
            Ai victim = Get<Ai>("Victim");
            // The explosion sounds 2.75 s into the level but does no harm yet.
            Run("wait 2.75");
            Assert.Equal("Explosion", Get<AudioSource>("Explosion").LastOneShot.name);
            Assert.Equal(100f, victim.Health);
            // By 4.5 s the victim is down to 1 health, thrown past x = 13 and playing the ear
            // ring.
            Run("wait 1.75");
            Assert.Equal(1f, victim.Health);
            Assert.True(victim.transform.position.x > 13f);
            Assert.Equal("Ear Ring", victim.Audio.LastOneShot.name);
            Assert.Null(Host.Find("Nihil Banner"));
            // 0.6 s later the survivor is active; after a reload and 6 s it stays inactive.
            Run("wait 0.6");
            Assert.True(Find("Survivor").activeSelf);
            Game.LoadScene("Level");
            Run("wait 6");
            Assert.False(Find("Survivor").activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void MusicPlaysTheIdleThemeCrossFadesIntoCombatAndBackAndRotatesGroups() {
            EnterLevel();
            // Idle and combat music play on separate AudioSources.
            AudioSource idle = Get<AudioSource>("Idle Music"), combat = Get<AudioSource>("Combat Music");
            Assert.Equal("Outskirts Theme", idle.clip.name);
            Assert.True(idle.isPlaying);
            Ai grunt = Get<Ai>("Grunt");
            grunt.transform.position = new Vector3(0f, 4f, 0f);
            // An enemy sighting the player replaces the idle theme with a combat song whose name
            // starts with "Fight".
            Run("wait 1");
            string firstSong = combat.clip.name;
            Assert.StartsWith("Fight", firstSong);
            Assert.True(combat.isPlaying);
            Assert.False(idle.isPlaying);
            grunt.Kill(Player);
            // Five seconds after the last kill the idle theme is back and the combat source has
            // stopped.
            Run("wait 5");
            Assert.True(idle.isPlaying);
            Assert.False(combat.isPlaying);
            // After 80 s the next fight plays a different song, and after a further 85 s another
            // one again.
            Run("wait 80");
            Ai professional = Object.Instantiate(Assets.Enemies["Professional"], new Vector3(0f, 4f, 0f), Quaternion.identity).GetComponent<Ai>();
            Run("wait 1");
            string secondSong = combat.clip.name;
            Assert.NotEqual(firstSong, secondSong);
            professional.Kill(Player);
            Run("wait 85");
            Object.Instantiate(Assets.Enemies["Solid"], new Vector3(0f, 4f, 0f), Quaternion.identity);
            Run("wait 1");
            Assert.NotEqual(secondSong, combat.clip.name);
            // The music slider sets the combat source's volume to 0.5.
            Run("press escape", "click Options", "slide Music Volume 0.5");
            Assert.Equal(0.5f, combat.volume);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AmbientSourcesPlayTheLocationNoiseAtTheSfxVolume() {
            EnterLevel();
            AudioSource source = Get<AudioSource>("Ambient Source North");
            // The base constructor sets master 1 and SFX 0.6; the north source plays Wind at
            // 0.198, and halving master volume halves it to 0.099, compared to three decimals.
            Assert.True(Until(() => source.isPlaying, 1.5f));
            Assert.Equal("Wind", source.clip.name);
            Assert.Equal(0.198f, source.volume, 3);
            Run("press escape", "click Options", "slide Master Volume 0.5");
            Assert.Equal(0.099f, source.volume, 3);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void EscapePausesOptionsSetVolumesAndSaveAndExitReturnsToTheMenu() {
            EnterLevel();
            Run("press escape");
            // Escape pauses by setting timeScale to 0, which also keeps the player from moving.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Awake("Pause Screen"));
            Run("hold w 0.5");
            Assert.Equal(Vector3.zero, Player.transform.position);
            Run("click Options");
            Assert.True(Awake("Options Menu"));
            // The sliders set the static master and SFX volumes and the music controller's volume.
            Run("slide Master Volume 0.4", "slide SFX Volume 0.3", "slide Music Volume 0.2");
            Assert.Equal(0.4f, GameController.MasterVolume);
            Assert.Equal(0.3f, GameController.SFXVolume);
            Assert.Equal(0.2f, Game.Music.Volume);
            Run("click Back");
            Assert.True(Awake("Pause Screen"));
            Assert.False(Awake("Options Menu"));
            // Escape on the pause screen resumes; pausing again and choosing Save and Exit returns
            // to the menu with time running and the save file written.
            Run("press escape");
            Assert.Equal(1f, Time.timeScale);
            Run("wait 0.1", "press escape", "click Save and Exit", "wait 1");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save.json")));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ProgressSurvivesASceneLoadAndARestart() {
            // Of 10 points, Lock On takes 1 and the first range purchase 8, leaving 1.
            StartWithSave(new GameState { skillPoints = 10 });
            EnterLevel();
            Run("press tab", "wait 1.1", "click Select Lock On", "click Learn", "click Buy Range", "press tab", "wait 1.1");
            Run("hold a 2.2", "wait 1.5");
            FinishGateStory();
            // Round 0 checks progress after a scene load alone; round 1 checks it after a full
            // Program.Start restart.
            for (int round = 0; round < 2; round++) {
                Run("press escape", "click Save and Exit", "wait 1");
                if (round == 1) {
                    Program.Start();
                }
                EnterLevel();
                Assert.True(Player.Ability.HasAbility("Lock On"));
                Assert.Equal(1, Player.Ability.skillPoints);
                Assert.Equal(1.1f, Player.Range);
                Assert.Equal("C", Text("Range Grade"));
                // The unblocked Juggernaut and the missing gate scenario show that the finished
                // story's results were kept as well.
                Assert.True(Game.ShouldSpawnPrefab(Assets.Enemies["Juggernaught"]));
                Run("wait 0.2");
                Assert.Null(Host.Find("Gate Scenario"));
            }
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TheWheelSpinsWithTheArrowsAndWritesItsClampedMotionToItsMaterial() {
            EnterLevel();
            // The wheel's sprite uses the shared material that Scenes.Materials holds for its
            // shader.
            Material material = Get<SpriteRenderer>("Motion Vectors").material;
            Assert.Same(Scenes.Materials.Get("Hidden/Post FX/Motion Vectors"), material);
            // Holding up spins the wheel and raises _MotionAmount, which stops at 0.25 however
            // long the key is held; holding down drives it to -0.25.
            Run("hold up 0.5");
            Assert.InRange(material.Floats["_MotionAmount"], 0.05f, 0.2f);
            Run("hold up 2");
            Assert.Equal(0.25f, material.Floats["_MotionAmount"]);
            Run("hold down 5");
            Assert.Equal(-0.25f, material.Floats["_MotionAmount"]);
            Assert.Empty(Host.Errors);
        }
    }
}
