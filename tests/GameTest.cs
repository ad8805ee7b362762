using System;
using System.Collections.Generic;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {

    /// <summary>
    /// Starts the example's engine afresh for each test, with its own save folder; the engine
    /// stand-in is global, so the tests run one at a time.
    /// </summary>
    public abstract class GameTest : IDisposable {
        readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected GameTest() {
            Host.PersistentDataPath = saveFolder;
            GameController.MasterVolume = 1f;
            GameController.SFXVolume = 0.6f;
            Program.Start();
        }

        public void Dispose() {
            if (Directory.Exists(saveFolder)) {
                Directory.Delete(saveFolder, true);
            }
        }

        protected void Run(params string[] lines) {
            foreach (string line in lines) {
                Program.Run(line, TextWriter.Null);
            }
        }

        /// <summary>
        /// From the main menu into the level, as a player clicks Play.
        /// </summary>
        protected void EnterLevel() {
            Run("wait 3.1", "click Play", "wait 1");
        }

        /// <summary>
        /// Writes a save as an earlier run of the game would have left it, then restarts.
        /// </summary>
        protected void StartWithSave(GameState state) {
            Directory.CreateDirectory(saveFolder);
            File.WriteAllText(Path.Combine(saveFolder, "save.json"), JsonUtility.ToJson(state));
            Program.Start();
        }

        protected static GameState Owning(params string[] abilities) {
            List<string> names = new List<string> { "Attacking 1", "Attacking 2", "Dash", "Shield", "Phase Shift" };
            names.AddRange(abilities);
            return new GameState { ownedAbilityNames = names };
        }

        /// <summary>
        /// Steps frames until the condition holds, for at most the given seconds.
        /// </summary>
        protected static bool Until(Func<bool> condition, float seconds) {
            for (int frame = 0; frame < seconds * 60f; frame++) {
                if (condition()) return true;
                Host.Step();
            }
            return condition();
        }

        protected static GameObject Find(string name) {
            GameObject found = Host.Find(name);
            Assert.True(found != null, "no object " + name);
            return found;
        }

        protected static T Get<T>(string name) {
            return Find(name).GetComponent<T>();
        }

        protected static GameController Game {
            get { return Get<GameController>("GameController"); }
        }

        protected static Player Player {
            get { return Get<Player>("Player"); }
        }

        protected static bool Awake(string name) {
            return Get<UiElement>(name).awake;
        }

        protected static string Text(string name) {
            return Get<UnityEngine.UI.Text>(name).text;
        }
    }
}
