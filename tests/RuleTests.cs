/*
 * Checks single rules of the game's parts in one class each, mostly by calling their methods
 * directly: timers, ability use, combat, ability lists, effects, the controller's arena, blacklist
 * and save, music rotation, the stat and death screens, and the material factory. Host.Wait and
 * Host.Step advance time without input scripts, and most tests enter the level first so that the
 * player, the enemies and the controller exist. A few read private fields through reflection to
 * reach values that no public member shows. Every test closes by asserting that Host.Errors is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

namespace Tests {

    public class RuleTimerTests : GameTest {

        [Fact] // timers count unscaled time; a zero duration ends at once; a taken id is ignored
        public void UnscaledTimeZeroDurationAndDuplicateIds() {
            // The controller's TimerFactory, the same one the game itself uses.
            TimerFactory timers = Game.TimerFactory;
            int ends = 0, duplicateEnds = 0, zeroEnds = 0;
            // With timeScale at 0, game time stands still, so the timer ending on schedule shows
            // that it counts unscaled time.
            Time.timeScale = 0f;
            TimerFactory.Timer timer = timers.Create("a", 0.5f, () => ends++);
            // A second "a" while the first runs returns null, and its callback never runs.
            Assert.Null(timers.Create("a", 0.1f, () => duplicateEnds++));
            // A zero-duration timer runs its end at once and returns null, registering neither
            // itself nor a delay timer, even though a delay of 1 is given.
            Assert.Null(timers.Create("zero", 0f, () => zeroEnds++, null, 1f));
            Assert.Equal(1, zeroEnds);
            Assert.False(timers.CheckExists("zero"));
            Assert.False(timers.CheckExists("zero DelayTimer"));
            // 0.45 s falls short of the 0.5 s duration; another 0.1 s passes it, ending the timer
            // once and freeing its id.
            Host.Wait(0.45f);
            Assert.False(timer.IsFinished());
            Assert.Equal(0, ends);
            Host.Wait(0.1f);
            Assert.True(timer.IsFinished());
            Assert.False(timers.CheckExists("a"));
            Assert.Equal(1, ends);
            Assert.Equal(0, duplicateEnds);
            Assert.Empty(Host.Errors);
        }

        [Fact] // only an ended timer revives, newDuration replaces the original, Loop revives after onEnd
        public void ReviveAndLoop() {
            TimerFactory timers = Game.TimerFactory;
            int ends = 0, revivals = 0, newEnds = 0;
            TimerFactory.Timer timer = timers.Create("r", 0.5f, () => ends++);
            // Counts revivals: three by the end, one for each Revive that follows a Destroy.
            timer.onRevival = () => revivals++;
            // Revive on a running timer does nothing: the duration stays 0.5 and no revival is
            // counted.
            timer.Revive(5f);
            Assert.Equal(0.5f, timer.Duration);
            Assert.Equal(0, revivals);
            // Destroy(false) removes the timer without running its end; Revive then registers it
            // again with the same 0.5 duration.
            timer.Destroy(false);
            Assert.Equal(0, ends);
            Assert.False(timers.CheckExists("r"));
            timer.Revive();
            Assert.Equal(0.5f, timer.Duration);
            Assert.True(timers.CheckExists("r"));
            timer.Destroy(false);
            // Revive(2f, ...) replaces both the duration and the end callback, and Extend adds 1
            // to give 3.
            timer.Revive(2f, () => newEnds++);
            timer.Extend(1f);
            Assert.Equal(3f, timer.Duration);
            // Destroy(true) runs the replacing callback, not the first one, and the next Revive
            // restores 2, not the extended 3.
            timer.Destroy(true);
            timer.Revive();
            Assert.Equal(2f, timer.Duration);
            Assert.Equal(3, revivals);
            Assert.Equal(0, ends);
            Assert.Equal(1, newEnds);

            int loops = 0;
            // With Loop set, a 0.25 s timer ends twice within 0.6 s, at 0.25 and 0.5, and stays
            // registered and unfinished.
            TimerFactory.Timer loop = timers.Create("loop", 0.25f, () => loops++);
            loop.Loop = true;
            Host.Wait(0.6f);
            Assert.Equal(2, loops);
            Assert.True(timers.CheckExists("loop"));
            Assert.False(loop.IsFinished());
            Assert.Empty(Host.Errors);
        }

        [Fact] // queueable ids run id, id2 .. id27 then null; a delay is its own "id DelayTimer", which keeps a queued id taken
        public void QueueableNamesAndDelayTimers() {
            TimerFactory timers = Game.TimerFactory;
            List<string> ids = new List<string>();
            // All 27 calls succeed, named q, q2 and on up to q27; a 28th returns null.
            for (int i = 0; i < 27; i++) {
                ids.Add(timers.CreateQueueable("q", 1f, () => { }).id);
            }
            Assert.Equal(new[] { "q", "q2", "q3" }, ids.GetRange(0, 3));
            Assert.Equal("q27", ids[26]);
            Assert.Null(timers.CreateQueueable("q", 1f, () => { }));

            bool delayEnded = false, ended = false, droppedEnded = false;
            // With a delay of 0.2 the returned timer is the delay timer "d DelayTimer", and "d"
            // itself does not exist until the delay ends.
            TimerFactory.Timer delay = timers.Create("d", 0.3f, () => ended = true, null, 0.2f, () => delayEnded = true);
            Assert.Equal("d DelayTimer", delay.id);
            Assert.False(timers.CheckExists("d"));
            // "e" waits on its delay while a plain "e" is created at once; by the time the delay
            // ends the id is taken, so the delayed callback never runs, even 1.1 s in.
            timers.Create("e", 0.3f, () => droppedEnded = true, null, 0.2f);
            timers.Create("e", 1f, () => { });
            // At 0.25 s the delay is over and "d" runs; by 0.6 s it has ended too, 0.2 + 0.3 = 0.5
            // s after creation.
            Host.Wait(0.25f);
            Assert.True(delayEnded);
            Assert.False(ended);
            Assert.True(timers.CheckExists("d"));
            Assert.False(timers.CheckExists("d DelayTimer"));
            Host.Wait(0.35f);
            Assert.True(ended);
            Assert.False(droppedEnded);
            Host.Wait(0.5f);
            Assert.False(droppedEnded);

            int queuedEnds = 0;
            // The first queued "w" waits on its delay yet keeps "w" taken, so the second becomes
            // "w2" with delay "w2 DelayTimer"; both end by 0.6 s.
            timers.CreateQueueable("w", 0.3f, () => queuedEnds++, null, 0.2f);
            Assert.Equal("w2 DelayTimer", timers.CreateQueueable("w", 0.3f, () => queuedEnds++, null, 0.2f).id);
            Host.Wait(0.6f);
            Assert.Equal(2, queuedEnds);
            Assert.Empty(Host.Errors);
        }
    }

    public class RuleAbilityTests : GameTest {

        [Fact] // each refusal of UseAbility, then the cooldown timer holding a used ability back
        public void UseAbilityRefusals() {
            EnterLevel();
            CharacterAbility abilities = Player.Ability;
            // The refusals come in order: an unknown name, then dead, stunned, interacting and
            // busy each make UseAbility return false, and each flag is restored before the next.
            Assert.False(abilities.UseAbility("Nothing"));
            Player.alive = false;
            Assert.False(abilities.UseAbility("Attacking 1"));
            Player.alive = true;
            Player.stunned = true;
            Assert.False(abilities.UseAbility("Attacking 1"));
            Player.stunned = false;
            Player.interacting = true;
            Assert.False(abilities.UseAbility("Attacking 1"));
            Player.interacting = false;
            abilities.busy = true;
            Assert.False(abilities.UseAbility("Attacking 1"));
            abilities.busy = false;
            Assert.True(abilities.UseAbility("Attacking 1"));
            Assert.Same(abilities.abilityList["Attacking 1"], abilities.activeAbility);
            // While an ability is active, neither it nor another ability can start.
            Assert.False(abilities.UseAbility("Attacking 1"));
            Assert.False(abilities.UseAbility("Dash"));
            // After 0.35 s Attacking 1 has ended, so Dash can start.
            Host.Wait(0.35f);
            Assert.Null(abilities.activeAbility);
            Assert.True(abilities.UseAbility("Dash"));
            Host.Wait(0.25f);
            Assert.Null(abilities.activeAbility);
            // A used Dash leaves a cooldown timer named after the character and the ability copy,
            // and Dash is refused until that timer ends, 0.5 s later here.
            Assert.True(Game.TimerFactory.CheckExists("Player Dash(Clone) Cooldown"));
            Assert.False(abilities.UseAbility("Dash"));
            Host.Wait(0.5f);
            Assert.True(abilities.UseAbility("Dash"));
            Assert.Empty(Host.Errors);
        }

        [Fact] // toggleables start only with toggleTo, a repeat turns them off, zero-duration ones end their effect
        public void ToggleableAbilities() {
            EnterLevel();
            CharacterAbility abilities = Player.Ability;
            // A plain call on a toggleable that is off is refused; the third argument, toggleTo,
            // switches it on.
            Assert.False(abilities.UseAbility("Shield"));
            Assert.True(abilities.UseAbility("Shield", false, true));
            Assert.Same(abilities.abilityList["Shield"], abilities.activeAbility);
            Assert.False(abilities.UseAbility("Shield", false, true));
            // An active shield blocks other abilities; a plain call on it switches it off and
            // returns true.
            Assert.False(abilities.UseAbility("Attacking 1"));
            Assert.True(abilities.UseAbility("Shield"));
            Assert.Null(abilities.activeAbility);

            // The player is stunned, yet Phase Shift still switches on and adds one movement
            // effect.
            Player.stunned = true;
            Assert.True(abilities.UseAbility("Phase Shift", false, true));
            Assert.Single(Player.MovementMultEffects);
            Assert.False(abilities.UseAbility("Phase Shift", false, true));
            // This plain call returns false, yet the movement effect is gone afterwards.
            Assert.False(abilities.UseAbility("Phase Shift"));
            Assert.Empty(Player.MovementMultEffects);
            Player.stunned = false;
            // One step checks that the next frame logs no error after the changes.
            Host.Step();
            Assert.Empty(Host.Errors);
        }

        [Fact] // an AI's first call only telegraphs; the ability, a toggle too, fires after attackDelay
        public void AiWindsUpBeforeTheAbility() {
            EnterLevel();
            Ai grunt = Get<Ai>("Grunt");
            CharacterAbility abilities = grunt.Ability;
            // The grunt's attackDelay lies between 0.35 and 0.55 s.
            Assert.InRange(abilities.attackDelay, 0.35f, 0.55f);
            // The first call returns true but only starts a wind-up: no active ability, readying,
            // one telegraph effect, and any other ability refused in the meantime.
            Assert.True(abilities.UseAbility("Attacking 1"));
            Assert.Null(abilities.activeAbility);
            Assert.True(abilities.IsReadyingAttack());
            Assert.Single(grunt.VisualEffects);
            Assert.False(abilities.UseAbility("Attacking 2"));
            // 0.1 s before the delay the ability has not fired; 0.05 s after it, the ability is
            // active, the wind-up over and the telegraph gone.
            Host.Wait(abilities.attackDelay - 0.1f);
            Assert.Null(abilities.activeAbility);
            Host.Wait(0.15f);
            Assert.Same(abilities.abilityList["Attacking 1"], abilities.activeAbility);
            Assert.False(abilities.IsReadyingAttack());
            Assert.Empty(grunt.VisualEffects);

            Assert.True(Until(() => abilities.activeAbility == null, 1f));
            // Gives the grunt its own copy of Shield; grunt.Shield() winds up like an attack, and
            // the shield is active once the delay has passed.
            abilities.abilityList["Shield"] = UnityEngine.Object.Instantiate(Assets.Abilities["Shield"]);
            Assert.True(grunt.Shield());
            Host.Wait(abilities.attackDelay + 0.05f);
            Assert.Same(abilities.abilityList["Shield"], abilities.activeAbility);
            Assert.Empty(Host.Errors);
        }
    }

    public class RuleCombatTests : GameTest {

        /// <summary>
        /// Each Attack must succeed and make the named ability copy the active one.
        /// </summary>
        void Swing(string expected) {
            Assert.True(Player.Attack());
            Assert.Same(Player.Ability.abilityList[expected], Player.Ability.activeAbility);
        }

        [Fact] // basic swings alternate, a swing during one is refused, 0.5 s idle resets to Attacking 1
        public void BasicSwingsAlternateAndReset() {
            EnterLevel();
            // A gap of 0.35 s keeps the swings alternating; 0.6 s idle resets to Attacking 1, so
            // the last two swings both open the combo.
            Swing("Attacking 1");
            Assert.False(Player.Attack());
            Host.Wait(0.35f);
            Swing("Attacking 2");
            Host.Wait(0.35f);
            Swing("Attacking 1");
            Host.Wait(0.35f);
            Swing("Attacking 2");
            Host.Wait(0.6f);
            Swing("Attacking 1");
            Host.Wait(0.6f);
            Swing("Attacking 1");
            Assert.Empty(Host.Errors);
        }

        [Fact] // owned finishers take the third and fourth swing; the combo then starts over
        public void FinishersTakeTheThirdAndFourthSwing() {
            StartWithSave(Owning("Third Degree", "Big League"));
            EnterLevel();
            Swing("Attacking 1");
            Host.Wait(0.35f);
            Swing("Attacking 2");
            Host.Wait(0.35f);
            // After Third Degree, the next swing is still refused at 0.3 s but allowed at 0.55 s.
            Swing("Third Degree");
            Host.Wait(0.3f);
            Assert.False(Player.Attack());
            Host.Wait(0.25f);
            Swing("Big League");
            // After Big League a swing is refused at 0.3 s, and by 0.65 s the combo starts over
            // with Attacking 1.
            Host.Wait(0.3f);
            Assert.False(Player.Attack());
            Host.Wait(0.35f);
            Swing("Attacking 1");
            Assert.Empty(Host.Errors);
        }

        [Fact] // the player is never stunned; no stun at 0 or when dead; a second stun adds a third; a stun cancels a windup
        public void StunRules() {
            EnterLevel();
            // Stun on the player does nothing.
            Player.Stun(1f);
            Assert.False(Player.stunned);
            Ai grunt = Get<Ai>("Grunt");
            // A stun of zero does nothing.
            grunt.Stun(0f);
            Assert.False(grunt.stunned);
            // A second 0.6 s stun adds a third of itself, 0.2, for 0.8 s in total: stunned at 0.7
            // s, free at 0.85 s.
            grunt.Stun(0.6f);
            grunt.Stun(0.6f);
            Host.Wait(0.7f);
            Assert.True(grunt.stunned);
            Host.Wait(0.15f);
            Assert.False(grunt.stunned);

            // A stun during the wind-up cancels it: the telegraph is gone, no ability fires later,
            // and no parry effect appears, since nothing was active.
            Assert.True(grunt.Ability.UseAbility("Attacking 1"));
            grunt.Stun(0.1f);
            Assert.False(grunt.Ability.IsReadyingAttack());
            Assert.Empty(grunt.VisualEffects);
            Host.Wait(0.7f);
            Assert.Null(grunt.Ability.activeAbility);
            Assert.Empty(grunt.PassiveEffects);

            // A dead grunt cannot be stunned.
            grunt.alive = false;
            grunt.Stun(1f);
            Assert.False(grunt.stunned);
            Assert.Empty(Host.Errors);
        }

        [Fact] // a stun during an ability of 1/3 s or less is a parry: six times as long, parry effect inflicted
        public void ParryOnlyDuringShortAbility() {
            EnterLevel();
            Ai grunt = Get<Ai>("Grunt");
            CharacterAbility abilities = grunt.Ability;
            // Third Degree goes straight into the grunt's list; a stun during it cancels it with
            // no parry, so it falls outside the 1/3 s limit.
            abilities.abilityList["Third Degree"] = Assets.Abilities["Third Degree"];
            Assert.True(abilities.UseAbility("Third Degree"));
            // Steps up to 60 frames, one second at the 60 frames per second Until uses, until the
            // wind-up ends and the ability is active.
            for (int i = 0; i < 60 && abilities.activeAbility == null; i++) {
                Host.Step();
            }
            Assert.NotNull(abilities.activeAbility);
            grunt.Stun(0.5f);
            Assert.Null(abilities.activeAbility);
            Assert.Empty(grunt.PassiveEffects);
            // An ordinary 0.5 s stun is over by 0.6 s.
            Host.Wait(0.6f);
            Assert.False(grunt.stunned);

            Assert.True(abilities.UseAbility("Attacking 1"));
            for (int i = 0; i < 60 && abilities.activeAbility == null; i++) {
                Host.Step();
            }
            // Stunned during Attacking 1, the grunt is parried: 6 × 0.5 = 3 s of stun, holding at
            // 2.9 s and over by 3.1 s.
            grunt.Stun(0.5f);
            Assert.Null(abilities.activeAbility);
            Assert.Equal("Parry Swaft(Clone)", grunt.PassiveEffects.First.Value.name);
            Host.Wait(2.9f);
            Assert.True(grunt.stunned);
            Host.Wait(0.2f);
            Assert.False(grunt.stunned);
            Assert.Empty(Host.Errors);
        }
    }

    public class RuleAbilityListTests : GameTest {

        [Fact] // lists hold copies; reassembly puts saved names first without duplicates; the setter never replaces
        public void CopiesReassemblyAndIndexer() {
            // The saved list names Lock On twice; reassembly keeps one, puts the saved names first
            // in saved order and appends the remaining defaults.
            StartWithSave(new GameState { ownedAbilityNames = new List<string> { "Lock On", "Dash", "Lock On" } });
            EnterLevel();
            AbilityList list = Player.Ability.abilityList;
            Assert.Equal(new[] { "Lock On", "Dash", "Attacking 1", "Attacking 2", "Shield", "Phase Shift" }, list.GetAllNamesFromAbilities());
            Ability dash = list["Dash"];
            // The list holds copies named with the "(Clone)" suffix, not the asset itself.
            Assert.NotSame(Assets.Abilities["Dash"], dash);
            Assert.Equal("Dash(Clone)", dash.name);
            // Assigning over an existing entry keeps the old copy; assigning null removes it,
            // after which a new copy can be added.
            list["Dash"] = Assets.Abilities["Dash"];
            Assert.Same(dash, list["Dash"]);
            list["Dash"] = null;
            Assert.Null(list["Dash"]);
            Assert.False(Player.Ability.HasAbility("Dash"));
            list["Dash"] = UnityEngine.Object.Instantiate(Assets.Abilities["Dash"]);
            Assert.True(Player.Ability.HasAbility("Dash"));
            Assert.Contains("Dash", list.GetAllNamesFromAbilities());

            // The grunt's list holds copies of the two basic swings; reassembly adds the missing
            // Dash, then the listed Attacking 2, then the leftover Attacking 1.
            AbilityList enemies = Get<Ai>("Grunt").Ability.abilityList;
            Assert.Equal(new[] { "Attacking 1", "Attacking 2" }, enemies.GetAllNamesFromAbilities());
            Assert.NotSame(Assets.Abilities["Attacking 1"], enemies["Attacking 1"]);
            enemies.ReassembleWithNameList(new List<string> { "Dash", "Attacking 2" });
            Assert.Equal(new[] { "Dash", "Attacking 2", "Attacking 1" }, enemies.GetAllNamesFromAbilities());
            // One step checks that the changed lists cause no error on the next frame.
            Host.Step();
            Assert.Empty(Host.Errors);
        }
    }

    public class RuleEffectTests : GameTest {

        [Fact] // no reapply while a copy runs, reapply once finished; Finish runs once and the timer's end adds nothing
        public void ReapplyOnlyAfterFinishAndFinishOnce() {
            EnterLevel();
            // Parry inflicted twice while the first copy runs keeps one copy.
            Player.Inflict(Assets.Parry);
            Effect first = Player.PassiveEffects.First.Value;
            Player.Inflict(Assets.Parry);
            Assert.Single(Player.PassiveEffects);
            // After 1.1 s that copy has finished and left the list, and inflicting again adds a
            // new copy.
            Host.Wait(1.1f);
            Assert.True(first.IsFinished());
            Assert.Empty(Player.PassiveEffects);
            Player.Inflict(Assets.Parry);
            Assert.Single(Player.PassiveEffects);
            Assert.NotSame(first, Player.PassiveEffects.First.Value);

            Player.Inflict(Assets.RabidScurry);
            Effect scurry = Player.MovementMultEffects.First.Value;
            // A second Finish on the same copy removes or undoes nothing more.
            scurry.Finish();
            scurry.Finish();
            Assert.Empty(Player.MovementMultEffects);
            Player.Inflict(Assets.RabidScurry);
            Assert.Single(Player.MovementMultEffects);
            // Finishing early and then waiting past the 1 s duration adds no second removal and no
            // error when the time runs out.
            Host.Wait(0.5f);
            Player.MovementMultEffects.First.Value.Finish();
            Host.Wait(0.7f);
            Assert.Empty(Player.MovementMultEffects);
            Assert.Empty(Host.Errors);
        }

        [Fact] // custom duration and magnitude on a copy; speed and attack speed apply and undo
        public void CustomDurationMagnitudeAndKinds() {
            EnterLevel();
            // Reads the private speed field, since no public member shows it.
            FieldInfo speed = typeof(Character).GetField("speed", BindingFlags.NonPublic | BindingFlags.Instance);
            Transform circles = Find("Status Circles").transform;
            // Given 3 and 2, the copy's magnitude is 3, the asset's 1.5 times 2, and speed becomes
            // 240, three times the base 80 it returns to; the copy outlasts 2.5 s and ends by 3.1
            // s, while the asset keeps its 1 and 1.5.
            Player.Inflict(Assets.RabidScurry, 3f, 2f);
            Assert.Equal(3f, Player.MovementMultEffects.First.Value.magnitude, 4);
            Assert.Equal(240f, (float)speed.GetValue(Player), 3);
            Assert.Equal(1, circles.childCount);
            Assert.Equal(1f, Assets.RabidScurry.duration);
            Assert.Equal(1.5f, Assets.RabidScurry.magnitude);
            Host.Wait(2.5f);
            Assert.Single(Player.MovementMultEffects);
            Host.Wait(0.6f);
            Assert.Empty(Player.MovementMultEffects);
            Assert.Equal(80f, (float)speed.GetValue(Player));
            Assert.Equal(0, circles.childCount);

            // A haste effect built at runtime: 1.5 × 2 gives attack speed 3, and the next swing's
            // cooldown comes out at 0.1.
            AttackSpeedEffect haste = ScriptableObject.CreateInstance<AttackSpeedEffect>();
            haste.name = "Haste";
            haste.duration = 1f;
            haste.magnitude = 1.5f;
            Player.Inflict(haste, 0f, 2f);
            Assert.Equal(3f, Player.Ability.attackSpeed, 4);
            Assert.True(Player.Attack());
            Assert.Equal(0.1f, Player.Ability.cooldown, 4);
            // With 0 passed as the second argument the haste still ends within 1.1 s, and attack
            // speed returns to 1.
            Host.Wait(1.1f);
            Assert.Equal(1f, Player.Ability.attackSpeed);
            Assert.Empty(Host.Errors);
        }
    }

    public class RuleGameControllerTests : GameTest {

        [Fact] // the last live enemy of each wave starts the next; round 10 ends the fight; entering again restarts at 0
        public void ArenaRounds() {
            EnterLevel();
            GameController game = Game;
            // Killing the level's three enemies first leaves only wave enemies in ActiveEnemies.
            foreach (string name in new[] { "Grunt", "Guard", "Victim" }) {
                Get<Ai>(name).Kill(Player);
            }
            Assert.False(game.IsArena());
            Assert.Equal(0, game.roundCount);
            game.EnterArena();
            // EnterArena moves the player to (40, -3), makes the barrier solid, hides the arrow
            // and shows the wave overview.
            Assert.Equal(new Vector3(40f, -3f, 0f), Player.transform.position);
            Assert.False(Get<BoxCollider2D>("Arena Barrier").isTrigger);
            Assert.False(Awake("Arena Arrow"));
            Assert.True(Awake("Wave Overview"));
            ScenarioCondition finished = new ScenarioCondition { ifArenaFinished = true };
            for (int round = 0; round < 10; round++) {
                // One step spawns the wave: 2 × (round + 1) live enemies, from 2 in round 0 to 20
                // in round 9.
                Host.Step();
                List<Character> wave = game.ActiveEnemies.FindAll(each => each != null && each.alive);
                Assert.Equal(2 * (round + 1), wave.Count);
                Assert.Equal(round, game.roundCount);
                Assert.False(finished.Check());
                // Killing all but the last enemy leaves roundCount unchanged; only the last kill
                // advances it.
                for (int i = 0; i < wave.Count - 1; i++) {
                    wave[i].Kill(Player);
                }
                Assert.Equal(round, game.roundCount);
                wave[wave.Count - 1].Kill(Player);
            }
            // After ten waves the arena ends and the finished condition holds, while a condition
            // with no flag set checks false.
            Assert.Equal(10, game.roundCount);
            Assert.True(finished.Check());
            Assert.False(new ScenarioCondition().Check());
            Assert.False(game.IsArena());
            Assert.True(Get<BoxCollider2D>("Arena Barrier").isTrigger);
            Assert.True(Awake("Arena Arrow"));
            Assert.False(Awake("Wave Overview"));
            Host.Step();
            Assert.Empty(game.ActiveEnemies.FindAll(each => each != null && each.alive));
            // Entering again starts over at round 0.
            game.EnterArena();
            Assert.Equal(0, game.roundCount);
            Assert.True(game.IsArena());
            Assert.Empty(Host.Errors);
        }

        [Fact] // blacklisted prefabs spawn only once unblocked; scenarios act until marked complete
        public void BlacklistAndScenarioCompletion() {
            GameController game = Game;
            GameObject juggernaught = Assets.Enemies["Juggernaught"];
            // The Juggernaut starts blacklisted and the Solid does not; unblocking twice stores a
            // single entry.
            Assert.False(game.ShouldSpawnPrefab(juggernaught));
            Assert.True(game.ShouldSpawnPrefab(Assets.Enemies["Solid"]));
            game.UnblacklistPrefab(juggernaught);
            game.UnblacklistPrefab(juggernaught);
            Assert.True(game.ShouldSpawnPrefab(juggernaught));
            Assert.Single(game.gameState.unblacklistedPrefabs);

            // Marking the gate scenario complete twice stores it once, and other scenarios still
            // act.
            Assert.True(game.ShouldActScenario("Gate Scenario"));
            game.MarkScenarioAsComplete("Gate Scenario");
            game.MarkScenarioAsComplete("Gate Scenario");
            Assert.False(game.ShouldActScenario("Gate Scenario"));
            Assert.True(game.ShouldActScenario("Blast Scenario"));
            Assert.Single(game.gameState.completedScenarios);
        }

        [Fact] // no file keeps the defaults; LoadScene writes the save and a restart reads it back
        public void SaveRoundTrip() {
            string path = Path.Combine(Host.PersistentDataPath, "save.json");
            // Before any scene load there is no save file and the state holds its empty defaults.
            Assert.False(File.Exists(path));
            Assert.Empty(Game.gameState.ownedAbilityNames);
            Assert.Empty(Game.gameState.completedScenarios);
            EnterLevel();
            Assert.Equal(0, Player.Ability.skillPoints);
            // Entering the level gives the five default abilities and writes the save.
            Assert.Equal(5, Player.Ability.abilityList.GetAllNamesFromAbilities().Count);
            Assert.True(File.Exists(path));
            Player.Ability.abilityList["Lock On"] = Assets.Abilities["Lock On"];
            Player.Ability.GiveSkillPoints(7);
            Game.MarkScenarioAsComplete("Blast Scenario");
            Game.UnblacklistPrefab(Assets.Enemies["Juggernaught"]);
            // LoadScene writes the changed state, so the restart by Program.Start reads back the
            // ability, the seven points, the scenario and the unblocked prefab.
            Game.LoadScene("Level");
            Assert.Empty(Host.Errors);

            Program.Start();
            GameState state = Game.gameState;
            Assert.Contains("Lock On", state.ownedAbilityNames);
            Assert.Equal(7, state.skillPoints);
            Assert.Equal(new[] { "Blast Scenario" }, state.completedScenarios);
            Assert.Equal(new[] { "Juggernaught" }, state.unblacklistedPrefabs);
            EnterLevel();
            Assert.True(Player.Ability.HasAbility("Lock On"));
            Assert.Equal(7, Player.Ability.skillPoints);
            Assert.True(Game.ShouldSpawnPrefab(Assets.Enemies["Juggernaught"]));
            Assert.Empty(Host.Errors);
        }
    }

    public class RuleMusicTests : GameTest {

        [Fact] // with one song group, its rotation picks the same group again
        public void OneSongGroupRotatesOntoItself() {
            EnterLevel();
            MusicController music = Game.Music;
            // Reads the active group from a private field and makes it the only group.
            SongGroup only = (SongGroup)typeof(MusicController).GetField("activeSongGroup", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(music);
            music.Set("songGroups", new List<SongGroup> { only });
            // The 81 s wait goes past the rotation time, and the next fight still plays that same
            // group's combat song.
            Run("wait 81");
            Get<Ai>("Grunt").transform.position = new Vector3(0f, 4f, 0f);
            Run("wait 1");
            Assert.Same(only.CombatSong, Get<AudioSource>("Combat Music").clip);
            Assert.Empty(Host.Errors);
        }
    }

    public class RuleUiTests : GameTest {

        [Fact] // costs 8/16/32/64 then 0; grades D..S; saved purchases replay free; a fifth or unpaid purchase is refused
        public void StatCostsAndGrades() {
            StartWithSave(new GameState { damageCapsules = 2 });
            EnterLevel();
            StatPanelUI panel = Get<StatPanelUI>("Stats");
            // Costs for 0 to 3 earlier purchases are 8, 16, 32 and 64, and 0 after four.
            Assert.Equal(new[] { 8, 16, 32, 64, 0, 0 }, Array.ConvertAll(new[] { 0, 1, 2, 3, 4, 5 }, panel.GetRequirement));
            // Two saved purchases are replayed for free at start: Damage 1.21, grade B, next cost
            // 32.
            Assert.Equal(1.21f, Player.Damage, 4);
            Assert.Equal("B", Text("Damage Grade"));
            Assert.Equal("+32", Text("Damage Cost"));
            // With no points the click is refused.
            Run("click Buy Damage");
            Assert.Equal("B", Text("Damage Grade"));
            Assert.Equal(1.21f, Player.Damage, 4);
            Player.Ability.GiveSkillPoints(100);
            // With 100 points the third purchase takes 32, leaving 68, and the fourth 64, leaving
            // 4, which reaches S with a cost of "+0".
            Run("click Buy Damage");
            Assert.Equal("A", Text("Damage Grade"));
            Assert.Equal(68, Player.Ability.skillPoints);
            Run("click Buy Damage");
            Assert.Equal("S", Text("Damage Grade"));
            Assert.Equal("+0", Text("Damage Cost"));
            Assert.Equal(4, Player.Ability.skillPoints);
            Assert.Equal(4, Game.gameState.damageCapsules);
            // After four purchases Damage is asserted to be 1.1 to the eighth power.
            Assert.Equal((float)Math.Pow(1.1, 8), Player.Damage, 3);
            Player.Ability.GiveSkillPoints(100);
            // A fifth purchase is refused even with 104 points.
            Run("click Buy Damage");
            Assert.Equal(104, Player.Ability.skillPoints);
            Assert.Equal((float)Math.Pow(1.1, 8), Player.Damage, 3);

            // 104 - 97 leaves 7, one short of the 8 a first purchase costs, so both clicks are
            // refused; one more point pays for speed, now 1.1, leaving 0.
            Player.Ability.TakeSkillPoints(97);
            Run("click Buy Speed", "click Buy Range");
            Assert.Equal(7, Player.Ability.skillPoints);
            Assert.Equal("D", Text("Speed Grade"));
            Assert.Equal("D", Text("Range Grade"));
            Assert.Equal(1f, Player.AttackSpeed);
            Assert.Equal(1f, Player.Range);
            Player.Ability.GiveSkillPoints(1);
            Run("click Buy Speed");
            Assert.Equal("C", Text("Speed Grade"));
            Assert.Equal(1.1f, Player.AttackSpeed);
            Assert.Equal(0, Player.Ability.skillPoints);
            Host.Step();
            Assert.Empty(Host.Errors);
        }

        [Fact] // each boundary between the death screen's messages
        public void DeathScreenTiers() {
            EnterLevel();
            string sleep = "Maybe you should get some sleep.", taunt = "Is one more guy too much for you?";
            string notBad = "Not bad, you could have done better.", good = "Good job.", brilliant = "Damn brilliant performance.";
            string godlike = "Absolutely godlike.", god = "You are not like god. You are god.";
            string afraid = "When asked if I'm afraid of God, I say no. Because I'm afraid of you.";
            string end = "Vanguard, you are here at last. Welcome to the end of the world.";
            // Pairs of kill count and expected message sit on both sides of each boundary, giving
            // tiers of 0, 1 to 2, 3 to 10, 11 to 20, 21 to 40, 41 to 100, 101 to 200, 201 to 400
            // and 401 up.
            var tiers = new (int kills, string message)[] {
                (0, sleep), (1, taunt), (2, taunt), (3, notBad), (10, notBad), (11, good), (20, good), (21, brilliant),
                (40, brilliant), (41, godlike), (100, godlike), (101, god), (200, god), (201, afraid), (400, afraid), (401, end)
            };
            UiDeathScreen screen = Get<UiDeathScreen>("Death Screen");
            foreach (var tier in tiers) {
                Player.kills = tier.kills;
                // UpdateDisplay is called after each change of kills, and the count and its shadow
                // must both show the number.
                screen.UpdateDisplay();
                Assert.Equal(tier.message, Text("Death Summary"));
                Assert.Equal(tier.kills.ToString(), Text("Death Kills"));
                Assert.Equal(tier.kills.ToString(), Text("Death Kills Shadow"));
            }
            Assert.Empty(Host.Errors);
        }
    }

    public class RuleMaterialFactoryTests : GameTest {

        [Fact] // one material per shader, an unknown shader throws, Dispose destroys them
        public void OneMaterialPerShaderAndDispose() {
            // A new factory of its own, apart from the one Scenes holds.
            MaterialFactory factory = new MaterialFactory();
            Material material = factory.Get("Sprites/Default");
            // A second Get for the same shader returns the same material, with the name and
            // DontSave flag asserted.
            Assert.Same(material, factory.Get("Sprites/Default"));
            Assert.Equal("PostFX - Default", material.name);
            Assert.Equal(HideFlags.DontSave, material.hideFlags);
            Material text = factory.Get("GUI/Text Shader");
            Assert.NotSame(material, text);
            // An unknown shader name throws ArgumentException.
            Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Unknown"));
            // After Dispose and one step both materials compare equal to null under Unity's
            // destroyed-object check, and a later Get creates a new material.
            factory.Dispose();
            Host.Step();
            Assert.True(material == null);
            Assert.True(text == null);
            Assert.NotSame(material, factory.Get("Sprites/Default"));
            Assert.Empty(Host.Errors);
        }
    }
}
