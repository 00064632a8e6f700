/*
 * Resets the shared player loop, the prefs and the backend stub before each test; parallel runs
 * are disabled because all three are static.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using GameSparks.Core;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
    protected SceneTest()
    {
        PlayerLoop.Clear();
        ObscuredPrefs.DeleteAll();
        GSBackend.Reset();
    }
}
