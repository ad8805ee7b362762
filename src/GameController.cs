using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts each scene and joins the game's parts: every script finds it by the GameController tag.
/// It holds the save, the live enemies, the arena rounds, scene loading and the volumes.
/// </summary>
public class GameController : MonoBehaviour
{
  /// <summary>
  /// Volumes shared by every scene; effects play at master x SFX.
  /// </summary>
  public static float MasterVolume = 1f;
  public static float SFXVolume = 0.6f;

  /// <summary>
  /// Set in Awake, since characters use them in their Start. There is no player in the main menu.
  /// </summary>
  [HideInInspector] public TimerFactory TimerFactory;
  [HideInInspector] public Ui Ui;
  [HideInInspector] public AudioSource Audio;
  [HideInInspector] public MusicController Music;
  [HideInInspector] public Player Player;
  [HideInInspector] public MainCamera MainCamera;

  public Location ActiveLocation;
  public AudioClip onDeath;
  public Effect attackTelegraph;
  public GameState gameState = new GameState();
  public int roundCount;

  [SerializeField] GameObject drop;
  [SerializeField] Arena arena;

  /// <summary>
  /// Prefabs that spawn points skip until a scenario unblocks them.
  /// </summary>
  [SerializeField] List<GameObject> blacklistedPrefabs = new List<GameObject>();

  List<Character> activeEnemies = new List<Character>();
  bool arenaFight;

  const string saveFileName = "save.json";

  public List<Character> ActiveEnemies
  {
    get { return activeEnemies; }
  }

  string SavePath
  {
    get { return Path.Combine(Application.persistentDataPath, saveFileName); }
  }

  void Awake()
  {
    TimerFactory = GetComponentInChildren<TimerFactory>();
    Ui = GetComponentInChildren<Ui>();
    Audio = GetComponent<AudioSource>();
    Music = GetComponentInChildren<MusicController>();
    GameObject playerObject = GameObject.FindWithTag("Player");
    if (playerObject != null)
    {
      Player = playerObject.GetComponent<Player>();
    }
    MainCamera = Camera.main.GetComponent<MainCamera>();

    if (File.Exists(SavePath))
    {
      gameState = JsonUtility.FromJson<GameState>(File.ReadAllText(SavePath));
    }
  }

  void Start()
  {
    if (Player == null)
    {
      Ui.DisplayMainMenu();
      return;
    }

    Ui.FadeInFromBlack();
    Music.PlayIdle();
  }

  public void AddEnemy(Character enemy)
  {
    activeEnemies.Add(enemy);
  }

  /// <summary>
  /// When the last live enemy of an arena wave goes, the next round starts.
  /// </summary>
  public void RemoveEnemy(Character enemy)
  {
    if (!activeEnemies.Remove(enemy) || !arenaFight)
    {
      return;
    }

    foreach (Character each in activeEnemies)
    {
      if (each != null && each.alive)
      {
        return;
      }
    }

    NextRound();
  }

  public void SpawnDrop(Vector3 position)
  {
    Instantiate(drop, position, Quaternion.identity);
  }

  public void OnPlayerDeath()
  {
    Ui.DisplayDeathScreen();
  }

  public void Respawn()
  {
    LoadScene(SceneManager.GetActiveScene().name);
  }

  /// <summary>
  /// Saves, fades to black, then shows the loading screen and loads the scene.
  /// </summary>
  public void LoadScene(string sceneName)
  {
    if (Player != null)
    {
      gameState.ownedAbilityNames = Player.Ability.abilityList.GetAllNamesFromAbilities();
      gameState.skillPoints = Player.Ability.skillPoints;
    }
    Directory.CreateDirectory(Application.persistentDataPath);
    File.WriteAllText(SavePath, JsonUtility.ToJson(gameState));

    Ui.FadeToBlack(0.66f, () =>
    {
      Ui.ToggleLoadingScreen();
      SceneManager.LoadScene(sceneName);
    });
  }

  public bool ShouldActScenario(string scenarioName)
  {
    return !gameState.completedScenarios.Contains(scenarioName);
  }

  public void MarkScenarioAsComplete(string scenarioName)
  {
    if (ShouldActScenario(scenarioName))
    {
      gameState.completedScenarios.Add(scenarioName);
    }
  }

  public bool ShouldSpawnPrefab(GameObject prefab)
  {
    return !blacklistedPrefabs.Contains(prefab) || gameState.unblacklistedPrefabs.Contains(prefab.name);
  }

  public void UnblacklistPrefab(GameObject prefab)
  {
    if (!gameState.unblacklistedPrefabs.Contains(prefab.name))
    {
      gameState.unblacklistedPrefabs.Add(prefab.name);
    }
  }

  public void ChangeMasterVolume(float newVolume)
  {
    MasterVolume = newVolume;
    UpdateAmbience();
  }

  public void ChangeSFXVolume(float newVolume)
  {
    SFXVolume = newVolume;
    UpdateAmbience();
  }

  public void ChangeMusicVolume(float newVolume)
  {
    Music.Volume = newVolume;
  }

  void UpdateAmbience()
  {
    AmbienceController ambience = FindObjectOfType<AmbienceController>();
    if (ambience != null)
    {
      ambience.UpdateAmbientVolume();
    }
  }

  public bool IsArena()
  {
    return arenaFight;
  }

  /// <summary>
  /// Teleports the player into the arena, locks it and sends the first wave; from then on the
  /// arena's waves are the active enemies.
  /// </summary>
  public void EnterArena()
  {
    roundCount = 0;
    arenaFight = true;
    activeEnemies.Clear();
    Player.transform.position = arena.GetTeleportDestination();
    arena.Lockdown();
    Ui.ToggleFlashOverview();
    arena.SpawnEnemies();
  }

  /// <summary>
  /// Rounds below 10 send a bigger wave; the tenth ends the fight.
  /// </summary>
  void NextRound()
  {
    roundCount++;
    if (roundCount < 10)
    {
      arena.SpawnEnemies();
      return;
    }

    arenaFight = false;
    arena.LiftLockdown();
    Ui.ToggleFlashOverview();
  }
}
