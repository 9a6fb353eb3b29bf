/*
 * Checks GameManager through the example's Scene. Each test builds a fresh scene with Scene.Build,
 * which resets Time.time to 0 and calls Start. It then steps frames or calls GameManager's public
 * methods directly, and inspects the cameras, players, spawn origins and
 * Current_ScreenConfiguration. Spawned mobs are children of their area's spawn origin, so
 * childCount counts them. A destroyed mob compares equal to null only after the next Step, because
 * Scene.Step ends the stub engine's frame.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Utility;
using Xunit;

/// <summary>
/// Each test builds its scene and steps frames through the example's Scene. The engine's time and
/// Singleton are static, so the tests of this one class run one after another.
/// </summary>
public class GameManagerTests
{
    /// <summary>
    /// Ordered so that index i matches the CFG_..._i fields and Current_ScreenConfiguration[i];
    /// LookUpsMapEachAreaAndFallBackToAreaZero checks that pairing.
    /// </summary>
    static readonly Enumerators.Screen_Types[] screens = { Enumerators.Screen_Types.TopLeft, Enumerators.Screen_Types.TopRight, Enumerators.Screen_Types.BottomLeft, Enumerators.Screen_Types.BottomRight };

    static Camera[] Cameras(GameManager manager) => new[] { manager.CFG_Camera_GameArea_0, manager.CFG_Camera_GameArea_1, manager.CFG_Camera_GameArea_2, manager.CFG_Camera_GameArea_3 };
    static GameObject[] Players(GameManager manager) => new[] { manager.CFG_Player_0, manager.CFG_Player_1, manager.CFG_Player_2, manager.CFG_Player_3 };
    static GameObject[] SpawnOrigins(GameManager manager) => new[] { manager.CFG_GameArea_0_SpawnOrigin, manager.CFG_GameArea_1_SpawnOrigin, manager.CFG_GameArea_2_SpawnOrigin, manager.CFG_GameArea_3_SpawnOrigin };

    static void AssertView(Camera camera, float x, float y, float width, float height, float size)
    {
        // One tuple compare reports the whole view on failure; equality is exact, with no
        // tolerance.
        Assert.Equal((x, y, width, height, size), (camera.rect.x, camera.rect.y, camera.rect.width, camera.rect.height, camera.orthographicSize));
        Assert.True(camera.enabled);
    }

    [Fact]
    public void StartLaysOutTheScreensForEachCount()
    {
        GameManager manager = Scene.Build(4);
        Assert.Same(manager, GameManager.Singleton);
        Camera[] cameras = Cameras(manager);
        // With four screens each camera gets a quarter of the viewport, whose origin is the bottom
        // left, so the top screens start at y 0.5.
        AssertView(cameras[0], 0, 0.5f, 0.5f, 0.5f, 15);
        AssertView(cameras[1], 0.5f, 0.5f, 0.5f, 0.5f, 15);
        AssertView(cameras[2], 0, 0, 0.5f, 0.5f, 15);
        AssertView(cameras[3], 0.5f, 0, 0.5f, 0.5f, 15);
        Assert.Equal(4, manager.Current_ScreenConfiguration.Count);
        Assert.All(manager.Current_ScreenConfiguration, screenCFG => Assert.Equal((manager.CFG_Default_Screen_VisionRadius, manager.CFG_Default_Screen_MobSpeed, manager.CFG_Default_Screen_SpawnRate, 0, false), (screenCFG.VisionRadius, screenCFG.MobSpeed, screenCFG.SpawnRate, screenCFG.MobKillCount, screenCFG.ScreenDead)));
        Assert.All(Players(manager), player => Assert.False(player.GetComponent<Player>().IsPlayerDead));

        // A second Build replaces the scene; with three screens the fourth camera is expected
        // disabled and the fourth player flagged dead.
        manager = Scene.Build(3);
        cameras = Cameras(manager);
        AssertView(cameras[2], 0, 0, 0.5f, 0.5f, 15);
        Assert.False(cameras[3].enabled);
        Assert.Equal(new[] { false, false, false, true }, Players(manager).Select(player => player.GetComponent<Player>().IsPlayerDead));
        Assert.Equal(3, manager.Current_ScreenConfiguration.Count);

        manager = Scene.Build(2);
        cameras = Cameras(manager);
        // With two screens the halves are full height and the orthographic size doubles from 15 to
        // 30.
        AssertView(cameras[0], 0, 0, 0.5f, 1, 30);
        AssertView(cameras[1], 0.5f, 0, 0.5f, 1, 30);
        Assert.False(cameras[2].enabled || cameras[3].enabled);
        Assert.Equal(new[] { false, false, true, true }, Players(manager).Select(player => player.GetComponent<Player>().IsPlayerDead));
        Assert.Equal(2, manager.Current_ScreenConfiguration.Count);
    }

    [Fact]
    public void UpdateSpawnsMirroredWavesAtTheSpawnRadius()
    {
        GameManager manager = Scene.Build(4);
        // One frame per 1/60 s: 0.5 s is about 30 frames with no mob yet, and the further 0.6 s
        // brings Time.time to about 1.1 s, by which one mob per area is expected.
        Scene.Run(manager, 0.5f);
        Assert.All(SpawnOrigins(manager), origin => Assert.Equal(0, origin.transform.childCount));

        Scene.Run(manager, 0.6f);
        GameObject[] origins = SpawnOrigins(manager);
        Vector3[] offsets = new Vector3[4];
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(1, origins[i].transform.childCount);
            GameObject mobObject = origins[i].transform.GetChild(0).gameObject;
            Mob mob = mobObject.GetComponent<Mob>();
            Assert.Equal(screens[i], mob.ScreenType);
            Assert.Equal(manager.GetMobPrefab(mob.MobType).name, mobObject.name);
            offsets[i] = mobObject.transform.position - origins[i].transform.position;
            // Only x and z enter the distance, so the spawn circle lies in the horizontal plane.
            Assert.Equal(manager.CFG_MobSpawnRadius, Math.Sqrt(offsets[i].x * offsets[i].x + offsets[i].z * offsets[i].z), 3);
            Assert.Equal(origins[0].transform.GetChild(0).GetComponent<Mob>().MobType, mob.MobType);
        }
        // Offsets are compared as F2 strings because the origins sit up to x 3000, where
        // subtracting float positions can differ in the low bits; equal offsets mean every area
        // got the same angle.
        Assert.All(offsets, offset => Assert.Equal(offsets[0].ToString(), offset.ToString()));
        Assert.All(manager.Current_ScreenConfiguration, screenCFG => Assert.Equal(49, screenCFG.SpawnQueue.Count));
    }

    [Fact]
    public void QueuesAreRefilledToFiftyOnceOneFallsBelowTwenty()
    {
        GameManager manager = Scene.Build(2);
        Scene.Step(manager);
        Assert.All(manager.Current_ScreenConfiguration, screenCFG => Assert.Equal(50, screenCFG.SpawnQueue.Count));

        var firstQueue = manager.Current_ScreenConfiguration[0].SpawnQueue;
        // At exactly 20 the next Step is expected to add nothing.
        while (firstQueue.Count > 20)
            firstQueue.Dequeue();
        Scene.Step(manager);
        Assert.Equal(20, firstQueue.Count);

        firstQueue.Dequeue();
        Scene.Step(manager);
        // At 19 a refill is expected, and the same 31 entries go to both queues: 19 + 31 = 50 for
        // the drained one, 50 + 31 = 81 for the other.
        Assert.Equal(new[] { 50, 81 }, manager.Current_ScreenConfiguration.Select(screenCFG => screenCFG.SpawnQueue.Count));
    }

    [Fact]
    public void SpawnMobsOnAnEmptyQueueLogsAndDoesNotThrow()
    {
        GameManager manager = Scene.Build(2);
        // No Step has run, so the spawn queues are still empty; Console is redirected because the
        // stub's Debug.Log writes there.
        Time.time = 2;
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            manager.SpawnMobs();
        }
        finally
        {
            // Restored in finally so a throw cannot leave later output redirected.
            Console.SetOut(console);
        }
        Assert.NotEmpty(log.ToString());
        Assert.Equal(0, manager.CFG_GameArea_0_SpawnOrigin.transform.childCount);
    }

    [Fact]
    public void PlayerDeathClearsItsScreenWhileTheOthersGoOn()
    {
        GameManager manager = Scene.Build(4);
        // About 2.5 s of frames is expected to give two waves, hence two mobs under area 1's
        // origin.
        Scene.Run(manager, 2.5f);
        Transform origin = manager.CFG_GameArea_1_SpawnOrigin.transform;
        GameObject[] mobs = Enumerable.Range(0, origin.childCount).Select(i => origin.GetChild(i).gameObject).ToArray();
        Assert.Equal(2, mobs.Length);

        manager.PlayerDeath(manager.CFG_Player_1);
        ScreenCFG screenCFG = manager.Current_ScreenConfiguration[1];
        Assert.True(screenCFG.ScreenDead);
        Assert.Empty(screenCFG.SpawnQueue);
        // The mobs leave the origin at once but are not destroyed yet: the stub destroys pending
        // objects only in EndFrame, which Scene.Step calls.
        Assert.Equal(0, origin.childCount);
        Assert.All(mobs, mob => Assert.Null(mob.transform.parent));
        Assert.Equal(3, manager.GetNumberActiveGameAreas());

        Scene.Run(manager, 2);
        // Uses == rather than Assert.Null, since the objects still exist and only the stub's
        // overloaded == reports destroyed ones as null.
        Assert.All(mobs, mob => Assert.True(mob == null));
        Assert.Equal(0, origin.childCount);
        Assert.Equal(4, manager.CFG_GameArea_0_SpawnOrigin.transform.childCount);

        // An object that is no player is expected to kill screen 0, the same fallback
        // GetPlayerScreen gives for null.
        manager.PlayerDeath(new GameObject("Not a player"));
        Assert.True(manager.Current_ScreenConfiguration[0].ScreenDead);
        Assert.False(manager.Current_ScreenConfiguration[2].ScreenDead);

        // Reading index 1 after Build(1) needs Current_ScreenConfiguration to hold at least two
        // entries.
        manager = Scene.Build(1);
        manager.PlayerDeath(manager.CFG_Player_1);
        Assert.True(manager.Current_ScreenConfiguration[1].ScreenDead);
    }

    [Fact]
    public void MobDeathCountsForItsScreenAlone()
    {
        GameManager manager = Scene.Build(4);
        manager.MobDeath(Enumerators.Screen_Types.BottomLeft);
        Assert.Equal(new[] { 0, 0, 1, 0 }, manager.Current_ScreenConfiguration.Select(screenCFG => screenCFG.MobKillCount));
        Assert.Throws<ArgumentOutOfRangeException>(() => manager.MobDeath(Enumerators.Screen_Types.None));
    }

    [Fact]
    public void SwapPlayersExchangesSlotsPositionsAndCameraTargets()
    {
        GameManager manager = Scene.Build(2);
        GameObject first = manager.CFG_Player_0;
        GameObject second = manager.CFG_Player_1;
        Vector3 firstPosition = first.transform.position;
        Vector3 secondPosition = second.transform.position;

        // In a two-screen game, passing the first player exchanges it with the second: slot
        // fields, positions and camera targets all swap.
        manager.SwapPlayers(first);
        Assert.Same(second, manager.CFG_Player_0);
        Assert.Same(first, manager.CFG_Player_1);
        Assert.Equal(secondPosition, first.transform.position);
        Assert.Equal(firstPosition, second.transform.position);
        Assert.Same(second.transform, manager.CFG_Camera_GameArea_0.GetComponent<FollowTarget>().target);
        Assert.Same(first.transform, manager.CFG_Camera_GameArea_1.GetComponent<FollowTarget>().target);

        // With TopRight dead, the swap is expected to change nothing.
        manager.PlayerDeath(Enumerators.Screen_Types.TopRight);
        manager.SwapPlayers(second);
        Assert.Same(second, manager.CFG_Player_0);
        Assert.Same(first, manager.CFG_Player_1);
        Assert.Equal(secondPosition, first.transform.position);
    }

    [Fact]
    public void LookUpsMapEachAreaAndFallBackToAreaZero()
    {
        GameManager manager = Scene.Build(4);
        GameObject[] players = Players(manager);
        GameObject[] origins = SpawnOrigins(manager);
        for (int i = 0; i < 4; i++)
        {
            Assert.Same(players[i], manager.GetPlayer(screens[i]));
            Assert.Same(origins[i], manager.GetSpawnOrigin(screens[i]));
            Assert.Equal(screens[i], manager.GetPlayerScreen(players[i]));
        }
        foreach (Enumerators.Screen_Types unknown in new[] { Enumerators.Screen_Types.None, (Enumerators.Screen_Types)7 })
        {
            // None and the cast value 7 are both expected to give area 0's objects.
            Assert.Same(players[0], manager.GetPlayer(unknown));
            Assert.Same(origins[0], manager.GetSpawnOrigin(unknown));
        }
        Assert.Equal(Enumerators.Screen_Types.TopLeft, manager.GetPlayerScreen(null));
        Assert.Same(manager.CFG_Enemy_0_Prefab, manager.GetMobPrefab(Enumerators.Mob_Types.Cube));
        Assert.Same(manager.CFG_Enemy_1_Prefab, manager.GetMobPrefab(Enumerators.Mob_Types.Sphere));
        Assert.Same(manager.CFG_Enemy_0_Prefab, manager.GetMobPrefab((Enumerators.Mob_Types)5));

        manager.PlayerDeath(Enumerators.Screen_Types.BottomRight);
        Assert.Equal(3, manager.GetNumberActiveGameAreas());
    }
}
