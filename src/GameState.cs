using System.Collections.Generic;

/// <summary>
/// Progress that outlives a scene: GameController writes it to a file on every scene load and
/// reads it back when a scene starts.
/// </summary>
[System.Serializable]
public class GameState
{
  public List<string> ownedAbilityNames = new List<string>();
  public int skillPoints;
  public int damageCapsules;
  public int speedCapsules;
  public int rangeCapsules;
  public List<string> completedScenarios = new List<string>();
  public List<string> unblacklistedPrefabs = new List<string>();
}
