// Stand-in for the Unity engine: only the members that the plugin, its example and tests use.
// Objects live in one process-wide list; positions are plain world positions.
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
namespace UnityEngine;

/// <summary>Base of every engine object; each one made is live until the process ends.</summary>
public class Object
{
    internal static readonly List<Object> Live = new List<Object>();

    protected Object()
    {
        Live.Add(this);
    }

    public virtual string name { get; set; }
}

/// <summary>An object in the scene, holding its components and always a Transform.</summary>
public class GameObject : Object
{
    internal readonly List<Component> Components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        transform = Attach(new Transform());
    }

    public Transform transform { get; }

    /// <summary>The running scene for objects made here; set to default for an asset outside any scene.</summary>
    public Scene scene { get; set; } = new Scene { Loaded = true };

    /// <summary>Adds the component and calls its Awake, as the engine does.</summary>
    public T AddComponent<T>() where T : Component, new()
    {
        T component = Attach(new T());
        typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(component, null);
        return component;
    }

    T Attach<T>(T component) where T : Component
    {
        component.gameObject = this;
        Components.Add(component);
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    public override string name
    {
        get => gameObject.name;
        set => gameObject.name = value;
    }

    /// <summary>Components of type T on this object and every object below it; all objects here are active.</summary>
    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
        var found = new List<T>();
        Collect(transform, found);
        return found.ToArray();
    }

    static void Collect<T>(Transform node, List<T> found)
    {
        found.AddRange(node.gameObject.Components.OfType<T>());
        foreach (Transform child in node.Children)
        {
            Collect(child, found);
        }
    }
}

public class Behaviour : Component
{
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour
{
}

public class Transform : Component
{
    internal readonly List<Transform> Children = new List<Transform>();

    public Vector3 position { get; set; }

    public Quaternion rotation { get; set; }

    public Transform parent { get; private set; }

    /// <summary>Positions here are world positions, so they stay whatever worldPositionStays says.</summary>
    public void SetParent(Transform newParent, bool worldPositionStays)
    {
        parent?.Children.Remove(this);
        parent = newParent;
        newParent?.Children.Add(this);
    }

    /// <summary>True for the transform itself and for any transform below it.</summary>
    public bool IsChildOf(Transform other)
    {
        for (Transform node = this; node != null; node = node.parent)
        {
            if (node == other)
            {
                return true;
            }
        }

        return false;
    }
}

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public override string ToString() =>
        string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

/// <summary>Only carried from one transform to another here.</summary>
public struct Quaternion
{
}

public static class Resources
{
    /// <summary>Every live object of type T, in the order they were made.</summary>
    public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live.OfType<T>().ToArray();
}

public static class Time
{
    static readonly Stopwatch Clock = Stopwatch.StartNew();

    public static float realtimeSinceStartup => (float)Clock.Elapsed.TotalSeconds;
}
