using UnityEngine;

/// <summary>
/// A player's avatar. ResetGame flags the players of unused screens dead.
/// </summary>
public class Player : MonoBehaviour
{
    bool isPlayerDead;

    public bool IsPlayerDead { get => isPlayerDead; set => isPlayerDead = value; }
}
