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

	/// <summary>Writes the name of each event asset it hears into a log.</summary>
	protected class Recorder : IFyEventListener
	{
		public System.Collections.Generic.List<string> Log;
		public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy) { Log.Add(hAsset.name); }
	}

	/// <summary>An FyEvent in asset mode whose event asset, named name, is recorded into log.</summary>
	protected static FyEvent RecordedEvent(string name, System.Collections.Generic.List<string> log)
	{
		var asset = Asset<FyEventAsset>(name);
		asset.Register(new Recorder { Log = log });
		return new FyEvent { m_Asset = asset };
	}

	/// <summary>An FyEvent in value mode whose UnityEvent calls the action, as a scene wires a listener.</summary>
	protected static FyEvent Event(UnityEngine.Events.UnityAction call)
	{
		var e = new FyEvent { m_UseValue = true, m_Value = new UnityEngine.Events.UnityEvent() };
		e.m_Value.AddListener(call);
		return e;
	}
}
