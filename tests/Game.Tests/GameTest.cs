using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts a fresh engine with its own persistent data folder.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		EngineDriver.Reset();
	}

	public void Dispose()
	{
		EngineDriver.Reset();
		if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
	}

	protected static T Asset<T>(string name = null) where T : ScriptableObject
	{
		T asset = ScriptableObject.CreateInstance<T>();
		asset.name = name ?? typeof(T).Name;
		return asset;
	}

	protected static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }
}
