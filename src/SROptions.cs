/*
 * Supplies the actions shown on the debug panel. Each public method is tagged with a Category and
 * loads a level, solves puzzles, clears or unlocks save data, logs memory use or switches the
 * colour-blind mode. The puzzle and level actions close the panel afterwards. One static instance
 * is exposed through Current, and OnPropertyChanged raises PropertyChanged for property updates.
 * The nested attributes carry slider ranges, step sizes, sort order and display names for members.
 */
using System;
using System.ComponentModel;
using System.Linq;
using UnityEngine;

/// <summary>
/// Custom actions attached to the debug menu, grouped by category.
/// </summary>
public class SROptions
{
	// backing data
	private static readonly SROptions _current = new SROptions();

	// Action example
	[Category("Puzzles")]
	public void AutoSolvePuzzles()
	{
		Debug.Log("Auto solving active puzzles");
		PzPuzzleAsset.AutoSolveActivePuzzles();
		SRDebug.Instance.HideDebugPanel();
	}

	[Category("Sandbox")]
	public void OpenSandbox()
	{
		Debug.Log("Opening Puzzle Sandbox!");
		// Needs an active PzLevelController in the scene and a level definition asset of that name
		// in a Resources folder. FindObjectOfType returns null without a controller, and the
		// member access then throws.
		UnityEngine.Object.FindObjectOfType<PzLevelController>().m_System.LoadDefinition(Resources.Load<PzLevelDefinitionAsset>("Debug-Sandbox-LevelDefinition"), true);
		SRDebug.Instance.HideDebugPanel();
	}

	[Category("Scenes")]
	public void MainMenu()
	{
		Debug.Log("Returning to main menu!");
		// Same loading path as OpenSandbox, using the main menu definition.
		UnityEngine.Object.FindObjectOfType<PzLevelController>().m_System.LoadDefinition(Resources.Load<PzLevelDefinitionAsset>("Debug-MainMenu-LevelDefinition"), true);
		SRDebug.Instance.HideDebugPanel();
	}

	[Category("Serialization")]
	public void ClearSaveData()
	{
		// Takes the first loaded serialization asset, or null when none is loaded.
		PzGameSerializationAsset gameSerializationAsset = Resources.FindObjectsOfTypeAll<PzGameSerializationAsset>().FirstOrDefault();
		if (gameSerializationAsset)
		{
			gameSerializationAsset.ClearData();
		}
	}

    [Category("Serialization")]
    public void UnlockAllLevels()
    {
        // Searches all loaded instances, including assets outside scenes, and takes the first.
        PzGameSerializationAsset gameSerializationAsset = Resources.FindObjectsOfTypeAll<PzGameSerializationAsset>().FirstOrDefault();
        if (gameSerializationAsset)
        {
            foreach (PzLevelSerializationAsset levelAsset in gameSerializationAsset.m_LevelAssets)
            {
                // Every level listed in the serialization asset is marked completed through its
                // definition.
                levelAsset.m_LevelDefinition.SetCompleted();
            }
        }
    }

    [Category("Debugging")]
    public void PrintMemoryUsage()
    {
        // Shares the snapshot history kept in MemoryUsageDebugging, so each press logs the changes
        // since the previous call.
        MemoryUsageDebugging.PrintMemoryUsage();
    }

    [Category("Color Blind Modes")]
    public void NormalImage()
    {
        // Each colour-blind action casts its ColorBlindMode value to int for SetColorBlindMode.
        FyColorBlind.SetColorBlindMode((int)FyColorBlind.ColorBlindMode.NoColorBlind);
    }

    [Category("Color Blind Modes")]
    public void Protanopia()
    {
        FyColorBlind.SetColorBlindMode((int)FyColorBlind.ColorBlindMode.Protanopia);
    }

    [Category("Color Blind Modes")]
    public void Protanomaly()
    {
        FyColorBlind.SetColorBlindMode((int)FyColorBlind.ColorBlindMode.Protanomaly);
    }

    [Category("Color Blind Modes")]
    public void Deuteranopia()
    {
        FyColorBlind.SetColorBlindMode((int)FyColorBlind.ColorBlindMode.Deuteranopia);
    }

    [Category("Color Blind Modes")]
    public void Deuteranomaly()
    {
        FyColorBlind.SetColorBlindMode((int)FyColorBlind.ColorBlindMode.Deuteranomaly);
    }

    [Category("Color Blind Modes")]
    public void Tritanopia()
    {
        FyColorBlind.SetColorBlindMode((int)FyColorBlind.ColorBlindMode.Tritanopia);
    }

    [Category("Color Blind Modes")]
    public void Tritanomaly()
    {
        FyColorBlind.SetColorBlindMode((int)FyColorBlind.ColorBlindMode.Tritanomaly);
    }

    [Category("Color Blind Modes")]
    public void Achromatopia()
    {
        FyColorBlind.SetColorBlindMode((int)FyColorBlind.ColorBlindMode.Achromatopia);
    }

    [Category("Color Blind Modes")]
    public void Achromatomaly()
    {
        FyColorBlind.SetColorBlindMode((int)FyColorBlind.ColorBlindMode.Achromatomaly);
    }

    // returns the singleton instance
    public static SROptions Current
	{
		// The instance is created once by the static initializer, and the same one is returned
		// every time.
		get
		{
			return _current;
		}
	}

	/// <summary>
	/// Handlers receive this instance and the property name.
	/// </summary>
	public event SROptionsPropertyChanged PropertyChanged;

	public void OnPropertyChanged(string propertyName)
	{
		// With no subscribers, the change is dropped.
		if (PropertyChanged != null)
		{
			PropertyChanged(this, propertyName);
		}
	}



    #region support class



    //----------------------------------------------------------------------------------------------------
    // Defines the minimum and maximum values for a value when rendered on the debug panel as a slider
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        public readonly double Max;
        public readonly double Min;

        /// <summary>
        /// Values are stored as given; nothing here checks that min is not above max.
        /// </summary>
        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    //----------------------------------------------------------------------------------------------------
    // Defines the small increments used with the + and - buttons
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    //----------------------------------------------------------------------------------------------------
    // Used to specify the sort order of properties
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    //----------------------------------------------------------------------------------------------------
    // Used to specify the display name of properties
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }

    #endregion
}
