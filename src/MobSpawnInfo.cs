using System;

/// <summary>
/// One queued spawn: the angle in degrees around the screen's spawn origin and the mob type.
/// </summary>
public class MobSpawnInfo
{
    float spawnAngle;
    Enumerators.Mob_Types mobType;
    Enumerators.Screen_Types screenType;

    /// <summary>
    /// Rolls a random angle from 0 to 360 degrees and a random mob type.
    /// </summary>
    public MobSpawnInfo()
    {
        SpawnAngle = UnityEngine.Random.Range(0f, 360f);
        MobType = (Enumerators.Mob_Types)UnityEngine.Random.Range(0, Enum.GetValues(typeof(Enumerators.Mob_Types)).Length);
        ScreenType = Enumerators.Screen_Types.None;
    }

    public float SpawnAngle { get => spawnAngle; set => spawnAngle = value; }
    public Enumerators.Mob_Types MobType { get => mobType; set => mobType = value; }
    public Enumerators.Screen_Types ScreenType { get => screenType; set => screenType = value; }

    /// <summary>
    /// A copy with the same angle and type for the given screen, so that waves can be mirrored.
    /// </summary>
    public MobSpawnInfo Clone(Enumerators.Screen_Types screenType)
    {
        MobSpawnInfo clone = (MobSpawnInfo)MemberwiseClone();
        clone.ScreenType = screenType;
        return clone;
    }
}
