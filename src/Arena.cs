/*
 * Provides an arena's controls. Lockdown hides a UI arrow and makes a barrier collider solid, and
 * lifting the lockdown reverses both. Spawning runs a spawn point batch and restores every listed
 * breakable wall, and a node gives the teleport target position.
 */
using System.Collections.Generic;
using UnityEngine;

public class Arena : MonoBehaviour
{
    [SerializeField] GameObject teleportNodeDestination;
    [SerializeField] SpawnPoint spawnPoint;
    [SerializeField] List<BreakableWall> breakableWalls;
    [SerializeField] UiElement arrow;
    [SerializeField] BoxCollider2D arrowBarrier;

    public void Lockdown()
    {
        arrow.UiSleep();
        // With isTrigger off, the collider blocks movement instead of only reporting overlaps.
        arrowBarrier.isTrigger = false;
    }

    public void LiftLockdown()
    {
        arrow.UiAwake();
        arrowBarrier.isTrigger = true;
    }

    public void SpawnEnemies(int amount = -1)
    {
        // The default of -1 is passed straight to SpawnBatch, which decides what it means.
        spawnPoint.SpawnBatch(amount);

        foreach (BreakableWall wall in breakableWalls)
            wall.Respawn();
    }

    public Vector3 GetTeleportDestination()
    {
        return teleportNodeDestination.transform.position;
    }
}
