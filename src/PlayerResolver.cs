/*
 * Maps between network client ids, slots in StartOfRound.allPlayerScripts and player objects.
 * Resolve first matches OwnerClientId and then falls back to any field whose name contains client
 * or owner, compared through NumericEquals; it reports the slot through its out parameter.
 * GetPlayerObjectNumber does the reverse lookup by reference. NumericEquals and SafeName are
 * shared with CruiserTracker and StorageRepair.
 */
using System.Reflection;
using GameNetcodeStuff;
namespace CruiserDisconnectFix;
internal static class PlayerResolver
{
    /// <summary>Resolve a numeric client ID without assuming StartOfRound.allPlayerScripts index equals playerClientId.</summary>
    internal static PlayerControllerB Resolve(StartOfRound round, ulong clientId, out int playerObjectNumber)
    {
        // -1 is kept whenever nothing matches, and callers read it as slot unknown.
        playerObjectNumber = -1;
        if (round == null || round.allPlayerScripts == null)
        {
            return null;
        }

        for (int i = 0; i < round.allPlayerScripts.Length; i++)
        {
            PlayerControllerB candidate = round.allPlayerScripts[i];
            if (candidate == null)
            {
                continue;
            }

            try
            {
                // The first pass trusts OwnerClientId; if reading it throws for one candidate, the
                // loop moves on to the next.
                if (candidate.OwnerClientId == clientId)
                {
                    playerObjectNumber = i;
                    Plugin.LogInfo($"Resolved clientId={clientId} from PlayerControllerB.OwnerClientId at slot {i}.");
                    return candidate;
                }
            }
            catch
            {
            }
        }

        // The second pass runs only when no OwnerClientId matched; the lowest slot with any
        // matching client or owner field wins.
        for (int i = 0; i < round.allPlayerScripts.Length; i++)
        {
            PlayerControllerB candidate = round.allPlayerScripts[i];
            if (candidate == null)
            {
                continue;
            }

            foreach (FieldInfo field in ReflectionUtil.GetAllInstanceFields(candidate.GetType()))
            {
                string lower = field.Name.ToLowerInvariant();
                if (!lower.Contains("client") && !lower.Contains("owner"))
                {
                    continue;
                }

                try
                {
                    object value = field.GetValue(candidate);
                    if (NumericEquals(value, clientId))
                    {
                        playerObjectNumber = i;
                        Plugin.LogInfo($"Resolved clientId={clientId} from PlayerControllerB.{field.Name}={value} at slot {i}.");
                        return candidate;
                    }
                }
                catch
                {
                }
            }
        }

        return null;
    }

    internal static int GetPlayerObjectNumber(StartOfRound round, PlayerControllerB player)
    {
        if (round == null || round.allPlayerScripts == null || player == null)
        {
            return -1;
        }

        // Returns the index of the first slot holding this exact player, or -1 if the player is
        // not in the array.
        for (int i = 0; i < round.allPlayerScripts.Length; i++)
        {
            if (round.allPlayerScripts[i] == player)
            {
                return i;
            }
        }

        return -1;
    }

    internal static bool NumericEquals(object value, ulong target)
    {
        // A target of ulong.MaxValue is rejected outright, so no field value can ever match it.
        if (target == ulong.MaxValue)
        {
            return false;
        }

        if (value is ulong ul)
        {
            return ul == target;
        }

        if (value is uint ui)
        {
            return ui == target;
        }

        // Signed values match only when they are non-negative, so a negative value can't wrap
        // around into a large ulong. Example: int 7 matches target 7, while int -1 matches
        // nothing.
        if (value is long l)
        {
            return l >= 0 && (ulong)l == target;
        }

        if (value is int i)
        {
            return i >= 0 && (ulong)i == target;
        }

        if (value is ushort us)
        {
            return us == target;
        }

        if (value is short sh)
        {
            return sh >= 0 && (ulong)sh == target;
        }

        if (value is byte b)
        {
            return b == target;
        }

        // Any other type, including floating point, strings and null, never matches.
        return false;
    }

    internal static string SafeName(PlayerControllerB player)
    {
        try
        {
            // A null or empty username, or any exception while reading it, gives "unknown".
            return string.IsNullOrEmpty(player.playerUsername) ? "unknown" : player.playerUsername;
        }
        catch
        {
            return "unknown";
        }
    }
}
