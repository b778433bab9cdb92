/*
 * Unit tests pin down each helper that the disconnect patch rests on: resolving a player from a
 * client id, the numeric comparison behind that lookup, finding the vehicle tied to a player, the
 * one-time network release during repair, and the storage move when no not-spawned position
 * exists. Each test builds its own small scene objects instead of going through the disconnect
 * handler.
 */
using CruiserDisconnectFix.Example;
using GameNetcodeStuff;
using UnityEngine;
using Xunit;
namespace CruiserDisconnectFix.Tests;
/// <summary>The rules that the disconnect repair rests on.</summary>
public class RuleTests
{
    [Fact]
    public void Resolve_TriesOwnerClientIdInEverySlotBeforeClientFields()
    {
        StartOfRound round = new GameObject("StartOfRound").AddComponent<StartOfRound>();
        PlayerControllerB byField = SeatedRound.AddPlayer("ByField", 301, 201);
        PlayerControllerB byOwner = SeatedRound.AddPlayer("ByOwner", 201, 1);
        round.allPlayerScripts = new[] { byField, byOwner };

        // ByField sits first and also carries 201, yet ByOwner in slot 1 is returned, showing
        // every slot is tried by owner client id before any client field.
        Assert.Same(byOwner, PlayerResolver.Resolve(round, 201, out int slot));
        Assert.Equal(1, slot);
        // 1 appears only in ByOwner's other field, so this match comes from the field pass; slot
        // is still the array index 1.
        Assert.Same(byOwner, PlayerResolver.Resolve(round, 1, out slot));
        Assert.Equal(1, slot);
        Assert.Null(PlayerResolver.Resolve(round, 999, out slot));
        // A miss returns null and sets slot to -1.
        Assert.Equal(-1, slot);
    }

    [Fact]
    public void NumericEquals_MatchesOnlyNonNegativeIntegersBelowMaxValue()
    {
        // A short 7 equals 7UL. A long -1 is rejected rather than wrapping to ulong.MaxValue, and
        // MaxValue itself never matches. A float or a string never matches, even with the same
        // digits.
        Assert.True(PlayerResolver.NumericEquals((short)7, 7UL));
        Assert.False(PlayerResolver.NumericEquals(-1L, ulong.MaxValue));
        Assert.False(PlayerResolver.NumericEquals(ulong.MaxValue, ulong.MaxValue));
        Assert.False(PlayerResolver.NumericEquals(7f, 7UL));
        Assert.False(PlayerResolver.NumericEquals("7", 7UL));
    }

    [Fact]
    public void FindCruiser_SkipsAssetsAndMatchesByParentingWithSeatsByNameOrLock()
    {
        PlayerControllerB player = SeatedRound.AddPlayer("Rider", 210, 3);
        VehicleController asset = new GameObject("CruiserAsset").AddComponent<VehicleController>();
        // A default scene makes this object look like an asset outside any loaded scene, so its
        // currentDriver reference must be ignored.
        asset.gameObject.scene = default;
        asset.currentDriver = player;
        VehicleController vehicle = new GameObject("Cruiser").AddComponent<VehicleController>();
        player.transform.SetParent(vehicle.transform, true);
        InteractTrigger passengerSeat = SeatedRound.AddSeat(vehicle, "PassengerSeatTrigger");
        InteractTrigger bench = SeatedRound.AddSeat(vehicle, "BenchTrigger");
        SeatedRound.AddSeat(vehicle, "RadioTrigger");

        // Here only parenting ties the player to the vehicle; PassengerSeatTrigger is picked up by
        // its name, while BenchTrigger and RadioTrigger are not.
        TrackedCruiserState parented = CruiserTracker.FindCruiserForPlayer(player, 3, 210);
        // Locking the player into the bench adds it through the lock rather than its name, and
        // RadioTrigger stays out.
        bench.lockedPlayer = player.transform;
        TrackedCruiserState locked = CruiserTracker.FindCruiserForPlayer(player, 3, 210);

        Assert.Same(vehicle, parented.Vehicle);
        // Only the parenting reason is listed, because the asset's driver reference does not
        // count.
        Assert.Equal(new[] { "player transform is parented under Cruiser" }, parented.MatchReasons);
        Assert.Equal(new[] { passengerSeat }, parented.SeatTriggers);
        Assert.Equal(new[] { passengerSeat, bench }, locked.SeatTriggers);
    }

    [Fact]
    public void RepairCachedCruiser_SendsNetworkReleaseOncePerState()
    {
        SeatedRound seated = SeatedRound.Build(ownerClientId: 230);
        TrackedCruiserState state = CruiserTracker.FindCruiserForPlayer(seated.Client, 1, 230);

        string first = Host.Capture(() => CruiserTracker.RepairCachedCruiser(state, seated.Client, true, "test"));
        // The same state is repaired twice; the second call sends neither the release RPC nor the
        // animation cancel, so the state remembers that its network release is done.
        string second = Host.Capture(() => CruiserTracker.RepairCachedCruiser(state, seated.Client, true, "test"));

        Assert.Contains("Game: InteractTrigger.StopUsingClientRpc(1)", first);
        Assert.DoesNotContain("Game: PlayerControllerB.CancelSpecialTriggerAnimations()", second);
        Assert.DoesNotContain("Game: InteractTrigger.StopUsingClientRpc", second);
    }

    [Fact]
    public void ForceToNotSpawnedPosition_WithoutStorage_LeavesBody()
    {
        SeatedRound seated = SeatedRound.Build(ownerClientId: 240);
        // With no not-spawned position the move is skipped, and the body keeps its vehicle parent
        // and position.
        seated.Round.notSpawnedPosition = null;

        Host.Capture(() => StorageRepair.ForceToNotSpawnedPosition(seated.Round, seated.Client, "test"));

        Assert.Same(seated.Vehicle.transform, seated.Client.transform.parent);
        Assert.Equal(seated.Vehicle.transform.position, seated.Client.transform.position);
    }
}
