using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
namespace CruiserDisconnectFix;
/// <summary>
/// The loader's entry point: applies the disconnect patch and carries the plugin's log.
/// </summary>
[BepInPlugin(Guid, Name, Version)]
public class Plugin : BaseUnityPlugin
{
    internal const string Guid = "CruiserDisconnectFix";
    internal const string Name = "CruiserDisconnectFix";
    internal const string Version = "1.0.0";

    /// <summary>Null until the plugin has woken, and then the log methods write nothing.</summary>
    static ManualLogSource _log;

    void Awake()
    {
        _log = Logger;
        new Harmony(Guid).PatchAll(typeof(Plugin).Assembly);
        LogInfo($"{Name} {Version} loaded.");
    }

    internal static void LogInfo(string message) => _log?.LogInfo(message);

    internal static void LogWarning(string message) => _log?.LogWarning(message);

    internal static void LogError(string message) => _log?.LogError(message);
}
