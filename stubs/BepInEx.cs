// Stand-in for the BepInEx mod loader: the plugin attribute and the plugin base class.
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;
namespace BepInEx;

[System.AttributeUsage(System.AttributeTargets.Class)]
public class BepInPlugin : System.Attribute
{
    public BepInPlugin(string GUID, string Name, string Version)
    {
        this.GUID = GUID;
        this.Name = Name;
        this.Version = Version;
    }

    public string GUID { get; }

    public string Name { get; }

    public string Version { get; }
}

/// <summary>A plugin, whose log source is named after its BepInPlugin attribute.</summary>
public abstract class BaseUnityPlugin : MonoBehaviour
{
    protected BaseUnityPlugin()
    {
        Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>()?.Name ?? GetType().Name);
    }

    protected ManualLogSource Logger { get; }
}
