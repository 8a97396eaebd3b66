/*
 * Setup has to run first: it builds GUID-to-asset lookups, hooks the puzzle and cutscene flags so
 * that completions and plays are collected, then resets everything. PrepareSave copies live state
 * (waypoint, inventory, item holders) into runtime fields. Serialize writes those fields and the
 * variables into the object for this level's GUID. Deserialize reads them back into the fields and
 * variables, and ApplySceneData then pushes the fields into the live assets and replays played
 * cutscenes. All of these steps share the runtime-only fields below.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Timeline;

/// <summary>
/// This class handles serializing important level data, such as what puzzles are completed or what
/// items you've acquired. This class checks the attributes in our level definition for changes,
/// (created by our PzLevelDefinitionAsset class) and serializes those flags when appropriate
/// to create a save file. This data is then loaded in the level
/// automatically when our Framework.Serialization system loads a serialization file that has this
/// class's data in it.
/// </summary>
[CreateAssetMenu( fileName = "LevelSerializationAsset", menuName = "Bright Orchard/Pz Framework/Serialization/Level Serialization Asset", order = 1020 )]
public class PzLevelSerializationAsset : ScriptableObject, IFySerializable
{
  #region Editor Variables
  public string m_LevelName;
  #region ASSETS
  [Space]
  public PzLevelDefinitionAsset m_LevelDefinition;
  #region Items
  [Header( "Items" )]
  [Space]
  public PzInventoryAsset m_InventoryAsset;
  [Space]
  [SerializeField]
  [FyReadOnly]
  private FyCollectionAsset m_ItemHoldersAsset;
  #endregion
  
  #region Puzzles
  [Header( "Puzzles" )]
  [Space]
  public FyCollection m_PuzzleAssets = new FyCollection( typeof( PzPuzzleAsset ) );
  #endregion

  #region Cutscenes
  [Header( "Cutscenes" )]
  [Space]
  public FyCollection m_CutsceneAssets = new FyCollection( typeof( PzCutsceneAsset ) );
  #endregion

  #region Location
  [Header( "Location" )]
  [Space]
  public FyComponentAsset m_CurrentWaypointAsset;
  /// <summary>
  /// ApplySceneData casts each entry to PzWaypointInteraction.
  /// </summary>
  public FyCollectionAsset m_WaypointInteractionsAsset;
  #endregion

  [Space]
  public FyCollection m_AvailableItems = new FyCollection( typeof( PzInventoryItem ) );

  [Header( "Other Variables" )]
  [Space]
  public FyCollection m_Variables = new FyCollection( typeof( IFyVariable ) );
  #endregion
  #endregion

  #region Private Variables
  /// <summary>
  /// Keys inside this level's object in the save data.
  /// </summary>
  private const string k_HasProgressKey = "Progress";
  private const string k_IsCompletedKey = "Completed";

  private const string k_WaypointKey = "Waypoint";

  private const string k_PuzzlesKey = "Puzzles";
  private const string k_CutscenesKey = "Cutscenes";
  private const string k_InventoryKey = "Inventory";
  private const string k_ItemHoldersKey = "Item Holders";
  private const string k_ItemHolderItemKey = "Current Item";
  private const string k_ItemHolderOccupiedKey = "Occupied";
  private const string k_VariablesKey = "Variables";

  /// <summary>
  /// Appended to this asset's name to name the item holders collection, e.g. "Level1" gives
  /// "Level1-ItemHolders".
  /// </summary>
  private const string k_ItemHoldersSuffix = "-ItemHolders";

  #region Serialized Fields
  [SerializeField]
  private string m_GUID = string.Empty;
  #endregion

  #region Runtime-Only Fields
  [System.NonSerialized]
  private FyJSONObject m_Data;
  [System.NonSerialized]
  private string m_WaypointID;

  [System.NonSerialized]
  private List< string > m_Inventory = new List< string >();

  /// <summary>
  /// Occupied flag per holder GUID. An entry in m_ItemHolderItems exists only for holders flagged
  /// true here, and Serialize relies on that.
  /// </summary>
  [System.NonSerialized]
  private Dictionary< string, bool > m_ItemHoldersOccupied = new Dictionary< string, bool >();
  [System.NonSerialized]
  private Dictionary< string, string > m_ItemHolderItems = new Dictionary< string, string >();

  /// <summary>
  /// Filled by the callbacks from Setup and by Deserialize; AddCompletedPuzzle keeps entries
  /// unique.
  /// </summary>
  [System.NonSerialized]
  private List< PzPuzzleAsset > m_PuzzlesCompleted = new List< PzPuzzleAsset >();
  [System.NonSerialized]
  private List< PzCutsceneAsset > m_CutscenesPlayed = new List< PzCutsceneAsset >();

  /// <summary>
  /// Built in Setup. Deserialize indexes these directly, so a saved GUID with no matching asset
  /// throws.
  /// </summary>
  [System.NonSerialized]
  private Dictionary< string, PzPuzzleAsset > m_PuzzleDictionary = new Dictionary< string, PzPuzzleAsset >();
  [System.NonSerialized]
  private Dictionary< string, PzCutsceneAsset > m_CutsceneDictionary = new Dictionary< string, PzCutsceneAsset >();
  #endregion
  #endregion

  #region Public Methods
  public string GUID
  {
    get { return m_GUID; }
  }

  /// <summary>
  /// Call once: a second call throws on the duplicate dictionary keys and would also register every
  /// callback again.
  /// </summary>
  public void Setup()
  {
    // Setup dictionaries for quick conversion from GUID to asset.
    foreach( PzPuzzleAsset puzzleAsset in m_PuzzleAssets )
    {
      m_PuzzleDictionary.Add( puzzleAsset.GUID, puzzleAsset );
    }

    foreach( PzCutsceneAsset cutsceneAsset in m_CutsceneAssets )
    {
      m_CutsceneDictionary.Add( cutsceneAsset.GUID, cutsceneAsset );
    }

    // Setup variable hookups so that we track if things are completed or played
    foreach( PzPuzzleAsset puzzleAsset in m_PuzzleAssets )
    {
      PzPuzzleAsset asset = puzzleAsset;
      // Only a change to true is acted on. A reset to false leaves the list alone; ResetLevelData
      // clears it directly.
      asset.CompletionStateAsset.Register( ( newValue, oldValue, triggeredBy ) =>
      {
        bool bCompleted = (bool)newValue;
        if( bCompleted )
        {
          AddCompletedPuzzle( asset );
        }
      } );
    }

    foreach( PzCutsceneAsset cutsceneAsset in m_CutsceneAssets )
    {
      PzCutsceneAsset asset = cutsceneAsset;
      asset.m_HasPlayed.Register( ( newValue, oldValue, triggeredBy ) =>
      {
        bool bHasPlayed = (bool)newValue;
        if( bHasPlayed )
        {
          AddPlayedCutscene( asset );
        }
      } );
    }

    // Reset everything, in case we're loading for the first time
    ResetLevelData();
  }

  /// <summary>
  /// Reads the runtime fields rather than the scene, so the waypoint, inventory and holders are
  /// only as fresh as the last PrepareSave or Deserialize.
  /// </summary>
  public void Serialize( FyJSONObject parent )
  {
    m_Data = parent.Acquire( m_GUID );

    FyJSONObject puzzlesArray = new FyJSONObject();
    foreach( var puzzleAsset in m_PuzzlesCompleted )
    {
      puzzlesArray.Add( puzzleAsset.GUID );
    }

    FyJSONObject cutscenesArray = new FyJSONObject();
    foreach( var cutsceneAsset in m_CutscenesPlayed )
    {
      cutscenesArray.Add( cutsceneAsset.GUID );
    }

    FyJSONObject inventoryArray = new FyJSONObject();
    foreach( var item in m_Inventory )
    {
      inventoryArray.Add( item );
    }

    // Each holder becomes an object such as {"Occupied": true, "Current Item": itemGUID}; empty
    // holders store only the Occupied flag.
    FyJSONObject itemHoldersObject = new FyJSONObject();
    foreach( var holder in m_ItemHoldersOccupied )
    {
      string itemHolderGUID = holder.Key;
      bool occupied = holder.Value;

      FyJSONObject holderObject = new FyJSONObject();
      holderObject.Add( k_ItemHolderOccupiedKey, occupied );

      if( occupied )
      {
        string itemGUID = m_ItemHolderItems[ itemHolderGUID ];
        holderObject.Add( k_ItemHolderItemKey, itemGUID );
      }

      itemHoldersObject.Add( itemHolderGUID, holderObject );
    }

    FyJSONObject variablesArray = new FyJSONObject();
    // Each recognised variable is written as GUID to value; the first matching type wins, and
    // unmatched types write nothing.
    foreach( IFyVariable variableObj in m_Variables )
    {
      FyBooleanAsset boolVariable = variableObj as FyBooleanAsset;
      if( boolVariable != null )
      {
        variablesArray.Add( boolVariable.GUID, boolVariable.m_Value );
        continue;
      }

      FyFloatAsset floatVariable = variableObj as FyFloatAsset;
      if( floatVariable != null )
      {
        variablesArray.Add( floatVariable.GUID, floatVariable.m_Value );
        continue;
      }

      FyIntegerAsset intVariable = variableObj as FyIntegerAsset;
      if( intVariable != null )
      {
        variablesArray.Add( intVariable.GUID, intVariable.m_Value );
        continue;
      }

      FyStringAsset stringVariable = variableObj as FyStringAsset;
      if( stringVariable != null )
      {
        variablesArray.Add( stringVariable.GUID, stringVariable.m_Value );
      }
    }

    // k_NameKey is the static field declared near the end of the class.
    m_Data[ k_NameKey ] = m_LevelName;
    // Progress and completion come from the level definition at save time, not from the runtime
    // fields.
    m_Data[ k_HasProgressKey ] = m_LevelDefinition.GetHasProgress();
    m_Data[ k_IsCompletedKey ] = m_LevelDefinition.GetCompleted();
    m_Data[ k_WaypointKey ] = m_WaypointID;
    m_Data[ k_PuzzlesKey ] = puzzlesArray;
    m_Data[ k_CutscenesKey ] = cutscenesArray;
    m_Data[ k_InventoryKey ] = inventoryArray;
    m_Data[ k_ItemHoldersKey ] = itemHoldersObject;
    m_Data[ k_VariablesKey ] = variablesArray;
  }

  /// <summary>
  /// Adds to the runtime collections instead of replacing them, so they must be empty first, as
  /// ResetLevelData leaves them. A holder GUID already present would make the Add below throw, and
  /// inventory entries would be duplicated.
  /// </summary>
  public void Deserialize( FyJSONObject data )
  {
    m_Data = data.Acquire( m_GUID );

    var puzzlesArray = m_Data.Acquire( k_PuzzlesKey );
    var cutscenesArray = m_Data.Acquire( k_CutscenesKey );
    var variablesArray = m_Data.Acquire( k_VariablesKey );

    m_WaypointID = (string)m_Data.Acquire( k_WaypointKey );
    var inventoryArray = m_Data.Acquire( k_InventoryKey );

    var itemHoldersObject = m_Data.Acquire( k_ItemHoldersKey );

    // this recreates the puzzles that have been completed
    foreach( string puzzleGUID in puzzlesArray.ArrayValue )
    {
      var puzzleAsset = m_PuzzleDictionary[ puzzleGUID ];

      // setting the completion state will trigger the delegate registered in Setup, so the puzzle will be added to the list
      puzzleAsset.CompletionStateAsset.Set( true, false, this );
      // AddCompletedPuzzle ignores duplicates, so adding here as well as in the callback is
      // harmless.
      AddCompletedPuzzle( puzzleAsset );
    }

    // same as above but for cutscenes
    foreach( string cutsceneGUID in cutscenesArray.ArrayValue )
    {
      var cutsceneAsset = m_CutsceneDictionary[ cutsceneGUID ];

      cutsceneAsset.m_HasPlayed.Set( true, false, this );
      AddPlayedCutscene( cutsceneAsset );
    }
    
    // Each array element is a JSON value cast to its string GUID.
    foreach( FyJSONObject item in inventoryArray.ArrayValue )
    {
      m_Inventory.Add( (string)item );
    }

    foreach( var holderEntry in itemHoldersObject.ObjectValue )
    {
      string itemHolderGUID = holderEntry.Key;
      var itemHolderObject = holderEntry.Value;
      // Every saved holder must carry the Occupied key; an item GUID is read only when that flag
      // is true.
      bool occupied = (bool)itemHolderObject[ k_ItemHolderOccupiedKey ];

      m_ItemHoldersOccupied.Add( itemHolderGUID, occupied );

      if( occupied )
      {
        var itemGUID = (string)itemHolderObject[ k_ItemHolderItemKey ];
        m_ItemHolderItems.Add( itemHolderGUID, itemGUID );
      }
    }

    foreach( IFyVariable variableObj in m_Variables )
    {
      FyBooleanAsset boolVariable = variableObj as FyBooleanAsset;
      if( boolVariable != null )
      {
        // TryGet falls back to the starting value, so a variable added after the save was written
        // loads as its starting value.
        bool deserializedBool = (bool)variablesArray.TryGet( boolVariable.GUID, boolVariable.m_StartingValue );

        boolVariable.Set( deserializedBool, false, this );
        continue;
      }

      FyFloatAsset floatVariable = variableObj as FyFloatAsset;
      if( floatVariable != null )
      {
        float deserializedFloat = (float)variablesArray.TryGet( floatVariable.GUID, floatVariable.m_StartingValue );

        floatVariable.Set(deserializedFloat, false, this);
        continue; 
      }

      FyIntegerAsset intVariable = variableObj as FyIntegerAsset;
      if( intVariable != null )
      {
        int deserializedInt = (int)variablesArray.TryGet( intVariable.GUID, intVariable.m_StartingValue );

        intVariable.Set( deserializedInt, false, this );
        continue;
      }

      FyStringAsset stringVariable = variableObj as FyStringAsset;
      if( stringVariable != null )
      {
        string deserializedString = (string)variablesArray.TryGet( stringVariable.GUID, stringVariable.m_StartingValue );

        stringVariable.Set( deserializedString, false, this );
      }
    }

    // Setup the level's "home screen" information, to display level progress/state from the Home Screen UI.
    LoadProgress();
  }

  /// <summary>
  /// Missing keys count as false. Completion is only ever set here, never cleared, so a definition
  /// already marked complete stays complete.
  /// </summary>
  public void LoadProgress()
  {
    bool bLevelCompleted = (bool)m_Data.TryGet( k_IsCompletedKey, false );
    bool bLevelHasProgress = (bool)m_Data.TryGet( k_HasProgressKey, false );

    m_LevelDefinition.SetHasProgress( bLevelHasProgress );
    if( bLevelCompleted )
    {
      m_LevelDefinition.SetCompleted();
    }
  }

  /// <summary>
  /// Puts every puzzle, cutscene and variable asset back to its start state and empties the runtime
  /// collections. The callbacks from Setup ignore the false values set here.
  /// </summary>
  public void ResetLevelData()
  {
    foreach( PzPuzzleAsset puzzleAsset in m_PuzzleAssets )
    {
      puzzleAsset.ActiveStateAsset.Set( false, false, this );
      puzzleAsset.CompletionStateAsset.Set( false, false, this );
      puzzleAsset.DoReset();
    }
    m_PuzzlesCompleted.Clear();

    foreach( PzCutsceneAsset cutsceneAsset in m_CutsceneAssets )
    {
      cutsceneAsset.m_HasPlayed.Set( false, false, this );

      cutsceneAsset.m_IsPlaying.Set( false, false, this );
    }
    m_CutscenesPlayed.Clear();

    m_WaypointID = string.Empty;

    m_Inventory.Clear();

    m_ItemHoldersOccupied.Clear();
    m_ItemHolderItems.Clear();

    foreach( IFyVariable variable in m_Variables )
    {
      variable.ResetVariable();
    }
  }

  /// <summary>
  /// Assumes the runtime fields are already filled, for example by Deserialize.
  /// </summary>
  public void ApplySceneData()
  {
    // Setup our current waypoint
    foreach( var interaction in m_WaypointInteractionsAsset )
    {
      var waypointInteraction = (PzWaypointInteraction)interaction;

      // The first interaction whose waypoint GUID matches wins; if none matches, for example after
      // a reset, the current waypoint is left as it is.
      if( waypointInteraction.m_Waypoint.GUID == m_WaypointID )
      {
        m_CurrentWaypointAsset.Set( waypointInteraction.m_Waypoint, true, this );
        break;
      }
    }

    // Reset puzzles
    foreach( var puzzleObj in m_PuzzleAssets )
    {
      var puzzleAsset = (PzPuzzleAsset)puzzleObj;
      // Completed puzzles keep their state, and only unfinished ones are reset.
      if( puzzleAsset.IsCompleted == false )
      {
        puzzleAsset.DoReset();
      }
    }

    Dictionary< string, PzInventoryItem > items = new Dictionary< string, PzInventoryItem >();
    foreach( var itemObj in m_AvailableItems )
    {
      var item = (PzInventoryItem)itemObj;
      items.Add( item.GUID, item );
    }

    // Load inventory
    foreach( string itemGUID in m_Inventory )
    {
      if( items.ContainsKey( itemGUID ) == false )
      {
        continue;
      }

      var inventoryItem = items[ itemGUID ];
      if( inventoryItem != null )
      {
        m_InventoryAsset.AddItem( inventoryItem );
      }
    }

    // Load item holders
    foreach( var itemHolderObj in m_ItemHoldersAsset )
    {
      var itemHolder = (PzItemHolder)itemHolderObj;

      if( !m_ItemHoldersOccupied.ContainsKey( itemHolder.GUID ) )
      {
        // A holder without saved state is skipped; the holders after it are still restored.
        continue;
      }

      // A saved item that is no longer available is skipped, as in the inventory loop, and the
      // holder restores empty.
      bool occupiedState = m_ItemHoldersOccupied[ itemHolder.GUID ] && items.ContainsKey( m_ItemHolderItems[ itemHolder.GUID ] );
      itemHolder.m_Occupied.Set( occupiedState, false, this );
      if( occupiedState )
      {
        string itemGUID = m_ItemHolderItems[ itemHolder.GUID ];
        var itemHolderItem = items[ itemGUID ];
        itemHolder.ResumeWithItem( itemHolderItem );
      }
      else
      {
        itemHolder.ResumeWithoutItem();
      }
    }

    // Runs after the inventory and holders are restored.
    SkipCutscenes();
  }

  /// <summary>
  /// Captures live state into the runtime fields ahead of Serialize.
  /// </summary>
  public void PrepareSave()
  {
    PzWaypoint waypoint = m_CurrentWaypointAsset.Get() as PzWaypoint;
    // If the current value is not a PzWaypoint, the previously stored ID is kept.
    if( waypoint )
    {
      m_WaypointID = waypoint.GUID;
    }

    m_Inventory.Clear();
    // Empty slots are skipped, so the saved list is compacted; capacity 4 with items in slots 0
    // and 2 saves two GUIDs.
    for( int i = 0; i < m_InventoryAsset.m_Capacity; i++ )
    {
      var item = m_InventoryAsset.GetItem( i );
      if( item )
      {
        m_Inventory.Add( item.GUID );
      }
    }

    m_ItemHoldersOccupied.Clear();
    m_ItemHolderItems.Clear();
    foreach( var itemHolderObj in m_ItemHoldersAsset )
    {
      var holderAsset = (PzItemHolder)itemHolderObj;

      var holderItem = holderAsset.m_CurrentItem;
      // A holder flagged occupied with no current item is saved empty, since it has no item to
      // save.
      bool occupied = holderAsset.m_Occupied.m_Value && holderItem != null;

      // After the Clear, a key is found here only if two holders share a GUID, and the last one
      // then wins.
      if( !m_ItemHoldersOccupied.ContainsKey( holderAsset.GUID ) )
      {
        m_ItemHoldersOccupied.Add( holderAsset.GUID, occupied );
      }
      else
      {
        m_ItemHoldersOccupied[ holderAsset.GUID ] = occupied;
      }

      if( occupied )
      {
        if( !m_ItemHolderItems.ContainsKey( holderAsset.GUID ) )
        {
          m_ItemHolderItems.Add( holderAsset.GUID, holderItem.GUID );
        }
        else
        {
          m_ItemHolderItems[ holderAsset.GUID ] = holderItem.GUID;
        }
      }
    }
  }

  /// <summary>
  /// Wipes the level's saved state so that a replay starts fresh, then records completion on the
  /// definition.
  /// </summary>
  public void OnLevelCompleted()
  {
    ResetLevelData();

    // Make sure we're not carrying any legacy progress, which might cause issues if we don't clear this out.
    m_LevelDefinition.SetHasProgress( false );
    m_LevelDefinition.SetCompleted();
  }

  /// <summary>
  /// Only live assets are changed; the runtime save fields are left as they are.
  /// </summary>
  public void OnLeavingLevel()
  {
    // Deactivate some stuff to prevent invalid usage
    foreach( var puzzleObj in m_PuzzleAssets )
    {
      var puzzleAsset = (PzPuzzleAsset)puzzleObj;
      puzzleAsset.DoDeactivate();
    }

    foreach( var cutsceneObj in m_CutsceneAssets )
    {
      var cutsceneAsset = (PzCutsceneAsset)cutsceneObj;
      cutsceneAsset.m_IsPlaying.Set( false, false, this );
    }

    m_CurrentWaypointAsset.Set( null, false, this );

    // Clear inventory before leaving, in case we're carrying over to other levels.
    m_InventoryAsset.RemoveAllItems();
  }
  #endregion

  #region Private Methods
  /// <summary>
  /// Keeps each puzzle once, using a linear Contains check.
  /// </summary>
  private void AddCompletedPuzzle( PzPuzzleAsset puzzleAsset )
  {
    if( !m_PuzzlesCompleted.Contains( puzzleAsset ) )
    {
      m_PuzzlesCompleted.Add( puzzleAsset );
    }
  }

  private void AddPlayedCutscene( PzCutsceneAsset cutsceneAsset )
  {
    if( !m_CutscenesPlayed.Contains( cutsceneAsset ) )
    {
      m_CutscenesPlayed.Add( cutsceneAsset );
    }
  }

  /// <summary>
  /// Matches exact types only, so subclasses of these tracks are not muted.
  /// </summary>
  private bool ShouldMuteTimelineTrack( TrackAsset trackAsset )
  {
    System.Type trackType = trackAsset.GetType();

    // it's safe to mute audio and event callbacks since we use these for "in-game" actions instead of cutscene-specific actions
    return trackType == typeof( FyAudioPlayableTrack ) || trackType == typeof( FyEventPlayableTrack );
  }

  /// <summary>
  /// Each played cutscene is jumped to its end and played, so the timeline's final state is applied
  /// to the scene.
  /// </summary>
  private void SkipCutscenes()
  {
    foreach( var cutsceneAsset in m_CutscenesPlayed )
    {
      // Yeah, kind of weird, but this forces the timeline to properly evaluate :)
      // If we didn't do this, there would be weird things happen, ex. the wrong
      //  buildings and workers would be spawned in the Restaurant level
      // We mute all relevant tracks in order to make sure that, for instance, audio doesn't play while beeing
      // evaluated
      var relevantTracks = cutsceneAsset.m_Timeline.GetOutputTracks().Where( ShouldMuteTimelineTrack ).ToArray();
      foreach( var track in relevantTracks )
      {
        // Tracks are muted only when the cutscene reports HasPlayed, and they are unmuted right
        // after Play returns.
        track.muted = cutsceneAsset.HasPlayed;
      }

      // Setting time to duration makes Play evaluate the last frame.
      cutsceneAsset.m_Director.time = cutsceneAsset.m_Director.duration;
      cutsceneAsset.m_Director.Play();

      foreach( var track in relevantTracks )
      {
        track.muted = false;
      }
    }
  }
  #endregion

  private static string k_NameKey = "Name";

  #region Editor files
  [ ContextMenu( "Regenerate GUID" ) ]
  void RegenerateGUID()
  {
    // Save data is keyed by this GUID, so data written under the old GUID is not read under the
    // new one.
    FyIdentifierHelper.RegenerateGUID( ref m_GUID );
  }

  void OnValidate()
  {
  }

  /// <summary>
  /// Creates the holders collection in memory if missing and renames it whether new or not.
  /// </summary>
  [ ContextMenu( "Generate Sub-Assets" ) ]
  public void GenerateSubAssets()
  {
    if( m_ItemHoldersAsset == null )
    {
      m_ItemHoldersAsset = CreateInstance< FyCollectionAsset >();
      m_ItemHoldersAsset.m_TypeName = typeof( PzItemHolder ).Name;
    }
    m_ItemHoldersAsset.name = name + k_ItemHoldersSuffix;
  }
  #endregion
}
