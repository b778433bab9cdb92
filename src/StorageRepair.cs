/*
 * Moves a disconnected player's body to the Transform that StartOfRound holds in
 * notSpawnedPosition. It first clears the player's animation and climbing flags and physics parent
 * references, then detaches the transform. Next it tries the player's own TeleportPlayer method
 * through reflection and falls back to setting position and rotation directly. If
 * notSpawnedPosition can't be read, the player is not changed at all.
 */
using System;
using System.Reflection;
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;
namespace CruiserDisconnectFix;
internal static class StorageRepair
{
    /// <summary>
    /// Put a disconnected body in StartOfRound's non-spawned storage.
    /// </summary>
    internal static void ForceToNotSpawnedPosition(StartOfRound round, PlayerControllerB player, string phase)
    {
        if (round == null || player == null)
        {
            return;
        }

        Transform notSpawnedPosition = null;

        try
        {
            // NotSpawnedPositionField is a static field declared at the end of the class; it is
            // initialised before first use, and it is null if the field name is not found.
            notSpawnedPosition = NotSpawnedPositionField?.GetValue(round) as Transform;
        }
        catch
        {
        }

        if (notSpawnedPosition == null)
        {
            // Better to keep the original body than to teleport it to world origin if the transform disappeared.
            Plugin.LogWarning($"[{phase}] StartOfRound.notSpawnedPosition was not found.");
            return;
        }

        try
        {
            // Each flag and reference is cleared through a Try helper, so a missing member is
            // skipped rather than stopping the move.
            ReflectionUtil.TrySetBool(player, "inSpecialInteractAnimation", false);
            ReflectionUtil.TrySetBool(player, "inAnimationWithEnemy", false);
            ReflectionUtil.TrySetBool(player, "inVehicleAnimation", false);
            ReflectionUtil.TrySetBool(player, "isClimbingLadder", false);
            ReflectionUtil.TryClearTransformReference(player, "physicsParent");
            ReflectionUtil.TryClearTransformReference(player, "overridePhysicsParent");
            // SetParent(null, true) keeps the current world position while detaching the body from
            // any parent, such as a vehicle.
            player.transform.SetParent(null, true);

            // The direct transform write is used only when no TeleportPlayer overload could be
            // invoked without throwing.
            bool usedVanillaTeleport = TryInvokeTeleportPlayer(player, notSpawnedPosition.position);
            if (!usedVanillaTeleport)
            {
                player.transform.position = notSpawnedPosition.position;
                player.transform.rotation = notSpawnedPosition.rotation;
            }

            Plugin.LogWarning(
                $"[{phase}] Forced disconnected player '{PlayerResolver.SafeName(player)}' " +
                $"to notSpawnedPosition {notSpawnedPosition.position}. " +
                $"Teleport={(usedVanillaTeleport ? "vanilla" : "transform fallback")}.");
        }
        catch (Exception exception)
        {
            Plugin.LogWarning($"[{phase}] Storage repair failed: {exception}");
        }
    }

    static bool TryInvokeTeleportPlayer(PlayerControllerB player, Vector3 position)
    {
        // Every TeleportPlayer overload whose first parameter is a Vector3 is tried in reflection
        // order until one invokes without throwing.
        foreach (MethodInfo method in typeof(PlayerControllerB).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            if (method.Name != "TeleportPlayer")
            {
                continue;
            }

            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == 0 || parameters[0].ParameterType != typeof(Vector3))
            {
                continue;
            }

            try
            {
                var args = new object[parameters.Length];
                args[0] = position;
                for (int i = 1; i < parameters.Length; i++)
                {
                    Type type = parameters[i].ParameterType;
                    // Arguments after the position take their declared defaults first. Otherwise
                    // the last bool gets true and earlier bools get false, floats get 0, other
                    // value types their default and reference types null. Example: (Vector3, bool,
                    // float, bool) with no defaults gets (position, false, 0, true).
                    if (parameters[i].HasDefaultValue)
                    {
                        args[i] = parameters[i].DefaultValue;
                    }
                    else if (type == typeof(bool))
                    {
                        args[i] = i == parameters.Length - 1;
                    }
                    else if (type == typeof(float))
                    {
                        args[i] = 0f;
                    }
                    else if (type.IsValueType)
                    {
                        args[i] = Activator.CreateInstance(type);
                    }
                    else
                    {
                        args[i] = null;
                    }
                }

                method.Invoke(player, args);
                // Any exception, including one thrown inside TeleportPlayer and wrapped by Invoke,
                // makes the loop go on to the next overload.
                return true;
            }
            catch
            {
            }
        }

        // false tells the caller to fall back to writing the transform directly.
        return false;
    }

    static readonly FieldInfo NotSpawnedPositionField =
        AccessTools.Field(typeof(StartOfRound), "notSpawnedPosition");
}
