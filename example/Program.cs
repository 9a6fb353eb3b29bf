// The example: does the engine's part for GameManager. It builds the scene, calls Start once and
// Update each frame, then prints what GameManager computed.
using System;
using System.Reflection;
using UnityEngine;
using UnityStandardAssets.Utility;

/// <summary>
/// The scene and the frame step, shared by Program and the tests.
/// </summary>
public static class Scene
{
    const float FrameTime = 1f / 60;

    /// <summary>
    /// Builds the objects GameManager's CFG_ fields point at, sets those fields by name as the
    /// engine does when it loads a scene, and calls Start.
    /// </summary>
    public static GameManager Build(int numberOfScreens)
    {
        Time.time = 0;
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.CFG_Number_Of_Screens = numberOfScreens;
        for (int i = 0; i < 4; i++)
        {
            GameObject player = new GameObject("Player " + i);
            player.AddComponent<Player>();
            GameObject spawnOrigin = new GameObject("Spawn origin " + i);
            // 1000 apart, so areas of radius CFG_MobSpawnRadius do not overlap.
            spawnOrigin.transform.position = new Vector3(1000 * i, 0, 0);
            player.transform.position = spawnOrigin.transform.position;
            Camera camera = new GameObject("Camera " + i).AddComponent<Camera>();
            camera.gameObject.AddComponent<FollowTarget>().target = player.transform;
            SetField(manager, "CFG_Player_" + i, player);
            SetField(manager, "CFG_GameArea_" + i + "_SpawnOrigin", spawnOrigin);
            SetField(manager, "CFG_Camera_GameArea_" + i, camera);
        }
        manager.CFG_Enemy_0_Prefab = new GameObject("Cube");
        manager.CFG_Enemy_0_Prefab.AddComponent<Mob>();
        manager.CFG_Enemy_1_Prefab = new GameObject("Sphere");
        manager.CFG_Enemy_1_Prefab.AddComponent<Mob>();
        Call(manager, "Start");
        return manager;
    }

    /// <summary>
    /// One frame: advances Time.time, calls Update, then ends the frame.
    /// </summary>
    public static void Step(GameManager manager)
    {
        Time.time += FrameTime;
        Call(manager, "Update");
        UnityEngine.Object.EndFrame();
    }

    /// <summary>
    /// Steps frames for the given number of seconds.
    /// </summary>
    public static void Run(GameManager manager, float seconds)
    {
        for (int frame = 0; frame < seconds / FrameTime; frame++)
            Step(manager);
    }

    static void SetField(GameManager manager, string name, object value)
    {
        typeof(GameManager).GetField(name).SetValue(manager, value);
    }

    static void Call(GameManager manager, string name)
    {
        typeof(GameManager).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager, null);
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        int numberOfScreens = args.Length > 0 ? int.Parse(args[0]) : 4;
        float seconds = args.Length > 1 ? float.Parse(args[1]) : 10;
        GameManager manager = Scene.Build(numberOfScreens);
        Scene.Run(manager, seconds);

        Camera[] cameras = { manager.CFG_Camera_GameArea_0, manager.CFG_Camera_GameArea_1, manager.CFG_Camera_GameArea_2, manager.CFG_Camera_GameArea_3 };
        for (int i = 0; i < 4; i++)
        {
            Enumerators.Screen_Types screen = (Enumerators.Screen_Types)i;
            Rect rect = cameras[i].rect;
            Console.WriteLine($"{screen}: camera rect ({rect.x}, {rect.y}, {rect.width}, {rect.height}) size {cameras[i].orthographicSize} enabled {cameras[i].enabled}; player dead {manager.GetPlayer(screen).GetComponent<Player>().IsPlayerDead}");
            if (i >= manager.Current_ScreenConfiguration.Count)
                continue;
            Transform spawnOrigin = manager.GetSpawnOrigin(screen).transform;
            string newest = spawnOrigin.childCount > 0 ? (spawnOrigin.GetChild(spawnOrigin.childCount - 1).position - spawnOrigin.position).ToString() : "none";
            ScreenCFG screenCFG = manager.Current_ScreenConfiguration[i];
            Console.WriteLine($"    mobs {spawnOrigin.childCount}, newest offset {newest}, spawn queue {screenCFG.SpawnQueue.Count}, kills {screenCFG.MobKillCount}");
        }
        Console.WriteLine($"Active game areas: {manager.GetNumberActiveGameAreas()}");
    }
}
