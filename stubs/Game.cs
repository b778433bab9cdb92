// Stand-in for the game's round, vehicle and interact trigger: the fields the plugin reads or
// writes, and plain methods that print one line naming themselves and their arguments.
using System;
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using UnityEngine;

public class StartOfRound : MonoBehaviour
{
    public static StartOfRound Instance;
    public PlayerControllerB[] allPlayerScripts;
    public Transform notSpawnedPosition;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>The game's handler for a client that leaves. Not inlined, so a patch on it holds.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnClientDisconnect(ulong clientId) =>
        Console.WriteLine($"Game: StartOfRound.OnClientDisconnect({clientId})");
}

public class VehicleController : MonoBehaviour
{
    public PlayerControllerB currentDriver;
    public bool ignitionStarted;

    public void LoseControlOfVehicle() =>
        Console.WriteLine("Game: VehicleController.LoseControlOfVehicle()");

    public void CancelPlayerInControlOfVehicleClientRpc(int playerId) =>
        Console.WriteLine($"Game: VehicleController.CancelPlayerInControlOfVehicleClientRpc({playerId})");

    public void RemovePlayerControlOfVehicleClientRpc(int playerId, bool setIgnition) =>
        Console.WriteLine($"Game: VehicleController.RemovePlayerControlOfVehicleClientRpc({playerId}, {setIgnition})");
}

public class InteractTrigger : MonoBehaviour
{
    public Transform lockedPlayer;
    public bool interactable = true;
    public bool isPlayingSpecialAnimation;

    public void StopSpecialAnimation() =>
        Console.WriteLine($"Game: InteractTrigger.StopSpecialAnimation() on {name}");

    public void StopUsingClientRpc(int playerId) =>
        Console.WriteLine($"Game: InteractTrigger.StopUsingClientRpc({playerId}) on {name}");
}
