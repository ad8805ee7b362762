/*
 * Holds the abilities a character can use, keyed by name. It builds them from an optional base
 * list plus its own serialized list, each entry an Instantiate copy. A static library of every
 * ability asset under Resources/Abilities is loaded once and shared. ReassembleWithNameList
 * rebuilds the list from saved names looked up in that library.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Ability List")]
public class AbilityList : ScriptableObject
{
  [SerializeField]
  private AbilityList baseRawList;
  private Dictionary<string, Ability> list = new Dictionary<string, Ability>();
  [SerializeField]
  private List<Ability> rawList;

  public static Dictionary<string, Ability> library;

  public Ability this[string name]
  {
    get
    {
      // Copies made by Instantiate carry a "(Clone)" suffix, so a lookup falls back to that form
      // before returning null.
      if (list.ContainsKey(name))
      {
        return list[name];
      }
      if (list.ContainsKey(name + "(Clone)"))
      {
        return list[name + "(Clone)"];
      }
      return null;
    }
    set
    {
      // Setting null removes; setting an ability adds it under the given name, never replacing one
      // already there.
      if (list.ContainsKey(name) && value == null)
      {
        list.Remove(name);
      }
      else if (value != null && !list.ContainsKey(name))
      {
        list.Add(name, value);
      }
    }
  }

  void OnEnable()
  {
    // The static library loads only on the first OnEnable. Dictionary.Add throws if two assets
    // share a name.
    if (library == null)
    {
      library = new Dictionary<string, Ability>();
      Ability[] objs = Resources.LoadAll<Ability>("Abilities");
      foreach (Ability ability in objs)
      {
        library.Add(ability.name, ability);
      }
    }

    // Base entries go in first. An own entry with the same name as a base entry makes Add throw.
    if (baseRawList != null)
    {
      foreach (Ability ab in baseRawList.rawList)
      {
        list.Add(ab.name, Instantiate(ab));
      }
    }

    foreach (Ability ab in rawList)
    {
      list.Add(ab.name, Instantiate(ab));
    }

  }

  public List<string> GetAllNamesFromAbilities()
  {
      return new List<string>(list.Keys);
  }

  public void ReassembleWithNameList(List<string> nameList)
  {
    // Saved names take priority. Each must exist in the library, or the indexer throws
    // KeyNotFoundException. Base and own entries are then added only where the name is still free.
    list.Clear();

    foreach (string name in nameList)
        {
      if (list.ContainsKey(name))
            {
                continue;
            }
            list.Add(name, Instantiate(library[name])); 
    }

    if (baseRawList != null)
    {
      foreach (Ability ab in baseRawList.rawList)
      {
        if (list.ContainsKey(ab.name))
                {
                    continue;
                }

        list.Add(ab.name, Instantiate(ab));
      }
    }

    foreach (Ability ab in rawList)
    {
      if (list.ContainsKey(ab.name))
      {
        continue;
      }

      list.Add(ab.name, Instantiate(ab));
    }
  }
}
