/*
 * Builds a two-slot inventory with its physical item root, a UI row of slots, an item cursor, item
 * holders, item audio and an inspector, then drives them through the input rig and checks
 * inventory slots, holder state, started sounds, indicator colours and the order of heard events.
 * Pressing a holder moves its item into the inventory asset, and the physical inventory mirrors
 * that asset. A held UI slot raises the ItemHeld and ItemReleased assets, which the cursor listens
 * to, so that a drag from a slot delivers to whichever holder is under the pointer on release. The
 * selected-index asset and the camera asset are shared by the UI, cursor and inspector. m_Heard
 * collects labels from every hooked event in the order they fire.
 */
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class J71_InventoryTests : GameTest
{
	/// <summary>
	/// The same paths name the audio events and are counted in RuntimeManager.StartedEvents, so an
	/// assertion on Starts only matches a sound started under exactly this path.
	/// </summary>
	const string PickupSound = "event:/Item/Pickup", InsertSound = "event:/Item/Insert";
	/// <summary>
	/// The three holders are spread along x at z 5, away from the slot row at y -2, so a click or
	/// release hits one target only.
	/// </summary>
	static readonly Vector3 ShelfAt = new Vector3(-2f, 1f, 5f), BoxAt = new Vector3(0f, 1f, 5f), DoorAt = new Vector3(3f, 0f, 5f);
	readonly InputRig m_Rig;
	readonly PzInventoryAsset m_Inventory;
	readonly FyIntegerAsset m_Selected;
	readonly FyEventAsset m_ItemSelected, m_ItemHeld, m_ItemReleased;
	readonly FyComponentAsset m_Camera, m_PhysicalAsset;
	readonly PzPhysicalInventory m_Physical;
	readonly PzInventoryItem m_Key, m_Gem;
	/// <summary>
	/// Holder events and the cursor's drag start and end append here in firing order, and the first
	/// test clears it before asserting that order.
	/// </summary>
	readonly List<string> m_Heard = new List<string>();

	public J71_InventoryTests()
	{
		m_Rig = new InputRig();
		m_Inventory = Asset<PzInventoryAsset>();
		// A capacity of 2 sets how many slots InventoryUI lays out and matches the two indicator
		// images and the two items picked up.
		m_Inventory.m_Capacity = 2;
		m_Selected = Asset<FyIntegerAsset>();
		(m_ItemSelected, m_ItemHeld, m_ItemReleased) = (Asset<FyEventAsset>("ItemSelected"), Asset<FyEventAsset>("ItemHeld"), Asset<FyEventAsset>("ItemReleased"));
		m_Camera = Asset<FyComponentAsset>("MainCamera");
		m_Camera.Set(m_Rig.Camera);
		// The object stays inactive until its fields are set, so the component's Awake and
		// OnEnable see the inventory and selected index already wired.
		var go = Inactive("PhysicalInventory");
		m_Physical = go.AddComponent<PzPhysicalInventory>();
		(m_Physical.m_Inventory, m_Physical.m_SelectedItemIndex) = (m_Inventory, m_Selected);
		m_Physical.m_ItemRoot.SetToValue(new GameObject("ItemRoot"));
		go.SetActive(true);
		// The cursor and inspector reach the physical inventory through this component asset, not
		// by direct reference.
		m_PhysicalAsset = Asset<FyComponentAsset>("PhysicalInventory");
		m_PhysicalAsset.Set(m_Physical);
		(m_Key, m_Gem) = (Item("Key"), Item("Gem"));
	}

	/// <summary>
	/// Objects start inactive so that components added afterwards get their fields before Unity
	/// runs Awake and OnEnable.
	/// </summary>
	static GameObject Inactive(string name) { var go = new GameObject(name); go.SetActive(false); return go; }

	static PzInventoryItem Item(string name)
	{
		PzInventoryItem item = Asset<PzInventoryItem>(name);
		// Instantiating an inactive prefab yields clones named like "GemPrefab(Clone)", which
		// later assertions look for by name.
		item.m_ItemPrefab = Inactive(name + "Prefab");
		item.m_ItemPrefab.AddComponent<PzPhysicalItem>();
		return item;
	}

	/// <summary>
	/// Wraps a label into an FyEvent whose listener logs it to m_Heard.
	/// </summary>
	FyEvent Heard(string label)
	{
		var e = Event(() => m_Heard.Add(label));
		return e;
	}

	/// <summary>
	/// Does the same as Heard for fields that take an event asset, by registering a listener on it.
	/// </summary>
	FyEventAsset HeardAsset(string label)
	{
		FyEventAsset asset = Asset<FyEventAsset>(label);
		asset.Register(new BootScene.Listener(() => m_Heard.Add(label)));
		return asset;
	}

	/// <summary>A holder on the holder layer whose press picks its item up; the level enables it, as its waypoint would.</summary>
	PzItemHolder Holder(string name, Vector3 at, PzInventoryItem item, params PzInventoryItem[] valid)
	{
		PzItemHolder holder = m_Rig.Interaction<PzItemHolder>(name, at);
		// The cursor's raycast mask is built from this layer, so a holder on any other layer would
		// not receive a dragged item.
		holder.gameObject.layer = PzItemHolder.c_ItemHolderLayer;
		(holder.m_TargetInventory, holder.m_ItemParent, holder.m_CurrentItem, holder.m_ValidItems) = (m_Inventory, holder.transform, item, valid);
		holder.m_Occupied = Asset<FyBooleanAsset>(name + "-Occupied");
		holder.m_Complete = Heard(name + " pressed");
		// A press now both logs "pressed" and calls Pickup, which moves the holder's item into
		// m_TargetInventory.
		holder.m_Complete.m_Value.AddListener(holder.Pickup);
		(holder.m_OnPickup, holder.m_OnDeliver) = (Heard(name + " picked up"), Heard(name + " delivered"));
		holder.Enable();
		holder.gameObject.SetActive(true);
		return holder;
	}

	static GameObject Audio()
	{
		var go = Inactive("ItemAudio");
		// Each sound gets its own player on the shared object, with the path used both as the
		// asset name and as the event it starts.
		FyAudioPlayer Player(string path)
		{
			var player = go.AddComponent<FyAudioPlayer>();
			player.m_AudioAsset = Asset<FyAudioAsset>(path);
			player.m_AudioAsset.m_Event = path;
			return player;
		}
		var audio = go.AddComponent<GenericItemAudio>();
		(audio.m_PickupSound, audio.m_DeliverSound) = (Player(PickupSound), Player(InsertSound));
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// Counts every start of that exact path, so two pickups give 2.
	/// </summary>
	static int Starts(string path) { return RuntimeManager.StartedEvents.Count(e => e == path); }

	/// <summary>
	/// Slot i sits at x = -3 + 1.5i on y -2, so slot 0 is at (-3, -2, 5) and slot 1 at (-1.5, -2,
	/// 5).
	/// </summary>
	static Vector3 SlotAt(int i) { return new Vector3(-3f + 1.5f * i, -2f, 5f); }

	/// <summary>The UI slot prefab: a press that selects its slot, a hold that starts the drag and whose release drags out of the UI.</summary>
	void InventoryUI()
	{
		// The press, hold and slot components share one object, which the UI clones once per
		// capacity slot under its parent.
		FyInteractionPress press = m_Rig.Interaction<FyInteractionPress>("Slot", Vector3.zero);
		GameObject prefab = press.gameObject;
		// Pressing a slot raises ItemSelected, which the UI takes as its selection event.
		press.m_Grabbed = new FyEvent { m_Asset = m_ItemSelected };
		press.m_InputBehavior = FyInputController.InputBehavior.MULTIPLE;
		var hold = prefab.AddComponent<FyInteractionHold>();
		hold.m_InteractableSystem = m_Rig.System;
		hold.m_DetectionObject.SetToValue(prefab);
		hold.m_CollisionObject.SetToValue(prefab);
		(hold.m_Complete, hold.m_Released) = (new FyEvent { m_Asset = m_ItemHeld }, new FyEvent { m_Asset = m_ItemReleased });
		var icon = new GameObject("Icon").AddComponent<Image>();
		icon.transform.SetParent(prefab.transform);
		var slot = prefab.AddComponent<PzInventoryUISlot>();
		BootScene.Set(slot, "m_ItemImage", icon);
		BootScene.Set(slot, "m_PressInteraction", press);

		var go = Inactive("InventoryUI");
		var ui = go.AddComponent<PzInventoryUI>();
		(ui.m_Inventory, ui.m_InventoryItemSelected, ui.m_SelectedItem, ui.m_ItemSlotPrefab, ui.m_Parent) = (m_Inventory, m_ItemSelected, m_Selected, prefab, go.transform);
		go.SetActive(true);
		// The layout places the slots in a row below the view.
		for (int i = 0; i < m_Inventory.m_Capacity; i++)
		{
			// GetChild(i) throws unless the UI has made at least m_Capacity children; each clone
			// is moved to its SlotAt position and activated so the rig's pointer can hit it.
			go.transform.GetChild(i).position = SlotAt(i);
			go.transform.GetChild(i).gameObject.SetActive(true);
		}
	}

	PzItemCursor Cursor()
	{
		var go = Inactive("ItemCursor");
		var cursor = go.AddComponent<PzItemCursor>();
		(cursor.m_Inventory, cursor.m_PhysicalInventoryAsset, cursor.m_SelectedItem, cursor.m_MainCamera) = (m_Inventory, m_PhysicalAsset, m_Selected, m_Camera);
		// The layer index becomes a one-bit mask by shifting 1 left by it.
		cursor.m_ItemHolderLayer = 1 << PzItemHolder.c_ItemHolderLayer;
		(cursor.m_UIItemReleasedEvent, cursor.m_UIItemHeldEvent) = (m_ItemReleased, m_ItemHeld);
		(cursor.m_InvokeOnDragStart, cursor.m_InvokeOnDragEnd) = (HeardAsset("drag start"), HeardAsset("drag end"));
		go.SetActive(true);
		return cursor;
	}

	/// <summary>Hold a slot until its hold completes, move the pointer to a point, let go.</summary>
	void Drag(Vector3 slot, Vector3 to)
	{
		// Steps a frame so the slots are live, then holds for 70 frames of 1/60 s (about 1.17 s)
		// so the hold completes; nothing is stepped after MouseUp, so any delivery has to happen
		// during the release itself.
		EngineDriver.Step();
		m_Rig.MouseDown(slot);
		EngineDriver.Step(70, 1f / 60f);
		m_Rig.MouseMove(to);
		m_Rig.MouseUp();
	}

	[Fact]
	public void J71_Inventory_PickUp_DragOntoTheHolderThatWantsIt_Delivers_AndADropNoHolderTakesReturnsTheItem()
	{
		Audio();
		InventoryUI();
		Cursor();
		var indicator = new GameObject("Indicator").AddComponent<UIInventoryIndicator>();
		indicator.m_InventoryAsset = m_Inventory;
		indicator.m_Indicators = new[] { new GameObject("A").AddComponent<Image>(), new GameObject("B").AddComponent<Image>() };
		// Shelf holds the key and box the gem; the door starts empty and accepts only the gem.
		PzItemHolder shelf = Holder("Shelf", ShelfAt, m_Key), box = Holder("Box", BoxAt, m_Gem), door = Holder("Door", DoorAt, null, m_Gem);
		EngineDriver.Step();

		m_Rig.Click(ShelfAt);
		EngineDriver.Step();
		m_Rig.Click(BoxAt);
		Assert.Equal(new[] { m_Key, m_Gem }, new[] { m_Inventory.GetItem(0), m_Inventory.GetItem(1) });
		// After both pickups neither holder counts as occupied, through either the property or the
		// boolean asset.
		Assert.False(shelf.IsOccupied || shelf.m_Occupied.Get() || box.IsOccupied);
		Assert.Equal(2, Starts(PickupSound));
		// With both slots filled, every indicator turns grey.
		Assert.All(indicator.m_Indicators, i => Assert.Equal(Color.grey, i.color));
		Assert.Equal(2, m_Physical.ItemCount);
		// A picked-up physical item is moved onto the "Item" layer.
		Assert.Equal(LayerMask.NameToLayer("Item"), m_Physical.GetItem(1).gameObject.layer);

		// Clearing the log leaves only the drag's own events to compare.
		m_Heard.Clear();
		Drag(SlotAt(1), DoorAt);
		Assert.True(door.m_Occupied.Get() && door.CurrentItem == m_Gem);
		// Slots are not compacted: the key stays in slot 0 and slot 1 becomes null.
		Assert.Equal(new[] { m_Key, null }, new[] { m_Inventory.GetItem(0), m_Inventory.GetItem(1) });
		Assert.Equal(1, m_Physical.ItemCount);
		Assert.Equal(1, Starts(InsertSound));
		// Only the emptied slot's indicator goes back to white.
		Assert.Equal(new[] { Color.grey, Color.white }, indicator.m_Indicators.Select(i => i.color));
		Assert.Equal(new[] { "drag start", "Door delivered", "drag end" }, m_Heard);

		// The door is taken and never wanted the key: the key goes back, hidden.
		Drag(SlotAt(0), DoorAt);
		// The key stays in slot 0 and the door keeps its gem; the key's physical item is hidden
		// and no second insert sound starts.
		Assert.Same(m_Key, m_Inventory.GetItem(0));
		Assert.Same(m_Gem, door.CurrentItem);
		Assert.False(m_Physical.GetItem(0).gameObject.activeSelf);
		Assert.Equal(1, Starts(InsertSound));
	}

	[Fact]
	public void J71_Cursor_DraggedStraightFromOneHolderOntoTheNext_DeliversToTheOneUnderThePointer()
	{
		InventoryUI();
		Cursor();
		PzItemHolder shelf = Holder("Shelf", ShelfAt, null, m_Gem), box = Holder("Box", BoxAt, null, m_Gem);
		// Added straight to the asset, the gem lands in slot 0, which is where the drag starts.
		m_Inventory.AddItem(m_Gem);
		EngineDriver.Step();
		m_Rig.MouseDown(SlotAt(0));
		EngineDriver.Step(70, 1f / 60f);
		// The pointer crosses the shelf, which also accepts the gem, before stopping over the box,
		// and only the holder under the pointer at release takes it.
		m_Rig.MouseMove(ShelfAt);
		m_Rig.MouseMove(BoxAt);
		m_Rig.MouseUp();
		Assert.Same(m_Gem, box.CurrentItem);
		Assert.Null(shelf.CurrentItem);
	}

	[Fact]
	public void J71_InventoryUI_ShowsTheItemsHeldBeforeItLoads()
	{
		// The key is added before the UI exists, so the UI has to read existing contents when it
		// loads.
		m_Inventory.AddItem(m_Key);
		InventoryUI();
		Transform slots = GameObject.Find("InventoryUI").transform;
		// Child 0 of each slot is the Icon image made in InventoryUI; it shows only for the filled
		// slot 0.
		Assert.Equal(new[] { true, false }, new[] { 0, 1 }.Select(i => slots.GetChild(i).GetChild(0).gameObject.activeSelf));
	}

	[Fact]
	public void J71_CursorAndInspector_StillFollowTheCameraAfterADisable()
	{
		// The key gives the physical inventory an item 0 for the inspector to show.
		m_Inventory.AddItem(m_Key);
		PzItemCursor cursor = Cursor();
		PzItemInspector inspector = Inspector();
		EngineDriver.Step();
		// Toggling each object off and on, then pointing the camera asset at a new camera at x 10,
		// checks that both read the camera asset afresh rather than a value cached on enable.
		foreach (var go in new[] { cursor.gameObject, inspector.gameObject }) { go.SetActive(false); go.SetActive(true); }
		var moved = new GameObject("CutsceneCamera").AddComponent<Camera>();
		moved.transform.position = new Vector3(10f, 0f, 0f);
		m_Camera.Set(moved);
		Transform root = m_Physical.m_ItemRoot.Get().transform;

		inspector.m_StartOnEvent.Invoke();
		// The new camera at (10, 0, 0) looks along +z, so an inspect distance of 1.5 puts the item
		// root at (10, 0, 1.5).
		Assert.Equal(new Vector3(10f, 0f, 1.5f), root.position);
		Assert.True(m_Physical.GetItem(0).gameObject.activeSelf);
		inspector.m_EndOnEvent.Invoke();

		m_Rig.MouseMove(new Vector3(0f, 0f, 5f));
		// ItemHeld is raised directly, as a completed slot hold would raise it, to start a cursor
		// drag.
		m_ItemHeld.Invoke();
		Assert.Equal(new Vector3(10f, 0f, 2f), root.position);
	}

	/// <summary>The inspector, started and ended by events; the item it shows needs a description to tick.</summary>
	PzItemInspector Inspector()
	{
		// The description ticker needs a language list and a key asset holding one text per
		// language, here only "en".
		var languages = FyStringKeyValueAsset.Create("LANGUAGES", new List<string> { "en" }, null);
		BootScene.Set(m_Key, "m_DescriptionLocalizationAsset", FyStringKeyValueAsset.Create("KEY_TEXT", new List<string> { "Opens the door." }, languages));
		var localization = Asset<FyLocalizationSystemAsset>();
		localization.m_Language = BootScene.Variable<FyStringAsset, string>("Language", "en");
		var go = Inactive("Inspector");
		var inspector = go.AddComponent<PzItemInspector>();
		inspector.m_ItemName = new GameObject("Name").AddComponent<FyLocalizationRegistrar>();
		inspector.m_ItemName.m_Text.SetToValue(inspector.m_ItemName.gameObject.AddComponent<Text>());
		inspector.m_ItemDescription = go.AddComponent<UITextTicker>();
		inspector.m_ItemDescription.m_LocalizationSystem = localization;
		inspector.m_ItemDescription.m_UIText = new GameObject("Description").AddComponent<Text>();
		inspector.m_ItemDescription.m_CharactersPerSecond = new FyInteger { m_UseValue = true, m_Value = 60 };
		(inspector.m_PhysicalInventoryAsset, inspector.m_SelectedItem, inspector.m_MainCamera) = (m_PhysicalAsset, m_Selected, m_Camera);
		// This 1.5 is the z offset from the camera asserted in the camera test.
		inspector.m_InspectDistance = new FyFloat { m_UseValue = true, m_Value = 1.5f };
		(inspector.m_StartOnEvent, inspector.m_EndOnEvent) = (Asset<FyEventAsset>("Inspect"), Asset<FyEventAsset>("EndInspect"));
		(inspector.m_InvokeOnInspectStart, inspector.m_InvokeOnInspectEnd) = (Asset<FyEventAsset>("InspectStarted"), Asset<FyEventAsset>("InspectEnded"));
		go.SetActive(true);
		return inspector;
	}

	[Fact]
	public void J71_HolderRestoredWithAnotherItem_ShowsThatItem()
	{
		PzItemHolder holder = Holder("Pedestal", ShelfAt, m_Key);
		EngineDriver.Step();
		// The holder starts with the key and resumes with the gem; after a frame its only child is
		// the gem's clone, so the key's clone is gone.
		holder.ResumeWithItem(m_Gem);
		EngineDriver.Step();
		Assert.Equal(new[] { "GemPrefab(Clone)" }, Enumerable.Range(0, holder.transform.childCount).Select(i => holder.transform.GetChild(i).gameObject.name));
	}

	[Fact]
	public void J71_InventoryAsset_HoldsItemsWithoutAPhysicalInventory_AndKeepsThemWhenItIsReEnabled()
	{
		// A second inventory asset with no physical inventory attached still stores and returns
		// items.
		PzInventoryAsset restored = Asset<PzInventoryAsset>();
		restored.AddItem(m_Key);
		Assert.Same(m_Key, restored.GetItem(0));

		m_Inventory.AddItem(m_Key);
		m_Inventory.AddItem(m_Gem);
		// Toggling the physical inventory keeps the asset's contents, and removing slot 0 then
		// leaves one physical item under the root, the gem's clone.
		m_Physical.gameObject.SetActive(false);
		m_Physical.gameObject.SetActive(true);
		Assert.Same(m_Gem, m_Inventory.GetItem(1));
		m_Inventory.RemoveItem(0);
		EngineDriver.Step();
		Assert.Equal(1, m_Physical.ItemCount);
		Assert.Equal(1, m_Physical.m_ItemRoot.Get().transform.childCount);
		Assert.Equal("GemPrefab(Clone)", m_Physical.GetItem(0).gameObject.name);
	}

	[Fact]
	public void J71_ItemAudio_StopsListeningOnceDestroyed()
	{
		// The audio object is destroyed before any pickup; the pickup still works but no pickup
		// sound starts.
		Object.Destroy(Audio());
		Holder("Shelf", ShelfAt, m_Key);
		EngineDriver.Step();
		m_Rig.Click(ShelfAt);
		Assert.Same(m_Key, m_Inventory.GetItem(0));
		Assert.Equal(0, Starts(PickupSound));
	}
}
