using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty world over a data folder of its own, and fails if the game's
/// code threw inside the frame loop (the engine only logs such exceptions).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string m_Data = Path.Combine(Path.GetTempPath(), "toy-car-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Host.Reset(m_Data);
    }

    public virtual void Dispose()
    {
        Exception error = Host.Errors.Count > 0 ? Host.Errors[0] : null;
        Host.Reset(Path.Combine(Path.GetTempPath(), "toy-car-tests", "idle"));
        Directory.Delete(m_Data, true);
        Assert.Null(error);
    }

    /// <summary>The main camera every scene has: orthographic, 100 pixels a unit, centred on the origin.</summary>
    protected static Camera MainCamera()
    {
        GameObject go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.transform.position = new Vector3(0, 0, -10);
        return go.AddComponent<Camera>();
    }

    protected static T Add<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        return go.AddComponent<T>();
    }
}
