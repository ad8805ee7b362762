/*
 * Spawns waves of enemy prefabs as children of this object. Each new batch destroys the previous
 * one. Prefabs are chosen at random but must pass GameController.ShouldSpawnPrefab, and the count
 * of each kind is reported to the UI overview. The no-argument overload grows the wave size by
 * increment on every call.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    private GameController GAME;

    private int amount;
    private int solidsNumber;
    private int comboistsNumber;
    private int professionalsNumber;
    private int juggernaughtsNumber;

    [SerializeField]
    private List<GameObject> prefab = new List<GameObject>();

    private float offset = .25f;
    [SerializeField]
    private int increment = 2;
    
    [SerializeField]
    private List<GameObject> spawnedObjects = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        GAME = GameObject.FindWithTag("GameController").GetComponent<GameController>();
    }
 
    public void SpawnBatch()
    {
        // The size grows on each call. With increment 2 the batches are 2, 4, 6 and so on.
        amount += increment;
        SpawnBatch(amount);
    }

    public void SpawnBatch(int number)
    {
        // -1 means "next growing batch" rather than a fixed number.
        if (number == -1)
        {
            SpawnBatch();
            return;
        }

        for (int i = 0; i < spawnedObjects.Count; i++)
        {
            Destroy(spawnedObjects[i]);
        }
        spawnedObjects.Clear();

        int spawnedNumber = 0;
        solidsNumber = 0;
        comboistsNumber = 0;
        professionalsNumber = 0;
        juggernaughtsNumber = 0;
        for (int i = 0; i < number; i++)
        {
            // The y offset uses the signed offset, so positions zig-zag around the origin.
            // Starting at +0.25 they are (+0.25, 0), (-0.25, -0.25), (+0.25, +0.5), (-0.25,
            // -0.75). The offset field persists between batches, so a batch can start on either
            // side.
            Vector3 position = new Vector3(transform.position.x + offset, transform.position.y + spawnedNumber * offset, 0);
            int prefabAttempt = Random.Range(0, prefab.Count);
            GameObject prefabToUse = prefab[prefabAttempt];
            // Steps forward from the random pick, wrapping at the end, until an acceptable prefab
            // is found. At least one prefab must be acceptable for this loop to end.
            while (!GAME.ShouldSpawnPrefab(prefabToUse))
            {
                prefabAttempt += 1;
                if (prefabAttempt > prefab.Count-1) prefabAttempt = 0;
                prefabToUse = prefab[prefabAttempt];
            }

            // Kinds are told apart by prefab name. Any other name counts as a solid.
            if (prefabToUse.name == "Comboist")
            {
                comboistsNumber += 1;
            }
            else if (prefabToUse.name == "Juggernaught")
            {
                juggernaughtsNumber += 1;
            }
            else if (prefabToUse.name == "Professional")
            {
                professionalsNumber += 1;
            }
            else
            {
                solidsNumber += 1;
            }

            GameObject reference = Instantiate(prefabToUse, position, transform.rotation, transform);
            // The loop index is appended so names in one batch are distinct.
            reference.name = reference.name + i;
            spawnedObjects.Add(reference);

            // The x offset alternates between 0.25 and -0.25.
            if (offset == .25f)
            {
                offset = -.25f;
            }
            else
            {
                offset = .25f;
            }
            spawnedNumber++;
        }

        GAME.Ui.UpdateFlashOverview(solidsNumber, comboistsNumber, professionalsNumber, juggernaughtsNumber);
    }
}
