/*
 * Harmony wraps StartOfRound.OnClientDisconnect with a prefix and a postfix that share a tuple
 * through __state. The prefix resolves the departing player and its slot, then asks CruiserTracker
 * for a vehicle tied to that player, and stores both only when both are found. After the game's
 * own handler runs, the postfix repairs the cached vehicle and then moves the player's body to the
 * not-spawned position.
 */
using GameNetcodeStuff;
using HarmonyLib;
namespace CruiserDisconnectFix;
/// <summary>
/// Around the game's handler for a client that leaves: the player and its vehicle are found
/// before the game tears the player down, and repaired after.
/// </summary>
[HarmonyPatch(typeof(StartOfRound), nameof(StartOfRound.OnClientDisconnect))]
internal static class DisconnectPatch
{
    const string PrefixPhase = "OnClientDisconnect prefix";
    const string PostfixPhase = "OnClientDisconnect postfix";

    static void Prefix(
        StartOfRound __instance,
        ulong clientId,
        out (PlayerControllerB Player, TrackedCruiserState Cruiser) __state)
    {
        // __state has to be assigned on every path, and default leaves Cruiser null, which the
        // postfix reads as nothing to repair.
        __state = default;
        PlayerControllerB player = PlayerResolver.Resolve(__instance, clientId, out int slot);
        if (player == null)
        {
            Plugin.LogInfo($"[{PrefixPhase}] No player found for clientId={clientId}; nothing to repair.");
            return;
        }

        TrackedCruiserState cruiser = CruiserTracker.FindCruiserForPlayer(player, slot, clientId);
        if (cruiser == null)
        {
            Plugin.LogInfo(
                $"[{PrefixPhase}] No Cruiser references player '{PlayerResolver.SafeName(player)}'; " +
                "nothing to repair.");
            return;
        }

        Plugin.LogWarning(
            $"[{PrefixPhase}] Cached Cruiser '{cruiser.Vehicle.name}' for departing player " +
            $"'{PlayerResolver.SafeName(player)}' at slot {slot}.");
        __state = (player, cruiser);
    }

    static void Postfix(StartOfRound __instance, (PlayerControllerB Player, TrackedCruiserState Cruiser) __state)
    {
        // The prefix fills Cruiser only together with Player, so a non-null Cruiser also means
        // Player is set.
        if (__state.Cruiser == null)
        {
            return;
        }

        // Repair runs first, then the move; the tests expect the body unparented from the vehicle
        // and placed at notSpawnedPosition afterwards.
        CruiserTracker.RepairCachedCruiser(__state.Cruiser, __state.Player, true, PostfixPhase);
        StorageRepair.ForceToNotSpawnedPosition(__instance, __state.Player, PostfixPhase);
    }
}
