/*
 * Integration tests drive the loaded plugin through the game's disconnect handler, so the prefix
 * and postfix run around the real call. Host.Capture returns the log text written during a call,
 * which lets the tests look for the game's RPC trace lines. SeatedRound.Build sets up a round
 * whose client, with the given owner id, is the vehicle's current driver, locked into the driver
 * seat and parented under the vehicle.
 */
using CruiserDisconnectFix.Example;
using HarmonyLib;
using Xunit;
namespace CruiserDisconnectFix.Tests;
/// <summary>The plugin as the loader starts it, driven through the game's disconnect handler.</summary>
public class JobTests
{
    [Fact]
    public void Awake_PatchesTheDisconnectHandler()
    {
        Assert.NotNull(Host.Loaded);
        Patches patches = Harmony.GetPatchInfo(
            AccessTools.Method(typeof(StartOfRound), nameof(StartOfRound.OnClientDisconnect)));
        // Matching on the owner Guid means patches from any other Harmony owner on the same method
        // cannot satisfy these checks.
        Assert.Contains(patches.Prefixes, patch => patch.owner == Plugin.Guid);
        Assert.Contains(patches.Postfixes, patch => patch.owner == Plugin.Guid);
    }

    [Fact]
    public void SeatedDriverDisconnect_ReleasesSeatWithRpcsForItsSlot()
    {
        SeatedRound seated = SeatedRound.Build(ownerClientId: 101);
        // The seat starts disabled so that its enabled state afterwards can only come from the
        // repair.
        seated.DriverSeat.enabled = false;

        string output = Host.Capture(() => seated.Round.OnClientDisconnect(101));

        Assert.Null(seated.Vehicle.currentDriver);
        Assert.Null(seated.DriverSeat.lockedPlayer);
        Assert.True(seated.DriverSeat.interactable);
        Assert.True(seated.DriverSeat.enabled);
        // Each RPC carries 1, the departing driver's slot in this setup, as the test name
        // requires.
        Assert.Contains("Game: InteractTrigger.StopUsingClientRpc(1)", output);
        Assert.Contains("Game: VehicleController.CancelPlayerInControlOfVehicleClientRpc(1)", output);
        Assert.Contains("Game: VehicleController.RemovePlayerControlOfVehicleClientRpc(1, False)", output);
    }

    [Fact]
    public void SeatedDriverDisconnect_MovesBodyToNotSpawnedPosition()
    {
        SeatedRound seated = SeatedRound.Build(ownerClientId: 102);

        Host.Capture(() => seated.Round.OnClientDisconnect(102));

        Assert.Null(seated.Client.transform.parent);
        Assert.Equal(seated.Round.notSpawnedPosition.position, seated.Client.transform.position);
    }

    [Fact]
    public void UnknownClientDisconnect_ChangesNothing()
    {
        SeatedRound seated = SeatedRound.Build(ownerClientId: 103);

        // No player resolves for 999, so the prefix leaves __state empty and only the game's own
        // handler runs; the seat, driver and parenting must stay exactly as built.
        string output = Host.Capture(() => seated.Round.OnClientDisconnect(999));

        Assert.Contains("Game: StartOfRound.OnClientDisconnect(999)", output);
        Assert.Same(seated.Client, seated.Vehicle.currentDriver);
        Assert.Same(seated.Client.transform, seated.DriverSeat.lockedPlayer);
        Assert.False(seated.DriverSeat.interactable);
        Assert.Same(seated.Vehicle.transform, seated.Client.transform.parent);
        Assert.Equal(seated.Vehicle.transform.position, seated.Client.transform.position);
    }
}
