using UnityEngine;

/// <summary>
/// An enemy spawned by GameManager.SpawnMobs, which tells it its type and the screen it belongs to.
/// </summary>
public class Mob : MonoBehaviour
{
    Enumerators.Mob_Types mobType;
    Enumerators.Screen_Types screenType;

    public Enumerators.Mob_Types MobType { get => mobType; set => mobType = value; }
    public Enumerators.Screen_Types ScreenType { get => screenType; set => screenType = value; }

    public void SetMobConfig(Enumerators.Mob_Types mobType, Enumerators.Screen_Types screenType)
    {
        MobType = mobType;
        ScreenType = screenType;
    }
}
