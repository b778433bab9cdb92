using System;
using GameNetcodeStuff;
using UnityEngine;
namespace CruiserDisconnectFix.Example;
/// <summary>
/// Plays the host's part: loads the plugin as the loader does, builds a round with a client
/// seated as the Cruiser's driver as the game does, and disconnects a client as the network does.
/// </summary>
internal static class Program
{
    static void Main(string[] args)
    {
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();

        SeatedRound seated = SeatedRound.Build(ownerClientId: 5);
        ulong clientId = args.Length > 0 ? ulong.Parse(args[0]) : seated.Client.OwnerClientId;
        seated.Round.OnClientDisconnect(clientId);
    }
}

/// <summary>
/// A round with the host in slot 0 and a client in slot 1, seated as the driver of a Cruiser with
/// a driver and a passenger seat.
/// </summary>
internal sealed record SeatedRound(
    StartOfRound Round,
    PlayerControllerB Client,
    VehicleController Vehicle,
    InteractTrigger DriverSeat)
{
    internal static SeatedRound Build(ulong ownerClientId)
    {
        StartOfRound round = new GameObject("StartOfRound").AddComponent<StartOfRound>();
        round.notSpawnedPosition = new GameObject("NotSpawnedPosition").transform;
        round.notSpawnedPosition.position = new Vector3(0f, -500f, 0f);

        PlayerControllerB host = AddPlayer("Host", 0, 0);
        PlayerControllerB client = AddPlayer("Client", ownerClientId, 1);
        round.allPlayerScripts = new[] { host, client };

        VehicleController vehicle = new GameObject("Cruiser").AddComponent<VehicleController>();
        vehicle.transform.position = new Vector3(40f, 0f, 12f);
        InteractTrigger driverSeat = AddSeat(vehicle, "DriverSeatTrigger");
        AddSeat(vehicle, "PassengerSeatTrigger");

        client.transform.SetParent(vehicle.transform, true);
        client.transform.position = vehicle.transform.position;
        vehicle.currentDriver = client;
        driverSeat.lockedPlayer = client.transform;
        driverSeat.interactable = false;
        client.currentTriggerInAnimationWith = driverSeat;
        client.inVehicleAnimation = true;
        client.inSpecialInteractAnimation = true;
        return new SeatedRound(round, client, vehicle, driverSeat);
    }

    internal static PlayerControllerB AddPlayer(string name, ulong ownerClientId, ulong playerClientId)
    {
        PlayerControllerB player = new GameObject(name).AddComponent<PlayerControllerB>();
        player.playerUsername = name;
        player.OwnerClientId = ownerClientId;
        player.playerClientId = playerClientId;
        return player;
    }

    internal static InteractTrigger AddSeat(VehicleController vehicle, string name)
    {
        InteractTrigger seat = new GameObject(name).AddComponent<InteractTrigger>();
        seat.transform.SetParent(vehicle.transform, false);
        return seat;
    }
}
