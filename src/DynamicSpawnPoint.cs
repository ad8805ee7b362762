/*
 * Spawns a small random group of enemies when the player comes within 15 units. It can spawn again
 * once the player has been 20 or more units away and no tracked spawn is found alive. Prefabs are
 * picked at random from enemyTypes, stepping on while GameController.ShouldSpawnPrefab rejects
 * them. Spawned objects are parented here, renamed with a shared static counter, and tracked until
 * they die.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicSpawnPoint : MonoBehaviour
{
    [SerializeField] List<GameObject> enemyTypes;

    GameController game;
    Transform player;
    [SerializeField] int amountLower = 1;
    [SerializeField] int amountHigher = 3;

    List<GameObject> spawnedPrefabs = new List<GameObject>();
    [SerializeField] float positionalOffset = 0.25f;

    private bool allowSpawn = true;

    void Start()
    {
        game = GameObject.FindWithTag("GameController").GetComponent<GameController>();
        player = game.Player.transform;
    }

    void Update()
    {
        float distance = Vector3.Distance(transform.position, player.position);
        // Between 15 and 20 units the earlier allowSpawn value is kept, so a single approach does
        // not spawn twice.
        if (distance >= 20)
            allowSpawn = true;

        //Prefab management.
        for (int i = 0; i < spawnedPrefabs.Count; i++)
        {
            // A living spawn blocks respawning even after the player has left. Dead ones are
            // destroyed after 3 s and removed from the list.
            Character character = spawnedPrefabs[i].GetComponent<Character>();
            if (character == null)
                break;

            if (character.alive)
            {
                allowSpawn = false;
                break;
            }

            Destroy(spawnedPrefabs[i], 3f);
            spawnedPrefabs.RemoveAt(i);
        }

        if (!allowSpawn)
            return;

        //Distance calculations for spawning.
        if (distance <= 15)
            Spawn();
    }

    public void Spawn()
    {
        allowSpawn = false;
        int spawnedNumber = 0;
        // Random.Range with ints excludes the upper bound, so the defaults of 1 and 3 give 1 or 2
        // enemies.
        int amount = UnityEngine.Random.Range(amountLower, amountHigher);
        for (int i = 0; i < amount; i++)
        {
            // The offset flips sign after each spawn while the y step grows. With 0.25, the first
            // spawn goes to (x+0.25, y), the second to (x-0.25, y-0.25) and the third to (x+0.25,
            // y+0.5). The sign carries over to the next Spawn call because the field is never
            // reset.
            Vector3 position = new Vector3(transform.position.x + positionalOffset, transform.position.y + (spawnedNumber * positionalOffset), 0);

            int current = UnityEngine.Random.Range(0, enemyTypes.Count);
            GameObject prefab = enemyTypes[current];

            // Steps through the list, wrapping back to index 0, until GameController accepts a
            // type.
            while (!game.ShouldSpawnPrefab(prefab))
            {
                current ++;

                if (current > enemyTypes.Count - 1)
                    current = 0;

                prefab = enemyTypes[current];
            }

            GameObject spawnedPrefab = Instantiate(prefab, position, transform.rotation, this.transform);
            spawnedPrefab.name += counter;
            counter++;

            spawnedPrefabs.Add(spawnedPrefab);

            positionalOffset *= -1;
            spawnedNumber ++;
        }
    }

    /// <summary>
    /// Shared by every spawn point, so names stay distinct across all of them.
    /// </summary>
    static int counter = 0;
}
