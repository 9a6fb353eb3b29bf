/*
 * Runs a split-screen game through one GameManager that Start publishes as Singleton before
 * building per-screen state with ResetGame. Each screen's ScreenCFG sits in a list indexed by a
 * Screen_Types value, and the same index selects its player slot, camera and spawn origin. Every
 * frame, Update first tops up the spawn queues of live screens and then spawns at most one due mob
 * per live screen on a circle around that screen's origin. PlayerDeath marks a screen dead, which
 * removes it from queue filling, spawning and the live count, then clears its queue and destroys
 * its spawned mobs. SwapPlayers exchanges two live screens' player slots, world positions and
 * camera targets.
 */
using FoW;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Utility;

public class GameManager : MonoBehaviour
{
    //Singleton
    private static GameManager singleton;
    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static GameManager Singleton{ get => singleton; private set => singleton = value; }

    //Configuration
    public GameObject CFG_Player_0 = null;
    /// <summary>
    /// As with CFG_Player_0, each slot's number matches a Screen_Types value, and SwapPlayers
    /// rewrites these fields, so after a swap a slot holds whichever object now sits in that
    /// screen.
    /// </summary>
    public GameObject CFG_Player_1 = null;
    public GameObject CFG_Player_2 = null;
    public GameObject CFG_Player_3 = null;
    public GameObject CFG_GameArea_0_SpawnOrigin = null;
    public GameObject CFG_GameArea_1_SpawnOrigin = null;
    public GameObject CFG_GameArea_2_SpawnOrigin = null;
    public GameObject CFG_GameArea_3_SpawnOrigin = null;
    public Camera CFG_Camera_GameArea_0 = null;
    public Camera CFG_Camera_GameArea_1 = null;
    public Camera CFG_Camera_GameArea_2 = null;
    public Camera CFG_Camera_GameArea_3 = null;
    public GameObject CFG_Enemy_0_Prefab = null;
    public GameObject CFG_Enemy_1_Prefab = null;
    public int CFG_MinNumberOfMobsPerSpawn = 1;
    public int CFG_MaxNumberOfMobsPerSpawn = 10;
    public bool CFG_MirrorMobSpawns = true;
    public float CFG_Default_Screen_VisionRadius = 10;
    public float CFG_Default_Screen_MobSpeed = 1;
    /// <summary>
    /// Added to the last spawn time, so it works as the gap in seconds between spawns on one
    /// screen; a value of 1 allows at most one mob per second there.
    /// </summary>
    public float CFG_Default_Screen_SpawnRate = 1;
    /// <summary>
    /// ResetGame rewrites any value other than 3 or 4 to 2.
    /// </summary>
    public int CFG_Number_Of_Screens = 1;
    /// <summary>
    /// Mobs appear at this distance from their screen's spawn origin, on the horizontal XZ plane.
    /// </summary>
    public float CFG_MobSpawnRadius = 125;
    public float CFG_Default_PlayerSpeed = 10;
    public float CFG_Player_Shoot_Cooldown = 0.3f;
    public float CFG_Player_SwapScreen_Cooldown = 1f;
    public float CFG_Player_ShockWave_Cooldown = 1f;
    public float CFG_Player_ShockWave_Radius = 10;

    /// <summary>
    /// Indexed by (int)Screen_Types, with one entry per screen, and rebuilt by ResetGame.
    /// </summary>
    List<ScreenCFG> current_screenConfiguration;
    public List<ScreenCFG> Current_ScreenConfiguration { get => current_screenConfiguration; set => current_screenConfiguration = value; }
    
    void Start()
    {
        Singleton = this;
        // Singleton is set first, so it is already assigned when ResetGame runs.
        ResetGame();
    }

    public void ResetGame()
    {
        // On a repeat reset, this empties the old list object, so any holder of the old reference
        // sees no screens.
        if (Current_ScreenConfiguration != null)
            Current_ScreenConfiguration.Clear();

        // Any count other than 3 or 4 gets the two-screen layout below, so it counts as 2.
        if (CFG_Number_Of_Screens != 3 && CFG_Number_Of_Screens != 4)
            CFG_Number_Of_Screens = 2;

        Current_ScreenConfiguration = new List<ScreenCFG>();
        for (int i = 0; i < CFG_Number_Of_Screens; i++)
        {
            // Each screen starts alive with zero kills, an empty queue and LastSpawnTime 0, so its
            // first spawn falls due once Time.time passes SpawnRate.
            Current_ScreenConfiguration.Add(new ScreenCFG(CFG_Default_Screen_VisionRadius, CFG_Default_Screen_MobSpeed, CFG_Default_Screen_SpawnRate));
        }

        // Viewport rects are in normalized screen units, giving quadrants for 3 or 4 screens and
        // left and right halves for 2. A player slot with no screen is flagged dead.
        switch (CFG_Number_Of_Screens)
        {
            case 4:
                CFG_Camera_GameArea_0.rect = new Rect(new Vector2(0f, 0.5f), new Vector2(0.5f, 0.5f));
                CFG_Camera_GameArea_0.orthographicSize = 15;
                CFG_Camera_GameArea_1.rect = new Rect(new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
                CFG_Camera_GameArea_1.orthographicSize = 15;
                CFG_Camera_GameArea_2.rect = new Rect(new Vector2(0, 0), new Vector2(0.5f, 0.5f));
                CFG_Camera_GameArea_2.orthographicSize = 15;
                CFG_Camera_GameArea_3.rect = new Rect(new Vector2(0.5f, 0), new Vector2(0.5f, 0.5f));
                CFG_Camera_GameArea_3.orthographicSize = 15;
                break;
            case 3:
                CFG_Camera_GameArea_0.rect = new Rect(new Vector2(0f, 0.5f), new Vector2(0.5f, 0.5f));
                CFG_Camera_GameArea_0.orthographicSize = 15;
                CFG_Camera_GameArea_1.rect = new Rect(new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
                CFG_Camera_GameArea_1.orthographicSize = 15;
                CFG_Camera_GameArea_2.rect = new Rect(new Vector2(0, 0), new Vector2(0.5f, 0.5f));
                CFG_Camera_GameArea_2.orthographicSize = 15;
                // The bottom-right quadrant is left empty in the three-screen layout.
                CFG_Camera_GameArea_3.enabled = false;
                CFG_Player_3.GetComponent<Player>().IsPlayerDead = true;
                break;
            case 2:
            default:
                CFG_Camera_GameArea_0.rect = new Rect(new Vector2(0f, 0f), new Vector2(0.5f, 1));
                // orthographicSize is half the visible height, so 30 on a full-height viewport
                // shows the same world units per pixel as 15 on a half-height quadrant (H/60
                // versus 0.5H/30).
                CFG_Camera_GameArea_0.orthographicSize = 30;
                CFG_Camera_GameArea_1.rect = new Rect(new Vector2(0.5f, 0), new Vector2(0.5f, 1));
                CFG_Camera_GameArea_1.orthographicSize = 30;
                CFG_Camera_GameArea_2.enabled = false;
                CFG_Camera_GameArea_3.enabled = false;
                CFG_Player_2.GetComponent<Player>().IsPlayerDead = true;
                CFG_Player_3.GetComponent<Player>().IsPlayerDead = true;
                break;
        }
    }

    /// <summary>
    /// GetPlayerScreen maps any object outside the four slots to TopLeft, so that screen is the one
    /// that dies.
    /// </summary>
    public void PlayerDeath(GameObject player)
    {
        PlayerDeath(GetPlayerScreen(player));
    }
    public void PlayerDeath(Enumerators.Screen_Types screenType)
    {
        // The dead flag is set first, because fillSpawnQueues, SpawnMobs and
        // GetNumberActiveGameAreas all skip screens by this flag alone.
        Current_ScreenConfiguration[(int)screenType].ScreenDead = true;
        cleanSpawnQueue(screenType);
        cleanGameArea(screenType);
    }
    public void MobDeath(Enumerators.Screen_Types screenType)
    {
        // Only increments the screen's tally; nothing else in this class reads it.
        Current_ScreenConfiguration[(int)screenType].MobKillCount += 1;
    }

    void Update()
    {
        // Filling comes before spawning because filling leaves every live queue with at least 20
        // entries, so the Dequeue in SpawnMobs never meets an empty queue.
        fillSpawnQueues();
        SpawnMobs();
    }
    void fillSpawnQueues()
    {
        // The refill only triggers when some live queue drops below 20, then tops up until none is
        // below 50, so this work happens in bursts rather than every frame.
        if (checkSpawnQueuesBellowLimit(20))
        {
            lock (Current_ScreenConfiguration)
            {
                MobSpawnInfo mobSpawnInfo = null;
                while (checkSpawnQueuesBellowLimit(50))
                {
                    // Each pass clones one MobSpawnInfo per live screen, tagged with that screen,
                    // so every queue grows by one per pass. With queues of 19 and 50, 31 passes
                    // leave them at 50 and 81, so queues can exceed 50.
                    mobSpawnInfo = new MobSpawnInfo();
                    for (int i = 0; i < CFG_Number_Of_Screens; i++)
                    {
                        if (!Current_ScreenConfiguration[i].ScreenDead)
                            Current_ScreenConfiguration[i].SpawnQueue.Enqueue(mobSpawnInfo.Clone((Enumerators.Screen_Types)i));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Dead screens are ignored, so with no live screens this returns false and no refill starts.
    /// </summary>
    bool checkSpawnQueuesBellowLimit(int minSize)
    {
        for (int i = 0; i < CFG_Number_Of_Screens; i++)
        {
            if (!Current_ScreenConfiguration[i].ScreenDead && Current_ScreenConfiguration[i].SpawnQueue.Count < minSize)
                return true;
        }

        return false;
    }
    void cleanSpawnQueue(Enumerators.Screen_Types screenType)
    {
        Current_ScreenConfiguration[(int)screenType].SpawnQueue.Clear();
    }
    void cleanGameArea(Enumerators.Screen_Types screenType)
    {
        GameObject gameObject = GetSpawnOrigin(screenType);
        if (gameObject != null)
        {
            // Unity's Destroy is deferred to the end of the frame, so children stay in place while
            // the loop runs and the indexes stay valid. DetachChildren then unparents them at
            // once, and childCount drops to zero.
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                Destroy(gameObject.transform.GetChild(i).gameObject);
            }
            gameObject.transform.DetachChildren();
        }
    }

    /// <summary>
    /// Maps a screen to its current player slot; None falls to the default branch and returns slot
    /// 0.
    /// </summary>
    public GameObject GetPlayer(Enumerators.Screen_Types screenType)
    {
        switch (screenType)
        {
            case Enumerators.Screen_Types.TopLeft:
                return CFG_Player_0;
            case Enumerators.Screen_Types.TopRight:
                return CFG_Player_1;
            case Enumerators.Screen_Types.BottomLeft:
                return CFG_Player_2;
            case Enumerators.Screen_Types.BottomRight:
                return CFG_Player_3;
            default:
                return CFG_Player_0;
        }
    }
    /// <summary>
    /// Maps a screen to its spawn origin; None falls to the default branch and returns area 0.
    /// </summary>
    public GameObject GetSpawnOrigin(Enumerators.Screen_Types screenType)
    {
        switch (screenType)
        {
            case Enumerators.Screen_Types.TopLeft:
                return CFG_GameArea_0_SpawnOrigin;
            case Enumerators.Screen_Types.TopRight:
                return CFG_GameArea_1_SpawnOrigin;
            case Enumerators.Screen_Types.BottomLeft:
                return CFG_GameArea_2_SpawnOrigin;
            case Enumerators.Screen_Types.BottomRight:
                return CFG_GameArea_3_SpawnOrigin;
            default:
                return CFG_GameArea_0_SpawnOrigin;
        }
    }
    /// <summary>
    /// Any other mob type falls back to the first enemy prefab.
    /// </summary>
    public GameObject GetMobPrefab(Enumerators.Mob_Types mobType)
    {
        switch (mobType)
        {
            case Enumerators.Mob_Types.Cube:
                return CFG_Enemy_0_Prefab;
            case Enumerators.Mob_Types.Sphere:
                return CFG_Enemy_1_Prefab;
        }

        return CFG_Enemy_0_Prefab;
    }
    /// <summary>
    /// It compares against the current slot fields, so after swaps it reports the screen the object
    /// now occupies; an unknown object gets TopLeft.
    /// </summary>
    public Enumerators.Screen_Types GetPlayerScreen(GameObject player) // Get player screen code.
    {
        if (CFG_Player_0 == player)
            return Enumerators.Screen_Types.TopLeft;
        else if (CFG_Player_1 == player)
            return Enumerators.Screen_Types.TopRight;
        else if (CFG_Player_2 == player)
            return Enumerators.Screen_Types.BottomLeft;
        else if (CFG_Player_3 == player)
            return Enumerators.Screen_Types.BottomRight;
        else
            return Enumerators.Screen_Types.TopLeft;
    }
    /// <summary>
    /// Counts the screens not flagged dead among the first CFG_Number_Of_Screens entries.
    /// </summary>
    public int GetNumberActiveGameAreas()
    {
        int activeGameAreas = 0;
        for (int i = 0; i < CFG_Number_Of_Screens; i++)
        {
            if (!Current_ScreenConfiguration[i].ScreenDead)
                activeGameAreas++;
        }

        return activeGameAreas;
    }

    #region Mob Functions
    public void SpawnMobs() //Spawn mobs based on Spawn Queue
    {
        // Any exception ends this pass. Only its message is logged, and screens later in the order
        // wait until the next frame.
        try
        {
            for (int screenType = 0; screenType < CFG_Number_Of_Screens; screenType++)
            {
                // A screen is due once Time.time passes NextSpawnTime, and each due screen gets at
                // most one mob per frame.
                if (!Current_ScreenConfiguration[screenType].ScreenDead && Current_ScreenConfiguration[screenType].NextSpawnTime < Time.time)
                {
                    // The clock restarts from the actual spawn time, so a late spawn shifts later
                    // ones: with SpawnRate 1, a spawn at 1.02 makes the next one due after 2.02.
                    Current_ScreenConfiguration[screenType].LastSpawnTime = Time.time;
                    MobSpawnInfo mobSpawnInfo = Current_ScreenConfiguration[screenType].SpawnQueue.Dequeue();
                    GameObject mobSpawnOrigin = GetSpawnOrigin((Enumerators.Screen_Types)screenType);
                    // The angle is in degrees. Sin gives x and cos gives z, so angle 0 with radius
                    // 125 lands at origin + (0, 0, 125), and angle 90 lands at origin + (125, 0,
                    // 0).
                    Vector3 mobRandomSpawn = new Vector3(Mathf.Sin(mobSpawnInfo.SpawnAngle * Mathf.Deg2Rad), 0, Mathf.Cos(mobSpawnInfo.SpawnAngle * Mathf.Deg2Rad)) * CFG_MobSpawnRadius + mobSpawnOrigin.transform.position;
                    GameObject newMobObject = Instantiate(GetMobPrefab(mobSpawnInfo.MobType), mobRandomSpawn, Quaternion.identity);
                    // Parenting under the origin is what lets cleanGameArea find and remove this
                    // screen's mobs.
                    newMobObject.transform.parent = mobSpawnOrigin.transform;
                    newMobObject.GetComponent<Mob>().SetMobConfig(mobSpawnInfo.MobType, (Enumerators.Screen_Types)screenType);
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }
    #endregion

    /// <summary>
    /// The check for two live areas keeps the sampling loop below from spinning forever when only
    /// the caller's screen is alive.
    /// </summary>
    public void SwapPlayers(GameObject player)
    {
        if (GetNumberActiveGameAreas() > 1)
        {
            //Randomize a new player controller
            Enumerators.Screen_Types playerScreen = GetPlayerScreen(player);
            Enumerators.Screen_Types newPlayerScreen = playerScreen;
            while (playerScreen == newPlayerScreen)
            {
                // Integer Random.Range excludes its upper bound, giving indexes 0 to
                // CFG_Number_Of_Screens - 1. A dead or unchanged pick is reset to the caller's
                // screen, which forces a retry.
                newPlayerScreen = (Enumerators.Screen_Types)UnityEngine.Random.Range(0, CFG_Number_Of_Screens);
                if (Current_ScreenConfiguration[(int)newPlayerScreen].ScreenDead)
                    newPlayerScreen = playerScreen;
            }

            // The partner is read before either switch overwrites the slot fields.
            GameObject newPlayerObject = GetPlayer(newPlayerScreen);
            FollowTarget newPlayerObjectCameraFollow = null;
            FollowTarget playerObjectCameraFollow = null;

            //Set new controllers
            switch (playerScreen)
            {
                case Enumerators.Screen_Types.TopLeft:
                    CFG_Player_0 = newPlayerObject;
                    playerObjectCameraFollow = CFG_Camera_GameArea_0.GetComponent<FollowTarget>();
                    break;
                case Enumerators.Screen_Types.TopRight:
                    CFG_Player_1 = newPlayerObject;
                    playerObjectCameraFollow = CFG_Camera_GameArea_1.GetComponent<FollowTarget>();
                    break;
                case Enumerators.Screen_Types.BottomLeft:
                    CFG_Player_2 = newPlayerObject;
                    playerObjectCameraFollow = CFG_Camera_GameArea_2.GetComponent<FollowTarget>();
                    break;
                case Enumerators.Screen_Types.BottomRight:
                    CFG_Player_3 = newPlayerObject;
                    playerObjectCameraFollow = CFG_Camera_GameArea_3.GetComponent<FollowTarget>();
                    break;
            }
            switch (newPlayerScreen)
            {
                case Enumerators.Screen_Types.TopLeft:
                    CFG_Player_0 = player;
                    newPlayerObjectCameraFollow = CFG_Camera_GameArea_0.GetComponent<FollowTarget>();
                    break;
                case Enumerators.Screen_Types.TopRight:
                    CFG_Player_1 = player;
                    newPlayerObjectCameraFollow = CFG_Camera_GameArea_1.GetComponent<FollowTarget>();
                    break;
                case Enumerators.Screen_Types.BottomLeft:
                    CFG_Player_2 = player;
                    newPlayerObjectCameraFollow = CFG_Camera_GameArea_2.GetComponent<FollowTarget>();
                    break;
                case Enumerators.Screen_Types.BottomRight:
                    CFG_Player_3 = player;
                    newPlayerObjectCameraFollow = CFG_Camera_GameArea_3.GetComponent<FollowTarget>();
                    break;
            }

            //Exchange positions
            Vector3 playerPosition = player.transform.position;
            // Swapping world positions moves each object into the other's game area to match the
            // swapped slots.
            player.transform.position = newPlayerObject.transform.position;
            newPlayerObject.transform.position = playerPosition;

            //Exchange Camera
            playerObjectCameraFollow.target = newPlayerObject.transform;
            // Each camera now follows the object that just moved into its area.
            newPlayerObjectCameraFollow.target = player.transform;
        }
    }
}

/// <summary>
/// Holds one screen's mutable state; GameManager reads the dead flag, queue and spawn timing.
/// </summary>
public class ScreenCFG
{
    float visionRadius;
    int mobKillCount;
    Queue<MobSpawnInfo> spawnQueue;
    float mobSpeed;
    float spawnRate;
    /// <summary>
    /// Not set by the constructor, so it starts at 0.
    /// </summary>
    float lastSpawnTime;
    bool screenDead;

    public ScreenCFG(float visionRadius,float mobSpeed, float spawnRate)
    {
        VisionRadius = visionRadius;
        MobKillCount = 0;
        SpawnQueue = new Queue<MobSpawnInfo>();
        MobSpeed = mobSpeed;
        SpawnRate = spawnRate;
        ScreenDead = false;
    }


    public float VisionRadius { get => visionRadius; set => visionRadius = value; }
    public int MobKillCount { get => mobKillCount; set => mobKillCount = value; }
    public Queue<MobSpawnInfo> SpawnQueue { get => spawnQueue; set => spawnQueue = value; }
    public float MobSpeed { get => mobSpeed; set => mobSpeed = value; }
    public float SpawnRate { get => spawnRate; set => spawnRate = value; }
    public float LastSpawnTime { get => lastSpawnTime; set => lastSpawnTime = value; }
    /// <summary>
    /// Derived on each read: a LastSpawnTime of 4 with a SpawnRate of 1 gives 5.
    /// </summary>
    public float NextSpawnTime { get { return LastSpawnTime + SpawnRate; } }
    public bool ScreenDead { get => screenDead; set => screenDead = value; }
}

public static class Enumerators
{
    /// <summary>
    /// Values 0 to 3 index Current_ScreenConfiguration and pick the player, camera and spawn-origin
    /// slots.
    /// </summary>
    public enum Screen_Types
    {
        /// <summary>
        /// As an index into Current_ScreenConfiguration, -1 is out of range; the getter methods map
        /// it to slot 0 instead.
        /// </summary>
        None = -1,
        TopLeft = 0,
        TopRight = 1,
        BottomLeft = 2,
        BottomRight = 3
    }
    /// <summary>
    /// GetMobPrefab maps Cube to the first enemy prefab and Sphere to the second.
    /// </summary>
    public enum Mob_Types
    {
        Cube = 0,
        Sphere = 1
    }
}
