/*
 * Finds the Cruiser vehicle still tied to a departing player and then releases that player's hold
 * on it. FindCruiserForPlayer scans the loaded VehicleController instances and builds a
 * TrackedCruiserState for each one. A match comes from player-typed fields, numeric fields with
 * driver, control, client, player or owner in their names, transform parenting, or a seat
 * trigger's lockedPlayer, and the first vehicle with any reason is returned. RepairCachedCruiser
 * later takes that cached state and finds its driver seat. It can replay the game's own cancel and
 * release methods once per state, then force-clears currentDriver and lockedPlayer and re-enables
 * the seat. Game members are reached through FieldInfo and MethodInfo handles resolved once in
 * static fields, which may be null and are checked before use.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;
namespace CruiserDisconnectFix;
internal static class CruiserTracker
{
    /// <summary>
    /// Set to true on the first call of DumpNetworkMethodDiagnosticsOnce, so the method listings
    /// are logged at most once per process; nothing resets it.
    /// </summary>
    static bool _dumpedNetworkMethodDiagnostics;
    /// <summary>
    /// Looked up by name with AccessTools, so this is null if InteractTrigger has no such field;
    /// every reader guards with ?. or a null check before GetValue or SetValue.
    /// </summary>
    static readonly FieldInfo LockedPlayerField =
        AccessTools.Field(typeof(InteractTrigger), "lockedPlayer");

    /// <summary>
    /// Resolved but not invoked anywhere in this class.
    /// </summary>
    static readonly MethodInfo StopSpecialAnimationMethod =
        AccessTools.Method(typeof(InteractTrigger), "StopSpecialAnimation");

    /// <summary>
    /// Invoked with no arguments on the departing player inside RepairCachedCruiser, and only while
    /// the seat's trigger and lockedPlayer point at that player.
    /// </summary>
    static readonly MethodInfo CancelSpecialTriggerAnimationsMethod =
    AccessTools.Method(typeof(PlayerControllerB),
        "CancelSpecialTriggerAnimations");

    /// <summary>
    /// The overload is chosen by an exact single int parameter; RepairCachedCruiser passes it the
    /// resolved player slot, or playerClientId as a fallback.
    /// </summary>
    static readonly MethodInfo StopUsingClientRpcMethod =
        AccessTools.Method(typeof(InteractTrigger),
            "StopUsingClientRpc",
            new[] { typeof(int) });

    /// <summary>
    /// Invoked on the vehicle with the same resolved id that is given to StopUsingClientRpc.
    /// </summary>
    static readonly MethodInfo CancelPlayerInControlClientRpcMethod =
        AccessTools.Method(typeof(VehicleController),
            "CancelPlayerInControlOfVehicleClientRpc",
            new[] { typeof(int) });

    /// <summary>
    /// Matches only the (int, bool) overload; the bool argument is read from the vehicle's
    /// ignitionStarted field at the time of the call.
    /// </summary>
    static readonly MethodInfo RemovePlayerControlClientRpcMethod =
        AccessTools.Method(typeof(VehicleController),
            "RemovePlayerControlOfVehicleClientRpc",
            new[]
            {
                typeof(int),
                typeof(bool)
            });

    /// <summary>
    /// Parameterless; it runs on every RepairCachedCruiser call that has useVanillaRelease set,
    /// independent of the seat handling.
    /// </summary>
    static readonly MethodInfo LoseControlMethod =
        AccessTools.Method(typeof(VehicleController), "LoseControlOfVehicle");

    /// <summary>
    /// Written to null by reflection in RepairCachedCruiser whatever the other steps did.
    /// </summary>
    static readonly FieldInfo CurrentDriverField =
        AccessTools.Field(typeof(VehicleController), "currentDriver");
    /// <summary>
    /// Find the active Cruiser that still references the departing player. Cruiser scripts are matched from
    /// live runtime instances only.
    /// </summary>
    internal static TrackedCruiserState FindCruiserForPlayer(
        PlayerControllerB player,
        int playerObjectNumber,
        ulong clientId)
    {
        if (player == null)
        {
            return null;
        }

        // Resources.FindObjectsOfTypeAll also returns objects that are not in a loaded scene, such
        // as prefabs; the scene validity check below drops those.
        VehicleController[] allControllers = Resources.FindObjectsOfTypeAll<VehicleController>();

        foreach (var vehicleController in allControllers)
        {
            // Unity's overloaded == makes destroyed components compare equal to null, so destroyed
            // vehicles are skipped here as well.
            if (vehicleController == null || vehicleController.gameObject == null)
            {
                continue;
            }

            if (!vehicleController.gameObject.scene.IsValid())
            {
                continue;
            }

            // A fresh state is built for each vehicle but is returned only if at least one match
            // reason gets recorded; realtimeSinceStartup is not affected by time scale.
            var found = new TrackedCruiserState
            {
                Vehicle = vehicleController,
                LastMatchedTime = Time.realtimeSinceStartup
            };

            // Every instance field is read. A field whose declared type is PlayerControllerB or a
            // subclass counts when it holds this exact player; any other field counts only if its
            // name hints at ownership and its value equals the client id or the slot.
            foreach (FieldInfo field in ReflectionUtil.GetAllInstanceFields(vehicleController.GetType()))
            {
                string lowerName = field.Name.ToLowerInvariant();

                // An exception while reading or comparing one field skips only that field, and the
                // scan goes on.
                try
                {
                    object value = field.GetValue(vehicleController);

                    if (typeof(PlayerControllerB).IsAssignableFrom(field.FieldType) &&
                        value == player)
                    {
                        found.MatchReasons.Add(
                            "VehicleController." + field.Name + "=player");
                        // A field already matched by reference skips the numeric checks, so it
                        // adds only one reason.
                        continue;
                    }

                    bool looksRelevant =
                        lowerName.Contains("driver") ||
                        lowerName.Contains("control") ||
                        lowerName.Contains("client") ||
                        lowerName.Contains("player") ||
                        lowerName.Contains("owner");

                    if (!looksRelevant)
                    {
                        continue;
                    }

                    // Example: a field whose name contains 'driver' and holds 3UL matches clientId
                    // 3. NumericEquals also accepts int, long and smaller integer types, but never
                    // matches when clientId is ulong.MaxValue.
                    if (PlayerResolver.NumericEquals(value, clientId))
                    {
                        found.MatchReasons.Add(
                            $"VehicleController.{field.Name}={value} matched clientId");
                    }

                    // Only int fields are compared to the slot, and only when the caller passed a
                    // slot (a negative value means unknown); a single field can add both a
                    // clientId reason and a slot reason.
                    if (playerObjectNumber >= 0 && value is int intValue &&
                        intValue == playerObjectNumber)
                    {
                        found.MatchReasons.Add(
                            $"VehicleController.{field.Name}={intValue} matched player slot");
                    }
                }
                catch
                {
                }
            }

            try
            {
                // Being parented under the vehicle is enough for a match on its own, even if no
                // field refers to the player.
                if (player.transform.IsChildOf(vehicleController.transform))
                {
                    found.MatchReasons.Add("player transform is parented under Cruiser");
                }
            }
            catch
            {
            }

            InteractTrigger[] triggers;

            try
            {
                // Passing true includes inactive children, so disabled seat triggers are still
                // found; the null fallback keeps the loop below safe.
                triggers = vehicleController.GetComponentsInChildren<InteractTrigger>(true)
                    ?? Array.Empty<InteractTrigger>();
            }
            catch
            {
                triggers = Array.Empty<InteractTrigger>();
            }

            foreach (InteractTrigger trigger in triggers)
            {
                if (trigger == null)
                {
                    continue;
                }

                // Seats are recognised by an object name containing DriverSeat or PassengerSeat,
                // ignoring case. All seat triggers are collected even when they do not reference
                // the player, so RepairCachedCruiser can reuse the list later.
                bool isSeatTrigger =
                    trigger.name.IndexOf("DriverSeat", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    trigger.name.IndexOf("PassengerSeat", StringComparison.OrdinalIgnoreCase) >= 0;

                Transform lockedPlayer = null;

                try
                {
                    // A missing field, a failed read or a value that is not a Transform all leave
                    // lockedPlayer null, which never equals the player's transform.
                    lockedPlayer = LockedPlayerField?.GetValue(trigger) as Transform;
                }
                catch
                {
                }

                // A trigger locked to this player adds a reason and is kept as a seat even if its
                // name is not a seat name.
                if (lockedPlayer == player.transform)
                {
                    found.MatchReasons.Add($"{trigger.name}.lockedPlayer=player");
                    isSeatTrigger = true;
                }

                if (isSeatTrigger)
                {
                    found.SeatTriggers.Add(trigger);
                }
            }

            // The first vehicle with any reason is returned and later vehicles are not examined; a
            // vehicle with no reasons is dropped along with the seat triggers gathered for it.
            if (found.MatchReasons.Count > 0)
            {
                return found;
            }
        }

        // null means no loaded, in-scene Cruiser references the player by any of the checks above.
        return null;
    }

    /// <summary>Repairs the cached vehicle after its driver seat has already been cleaned.</summary>
    internal static void RepairCachedCruiser(
        TrackedCruiserState cached,
        PlayerControllerB player,
        bool useVanillaRelease,
        string phase)
    {
        // A Vehicle destroyed since it was cached compares equal to null under Unity's == and also
        // ends the repair here.
        if (cached == null || cached.Vehicle == null)
        {
            return;
        }

        Plugin.LogWarning(
            $"[{phase}] Repairing CACHED Cruiser. Cached reason(s): " +
            string.Join("; ", cached.MatchReasons));

        InteractTrigger driverSeat = null;

        // The seat list cached by FindCruiserForPlayer is tried first; entries destroyed since
        // then compare null and are skipped.
        foreach (InteractTrigger trigger in cached.SeatTriggers)
        {
            if (trigger == null)
            {
                continue;
            }

            if (trigger.name.IndexOf("DriverSeat", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                driverSeat = trigger;
                break;
            }
        }

        // If no cached trigger qualifies, for example because SeatTriggers was empty, the
        // vehicle's children, including inactive ones, are searched again for a DriverSeat.
        if (driverSeat == null)
        {
            try
            {
                foreach (InteractTrigger trigger in cached.Vehicle.GetComponentsInChildren<InteractTrigger>(true))
                {
                    if (trigger != null &&
                        trigger.name.IndexOf("DriverSeat", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        driverSeat = trigger;
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        if (driverSeat != null)
        {
            Transform lockedPlayer = GetLockedTransform(driverSeat);

            // A missing or unreadable interactable field is logged as false.
            bool interactable =
                ReflectionUtil.TryGetBool(driverSeat, "interactable", out bool interactableValue)
                    ? interactableValue
                    : false;

            Plugin.LogWarning(
                $"[{phase}] CACHED DRIVER SEAT BEFORE: " +
                $"lockedPlayerNull={lockedPlayer == null}; " +
                $"lockedPlayer={(lockedPlayer == null ? "null" : lockedPlayer.name)}; " +
                $"interactable={interactable}; enabled={driverSeat.enabled}.");

            // The replayed release runs at most once per cached state. NetworkSeatReleaseSent is
            // set right after CancelSpecialTriggerAnimations returns, so a later call with the
            // same state goes straight to the forced cleanup. It also needs a player object,
            // because the trigger and lockedPlayer are pointed back at it.
            if (useVanillaRelease &&
                !cached.NetworkSeatReleaseSent &&
                player != null)
            {
                try
                {
                    DumpNetworkMethodDiagnosticsOnce();

                    // The player's current trigger is logged before being changed, so the log
                    // shows what it pointed at before the temporary setup.
                    InteractTrigger currentTrigger = player.currentTriggerInAnimationWith;

                    Plugin.LogWarning(
                        $"[{phase}] NETWORK SYNC BEFORE CancelSpecialTriggerAnimations: " +
                        $"currentTrigger={(currentTrigger == null ? "null" : currentTrigger.name)}; " +
                        $"lockedPlayer={(lockedPlayer == null ? "null" : lockedPlayer.name)}; " +
                        $"inVehicleAnimation={player.inVehicleAnimation}; " +
                        $"inSpecialInteractAnimation={player.inSpecialInteractAnimation}.");

                    // Before the cancel call, the player's current trigger and the seat's
                    // lockedPlayer are pointed back at this driver seat. Only the lockedPlayer
                    // change is undone in the finally block; currentTriggerInAnimationWith keeps
                    // the seat.
                    if (currentTrigger != driverSeat)
                    {
                        player.currentTriggerInAnimationWith = driverSeat;

                        Plugin.LogWarning(
                            $"[{phase}] NETWORK SYNC: temporarily set " +
                            "player.currentTriggerInAnimationWith=DriverSeatTrigger.");
                    }

                    // Only a null lockedPlayer is overwritten; a seat that holds some other
                    // transform is left as it is.
                    if (LockedPlayerField != null &&
                        LockedPlayerField.GetValue(driverSeat) == null)
                    {
                        LockedPlayerField.SetValue(driverSeat, player.transform);

                        Plugin.LogWarning(
                            $"[{phase}] NETWORK SYNC: temporarily restored " +
                            "DriverSeatTrigger.lockedPlayer=" +
                            $"{player.transform.name}.");
                    }

                    if (CancelSpecialTriggerAnimationsMethod != null)
                    {
                        // If this call throws, control jumps to the outer catch with
                        // NetworkSeatReleaseSent still false, so a later call with the same state
                        // tries again.
                        CancelSpecialTriggerAnimationsMethod.Invoke(player, null);
                        cached.NetworkSeatReleaseSent = true;

                        Plugin.LogWarning(
                            $"[{phase}] NETWORK SYNC: vanilla " +
                            "PlayerControllerB.CancelSpecialTriggerAnimations() completed.");

                        // The id passed to the three methods below is the player's index in
                        // allPlayerScripts, falling back to playerClientId cast to int; -1 means
                        // neither was available. Example: a player at slot 2 whose playerClientId
                        // is 5 gives 2.
                        int resolvedPlayerId = -1;

                        try
                        {
                            StartOfRound startOfRound = StartOfRound.Instance;

                            if (startOfRound != null)
                            {
                                resolvedPlayerId =
                                    PlayerResolver.GetPlayerObjectNumber(startOfRound, player);
                            }
                        }
                        catch
                        {
                        }

                        // The fallback is used only when there is no StartOfRound instance or the
                        // player is not in allPlayerScripts.
                        if (resolvedPlayerId < 0)
                        {
                            try
                            {
                                resolvedPlayerId = (int)player.playerClientId;
                            }
                            catch
                            {
                            }
                        }

                        Plugin.LogWarning(
                            $"[{phase}] NETWORK RPC RELEASE: " +
                            $"resolved playerId={resolvedPlayerId}.");

                        // Each of the three methods is tried on its own: a missing method is
                        // logged as an error and a thrown exception as a warning, and the next one
                        // still runs.
                        if (resolvedPlayerId >= 0)
                        {
                            if (StopUsingClientRpcMethod != null)
                            {
                                try
                                {
                                    // The 'sent' log below records only that Invoke returned
                                    // without throwing.
                                    StopUsingClientRpcMethod.Invoke(
                                        driverSeat,
                                        new object[] { resolvedPlayerId });

                                    Plugin.LogWarning(
                                        $"[{phase}] NETWORK RPC RELEASE: " +
                                        "DriverSeatTrigger" +
                                        ".StopUsingClientRpc(" +
                                        $"{resolvedPlayerId}) sent.");
                                }
                                catch (Exception exception)
                                {
                                    Plugin.LogWarning(
                                        $"[{phase}] StopUsingClientRpc failed: " +
                                        ReflectionUtil.Unwrap(exception));
                                }
                            }
                            else
                            {
                                Plugin.LogError(
                                    $"[{phase}] NETWORK RPC RELEASE FAILED: " +
                                    "StopUsingClientRpc(int) not found.");
                            }

                            if (CancelPlayerInControlClientRpcMethod != null)
                            {
                                try
                                {
                                    CancelPlayerInControlClientRpcMethod.Invoke(
                                        cached.Vehicle,
                                        new object[] { resolvedPlayerId });

                                    Plugin.LogWarning(
                                        $"[{phase}] NETWORK RPC RELEASE: " +
                                        "CancelPlayerInControlOfVehicleClientRpc(" +
                                        $"{resolvedPlayerId}) sent.");
                                }
                                catch (Exception exception)
                                {
                                    Plugin.LogWarning(
                                        $"[{phase}] CancelPlayerInControlOfVehicleClientRpc " +
                                        "failed: " +
                                        ReflectionUtil.Unwrap(exception));
                                }
                            }
                            else
                            {
                                Plugin.LogError(
                                    $"[{phase}] NETWORK RPC RELEASE FAILED: " +
                                    "CancelPlayerInControlOfVehicleClientRpc(" +
                                    "int) not found.");
                            }

                            // The vehicle's ignitionStarted value is passed through as the bool
                            // argument of RemovePlayerControlOfVehicleClientRpc.
                            bool ignitionStarted = false;

                            ReflectionUtil.TryGetBool(
                                cached.Vehicle,
                                "ignitionStarted",
                                out ignitionStarted);

                            if (RemovePlayerControlClientRpcMethod != null)
                            {
                                try
                                {
                                    RemovePlayerControlClientRpcMethod.Invoke(
                                        cached.Vehicle,
                                        new object[]
                                        {
                                            resolvedPlayerId,
                                            ignitionStarted
                                        });

                                    Plugin.LogWarning(
                                        $"[{phase}] NETWORK RPC RELEASE: " +
                                        "RemovePlayerControlOfVehicleClientRpc(" +
                                        $"{resolvedPlayerId}, " +
                                        $"ignitionStarted={ignitionStarted}) sent.");
                                }
                                catch (Exception exception)
                                {
                                    Plugin.LogWarning(
                                        $"[{phase}] " +
                                        "RemovePlayerControlOfVehicleClientRpc failed: " +
                                        ReflectionUtil.Unwrap(exception));
                                }
                            }
                            else
                            {
                                Plugin.LogError(
                                    $"[{phase}] NETWORK RPC RELEASE FAILED: " +
                                    "RemovePlayerControlOfVehicleClientRpc(" +
                                    "int,bool) not found.");
                            }
                        }
                        else
                        {
                            Plugin.LogError(
                                $"[{phase}] NETWORK RPC RELEASE FAILED: " +
                                "could not resolve departing player slot/playerId.");
                        }
                    }
                    else
                    {
                        Plugin.LogError(
                            $"[{phase}] NETWORK SYNC FAILED: " +
                            "PlayerControllerB.CancelSpecialTriggerAnimations() " +
                            "was not found.");
                    }
                }
                catch (Exception exception)
                {
                    Plugin.LogWarning(
                        $"[{phase}] NETWORK SYNC CancelSpecialTriggerAnimations " +
                        "failed: " +
                        ReflectionUtil.Unwrap(exception));
                }
                finally
                {
                    // Runs whether or not the calls above threw. It clears lockedPlayer only if it
                    // still points at this player, which undoes the temporary restore without
                    // touching a seat held by someone else.
                    try
                    {
                        if (LockedPlayerField != null &&
                            LockedPlayerField.GetValue(driverSeat) == player.transform)
                        {
                            LockedPlayerField.SetValue(driverSeat, null);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        // Runs on every call that has useVanillaRelease, even when no driver seat was found or the
        // release had already been replayed for this state.
        if (useVanillaRelease && LoseControlMethod != null)
        {
            try
            {
                LoseControlMethod.Invoke(cached.Vehicle, null);
                Plugin.LogInfo($"[{phase}] VehicleController.LoseControlOfVehicle() called.");
            }
            catch (Exception exception)
            {
                Plugin.LogWarning(
                    $"[{phase}] VehicleController.LoseControlOfVehicle failed: " +
                    ReflectionUtil.Unwrap(exception));
            }
        }

        // currentDriver is cleared whatever useVanillaRelease says, and its value is logged before
        // and after so the log shows whether the write held.
        if (CurrentDriverField != null)
        {
            try
            {
                PlayerControllerB beforeDriver = CurrentDriverField.GetValue(cached.Vehicle)
                    as PlayerControllerB;

                Plugin.LogWarning(
                    $"[{phase}] VEHICLE CURRENT DRIVER BEFORE FORCE CLEAR: " +
                    $"{(beforeDriver == null ? "null" : PlayerResolver.SafeName(beforeDriver))}.");

                // Any failure here, including a write that throws, is caught below and logged; the
                // seat reset that follows still runs.
                CurrentDriverField.SetValue(cached.Vehicle, null);

                PlayerControllerB afterDriver = CurrentDriverField.GetValue(cached.Vehicle)
                    as PlayerControllerB;

                Plugin.LogWarning(
                    $"[{phase}] VEHICLE CURRENT DRIVER AFTER FORCE CLEAR: " +
                    $"{(afterDriver == null ? "null" : PlayerResolver.SafeName(afterDriver))}.");
            }
            catch (Exception exception)
            {
                Plugin.LogWarning(
                    $"[{phase}] Failed to force VehicleController.currentDriver=null: " +
                    ReflectionUtil.Unwrap(exception));
            }
        }

        // The final forced seat reset sets lockedPlayer to null, enables the component, sets
        // interactable to true and isPlayingSpecialAnimation to false. Each step is attempted
        // separately, so one failure does not stop the others.
        if (driverSeat != null)
        {
            try
            {
                if (LockedPlayerField != null)
                {
                    LockedPlayerField.SetValue(driverSeat, null);
                }
            }
            catch (Exception exception)
            {
                Plugin.LogWarning(
                    $"[{phase}] Failed to force DriverSeatTrigger.lockedPlayer=null: " +
                    ReflectionUtil.Unwrap(exception));
            }

            try
            {
                driverSeat.enabled = true;
            }
            catch
            {
            }

            ReflectionUtil.TrySetBool(driverSeat, "interactable", true);
            ReflectionUtil.TrySetBool(driverSeat, "isPlayingSpecialAnimation", false);

            // The state is read back after the writes so the log reflects what actually stuck,
            // along with whether the replayed release ever ran for this state.
            Transform afterLocked = GetLockedTransform(driverSeat);

            bool afterInteractable =
                ReflectionUtil.TryGetBool(driverSeat, "interactable", out bool interactableValue)
                    ? interactableValue
                    : false;

            Plugin.LogWarning(
                $"[{phase}] CACHED DRIVER SEAT AFTER: " +
                $"lockedPlayerNull={afterLocked == null}; " +
                $"interactable={afterInteractable}; " +
                $"enabled={driverSeat.enabled}; " +
                $"vanillaCancelPathCalled={cached.NetworkSeatReleaseSent}.");

            LogRelevantDriverSeatBools(driverSeat, phase);
        }
    }

    /// <summary>
    /// Returns null when the field handle is missing, the read throws, or the value is not a
    /// Transform.
    /// </summary>
    static Transform GetLockedTransform(InteractTrigger trigger)
    {
        try
        {
            return LockedPlayerField?.GetValue(trigger) as Transform;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Logs, at most once, the signatures of InteractTrigger and VehicleController instance methods
    /// whose names contain the listed keywords; these are the kinds of members the static
    /// MethodInfo lookups resolve by name.
    /// </summary>
    static void DumpNetworkMethodDiagnosticsOnce()
    {
        if (_dumpedNetworkMethodDiagnostics)
        {
            return;
        }

        // The flag is set before the work starts, so a dump that throws is not retried either.
        _dumpedNetworkMethodDiagnostics = true;

        try
        {
            var names = new List<string>();

            foreach (MethodInfo method in typeof(InteractTrigger).GetMethods(
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                string lower = method.Name.ToLowerInvariant();

                // Keyword filter on the lower-cased name; a method is kept if any one keyword
                // appears.
                if (!lower.Contains("rpc") &&
                    !lower.Contains("anim") &&
                    !lower.Contains("vehicle") &&
                    !lower.Contains("interact") &&
                    !lower.Contains("used"))
                {
                    continue;
                }

                ParameterInfo[] parameters = method.GetParameters();

                // Builds a string such as Name(Int32 x) from parameter type names and parameter
                // names; identical strings are added only once.
                string name = method.Name + "(" + string.Join(
                    ", ",
                    Array.ConvertAll(
                        parameters,
                        p => p.ParameterType.Name + " " + p.Name)) + ")";

                if (!names.Contains(name))
                {
                    names.Add(name);
                }
            }

            // Ordinal sorting gives the same output order from run to run, regardless of culture.
            names.Sort(StringComparer.Ordinal);

            Plugin.LogWarning(
                "CruiserDisconnectFix DIAGNOSTIC InteractTrigger methods: " +
                string.Join(" | ", names));
        }
        catch (Exception exception)
        {
            Plugin.LogWarning(
                "CruiserDisconnectFix failed to dump InteractTrigger methods: " +
                ReflectionUtil.Unwrap(exception));
        }

        try
        {
            var names = new List<string>();

            foreach (MethodInfo method in typeof(VehicleController).GetMethods(
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                string lower = method.Name.ToLowerInvariant();

                // Uses the same filter shape as above, but with keywords suited to vehicle control
                // methods.
                if (!lower.Contains("rpc") &&
                    !lower.Contains("control") &&
                    !lower.Contains("driver") &&
                    !lower.Contains("vehicle") &&
                    !lower.Contains("player"))
                {
                    continue;
                }

                ParameterInfo[] parameters = method.GetParameters();

                string name = method.Name + "(" + string.Join(
                    ", ",
                    Array.ConvertAll(
                        parameters,
                        p => p.ParameterType.Name + " " + p.Name)) + ")";

                if (!names.Contains(name))
                {
                    names.Add(name);
                }
            }

            names.Sort(StringComparer.Ordinal);

            Plugin.LogWarning(
                "CruiserDisconnectFix DIAGNOSTIC VehicleController methods: " +
                string.Join(" | ", names));
        }
        catch (Exception exception)
        {
            Plugin.LogWarning(
                "CruiserDisconnectFix failed to dump VehicleController methods: " +
                ReflectionUtil.Unwrap(exception));
        }
    }

    /// <summary>
    /// Logs the driver seat's bool fields whose names contain one of the keywords below; since it
    /// is diagnostic only, any failure is swallowed and the repair result is unaffected.
    /// </summary>
    static void LogRelevantDriverSeatBools(InteractTrigger trigger, string phase)
    {
        try
        {
            var values = new List<string>();

            foreach (FieldInfo field in ReflectionUtil.GetAllInstanceFields(trigger.GetType()))
            {
                if (field.FieldType != typeof(bool))
                {
                    continue;
                }

                string lower = field.Name.ToLowerInvariant();

                if (!lower.Contains("interact") &&
                    !lower.Contains("disable") &&
                    !lower.Contains("lock") &&
                    !lower.Contains("anim") &&
                    !lower.Contains("vehicle") &&
                    !lower.Contains("used") &&
                    !lower.Contains("hold"))
                {
                    continue;
                }

                try
                {
                    // A field that throws on read is left out of the list rather than ending the
                    // dump.
                    values.Add($"{field.Name}={field.GetValue(trigger)}");
                }
                catch
                {
                }
            }

            Plugin.LogInfo(
                $"[{phase}] DriverSeatTrigger relevant bools: " +
                (values.Count == 0 ? "(none found)" : string.Join(", ", values)));
        }
        catch
        {
        }
    }
}
