/*
 * Drives the waypoint scanner from scan to marker. A scan event starts a pulse from a scanner at
 * the origin, and once the pulse reaches an interaction point on an arrived-at waypoint, a marker
 * from a pool on the canvas is placed over that point. The pool is registered under a component
 * asset that the points also read. Each test builds a scanner and points, steps the engine clock,
 * and then checks the markers under the canvas, the pulse renderer and the cooldown value.
 */
using UnityEngine;
using Xunit;

public class J36_ScanTests : GameTest
{
	readonly InputRig m_Rig;
	readonly FyEventAsset m_Scan, m_Stop;
	readonly FyComponentAsset m_ScannerAsset, m_PoolAsset;
	readonly PzWaypoint m_Waypoint;
	readonly RectTransform m_Canvas;

	public J36_ScanTests()
	{
		m_Rig = new InputRig();
		m_Scan = Asset<FyEventAsset>("Scan");
		m_Stop = Asset<FyEventAsset>("StopMarkers");
		m_ScannerAsset = Asset<FyComponentAsset>("Scanner");
		m_PoolAsset = Asset<FyComponentAsset>("ScannerPool");
		m_Waypoint = new GameObject("Waypoint").AddComponent<PzWaypoint>();
		m_Waypoint.m_AccessibleInteractions.m_UseValue = true;

		// The pool sits on an 800x600 canvas; its prefab is a marker whose animator clip lasts 1 s and
		// whose UI object follows the point with its child root for 0.5 s.
		var canvas = new GameObject("Canvas", typeof(RectTransform));
		// Objects are built inactive and activated last, so Unity runs Awake and OnEnable only
		// after every field is set.
		canvas.SetActive(false);
		canvas.AddComponent<Canvas>();
		m_Canvas = (RectTransform)canvas.transform;
		m_Canvas.sizeDelta = new Vector2(800f, 600f);
		var prefab = new GameObject("Marker", typeof(RectTransform));
		prefab.SetActive(false);
		prefab.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { length = 1f } } };
		var marker = prefab.AddComponent<PzWaypointScannerUIObject>();
		marker.m_RootTransform = (RectTransform)new GameObject("Root", typeof(RectTransform)).transform;
		marker.m_RootTransform.SetParent(prefab.transform);
		marker.m_AnimationTime = 0.5f;
		marker.m_EntryAnimation = marker.m_LoopingSequence = marker.m_ExitAnimation = prefab.AddComponent<FySequence>();
		marker.m_StopOnEvent = new[] { m_Stop };
		var pool = canvas.AddComponent<PzWaypointScannerPool>();
		pool.m_ScannerObjectPrefab = prefab;
		// At most two markers can be shown at once.
		pool.m_MaxObjects = 2;
		var registrar = canvas.AddComponent<FyComponentRegistrar>();
		registrar.m_Variable = m_PoolAsset;
		registrar.m_Component = pool;
		canvas.SetActive(true);
	}

	/// <summary>A scanner at the origin: pulse speed 10, cooldown 5 s.</summary>
	PzScanner Scanner(FyFloatAsset progress = null)
	{
		var go = new GameObject("Scanner");
		go.SetActive(false);
		var scanner = go.AddComponent<PzScanner>();
		scanner.m_ScanOnEvent = m_Scan;
		scanner.m_ScannerComponentAsset = m_ScannerAsset;
		scanner.m_CooldownProgress = progress;
		scanner.m_ScannerEffectRenderer = new GameObject("Pulse").AddComponent<MeshRenderer>();
		scanner.m_ScannerEffectRenderer.sharedMaterial = new Material((Shader)null);
		scanner.m_SizeCurve = scanner.m_DepthCurve = scanner.m_VisibilityCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		go.SetActive(true);
		return scanner;
	}

	/// <summary>An interaction point; it turns itself off at Start until a waypoint it belongs to is arrived at.</summary>
	PzWaypointInteraction Point(string name, Vector3 position, bool onWaypoint = true)
	{
		var point = m_Rig.Interaction<PzWaypointInteraction>(name, position);
		point.m_Waypoint = m_Waypoint;
		point.m_ScannerComponentAsset = m_ScannerAsset;
		point.m_ScannerObjectPoolAsset = m_PoolAsset;
		point.gameObject.SetActive(true);
		// This replaces the list rather than adding to it, so only the latest point made with
		// onWaypoint counts as on the waypoint.
		if (onWaypoint) m_Waypoint.m_AccessibleInteractions.m_Value = new Object[] { point };
		return point;
	}

	PzWaypointScannerUIObject[] Shown() { return m_Canvas.GetComponentsInChildren<PzWaypointScannerUIObject>(); }

	[Fact]
	public void J36_Scan_PulsesAndShowsAMarkerOverThePointWhenThePulseReachesIt()
	{
		var scanner = Scanner();
		var door = new Vector3(6f, -3f, 25f);   // 25.9 from the scanner: the pulse reaches it after 2.59 s
		Point("Door", door);
		// The step lets Start run first, so the arrival below is what leaves the point on.
		EngineDriver.Step();
		m_Waypoint.OnArrived(false);

		m_Scan.Invoke();
		Assert.True(scanner.m_ScannerEffectRenderer.enabled);
		// Ten half-second steps make 2.5 s, just short of the 2.59 s the pulse needs; the next
		// half step brings the clock to 3 s, past it.
		EngineDriver.Step(5, 0.5f);
		Assert.Empty(Shown());
		EngineDriver.Step(0.5f);

		PzWaypointScannerUIObject marker = Assert.Single(Shown());
		Assert.Equal(door, marker.transform.position);
		Assert.True(marker.IsOccupied);
		Vector3 viewport = m_Rig.Camera.WorldToViewportPoint(door);
		// Viewport coordinates run from 0 to 1, so scaling by 800x600 and subtracting half gives a
		// position about the canvas centre: viewport (0.5, 0.5) lands at (0, 0).
		Assert.Equal(new Vector2(viewport.x * 800f - 400f, viewport.y * 600f - 300f), marker.m_RootTransform.anchoredPosition);

		// Two more seconds end the marker's display and hand it back to the pool, so it is neither
		// occupied nor found under the canvas.
		EngineDriver.Step(4, 0.5f);
		Assert.False(marker.IsOccupied);
		Assert.Empty(Shown());
		EngineDriver.Step(2, 0.5f);
		Assert.False(scanner.m_ScannerEffectRenderer.enabled);
	}

	[Fact]
	public void J36_Scan_FindsAPointEnabledBeforeTheScanner()
	{
		Point("Door", new Vector3(0f, 0f, 10f));
		EngineDriver.Step();
		m_Waypoint.OnArrived(false);
		Scanner();

		m_Scan.Invoke();
		// The point is 10 away, so the pulse arrives at 1 s; by now 1.5 s have passed.
		EngineDriver.Step(3, 0.5f);
		Assert.Single(Shown());
	}

	[Fact]
	public void J36_Scan_SkipsPointsNotEnabled_DropsARescanInTheCooldown_AndAStopEventEndsTheMarker()
	{
		var progress = BootScene.Variable<FyFloatAsset, float>("Cooldown", 0f);
		Scanner(progress);
		// This point sits at the same spot as the door but is never put on the waypoint, so it
		// stays off and gets no marker.
		Point("Elsewhere", new Vector3(0f, 0f, 5f), false);
		var door = Point("Door", new Vector3(0f, 0f, 5f));
		EngineDriver.Step();
		Assert.Equal(1f, progress.Get());
		m_Waypoint.OnArrived(false);

		m_Scan.Invoke();
		EngineDriver.Step(2, 1f);
		Assert.Equal(door.transform.position, Assert.Single(Shown()).transform.position);
		// Two seconds into a 5 s cooldown give 2 / 5 = 0.4.
		Assert.Equal(0.4f, progress.Get(), 4);

		// At 2 s the cooldown is still running, so this scan is dropped; by 4 s the first marker
		// is gone and no new one appears.
		m_Scan.Invoke();
		EngineDriver.Step(2, 1f);
		Assert.Empty(Shown());

		// At 5.5 s after the first scan the cooldown is over, so a scan is accepted again.
		EngineDriver.Step(1.5f);
		m_Scan.Invoke();
		Assert.True(EngineDriver.RunUntil(() => Shown().Length == 1));
		PzWaypointScannerUIObject marker = Shown()[0];
		Assert.True(marker.IsOccupied);
		// The marker lists this event among its stop events, so it is freed within two frames.
		m_Stop.Invoke();
		EngineDriver.Step(2, 1f / 60f);
		Assert.False(marker.IsOccupied);
	}
}
