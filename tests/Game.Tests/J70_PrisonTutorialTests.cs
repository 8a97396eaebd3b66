/*
 * Assembles a tutorial master with two steps and a waypoint hider, joined by event assets and
 * FyInvokeOnEvent listeners, and checks the order in which the steps run. Progress is read through
 * the hint system's override hint and each step's canvas highlight. The drag step follows the main
 * camera's yaw, which the tests set directly.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using PrisonTutorial;
using Object = UnityEngine.Object;

/// <summary>
/// The prison tutorial: under its master, a step waiting for the player's tap, then a step waiting for the camera
/// to be dragged round; each shows its hint and its canvas highlight while it runs. The start event begins the
/// first step and hides the waypoint; the first step's completion event begins the second; the second's end puts
/// the waypoint back.
/// </summary>
public class J70_PrisonTutorialTests : GameTest
{
	readonly Camera m_Camera;
	readonly PzHintSystemAsset m_Hints;
	readonly FyEventAsset m_Start, m_TapDone;
	readonly TutorialWaitingForEvent m_Tap;
	readonly TutorialDragScreen m_Drag;
	readonly GameObject m_Waypoint;
	int m_Done;

	public J70_PrisonTutorialTests()
	{
		m_Hints = Asset<PzHintSystemAsset>();
		m_Start = Asset<FyEventAsset>("TutorialStart");
		m_TapDone = Asset<FyEventAsset>("TapDone");
		m_Waypoint = new GameObject("Waypoint");
		m_Camera = new GameObject("Camera").AddComponent<Camera>();
		// Tagged as the main camera; this is the camera the tests turn and later destroy.
		m_Camera.tag = "MainCamera";
		var master = new GameObject("Tutorial");
		master.SetActive(false);
		var canvas = new GameObject("Canvas").transform;
		BootScene.Set(master.AddComponent<TutorialMaster>(), "m_TutorialCanvas", canvas);
		master.GetComponent<TutorialMaster>().m_HintSystemAsset = m_Hints;
		m_Tap = Step<TutorialWaitingForEvent>(master, canvas);
		// The tap step completes through the TapDone asset, whose listener below starts the drag
		// step.
		m_Tap.m_EventOnComplete.m_Asset = m_TapDone;
		m_Drag = Step<TutorialDragScreen>(master, canvas);
		// The drag step completes through a plain UnityEvent, so the constructor can attach its
		// own listener to it.
		m_Drag.m_EventOnComplete = new FyEvent { m_UseValue = true, m_Value = new UnityEvent() };
		master.SetActive(true);

		var hider = new GameObject("Hider");
		hider.SetActive(false);
		var hide = hider.AddComponent<TutorialWPHider>();
		// The hiding place is 50 units below the origin, so a hidden waypoint has y -50; the
		// original place is at x 1.
		BootScene.Set(hide, "m_TemporaryTransform", new GameObject("Hidden") { transform = { position = Vector3.down * 50f } }.transform);
		BootScene.Set(hide, "m_OriginalTransform", new GameObject("Original") { transform = { position = Vector3.right } }.transform);
		BootScene.Set(hide, "m_ObjectToHide", new FyGameObject { m_UseValue = true, m_Value = m_Waypoint });
		hider.SetActive(true);
		m_Start.Register(new BootScene.Listener(hide.MoveIntoHiding));
		// The drag step's completion both counts the ending and puts the waypoint back.
		m_Drag.m_EventOnComplete.m_Value.AddListener(() => { m_Done++; hide.PlaceAtOriginalPosition(); });
		OnEvent(m_Start, m_Tap);
		OnEvent(m_TapDone, m_Drag);
		EngineDriver.Step();
	}

	/// <summary>
	/// Makes each step a child of the master, with a highlight under the canvas listed as the
	/// object the step enables while it runs; the hint asset is named after the step type.
	/// </summary>
	static T Step<T>(GameObject master, Transform canvas) where T : TutorialStep
	{
		var go = new GameObject(typeof(T).Name);
		go.transform.parent = master.transform;
		var highlight = new GameObject(typeof(T).Name + "Highlight");
		highlight.transform.parent = canvas;
		T step = go.AddComponent<T>();
		step.m_MainHintAsset = Asset<FyStringKeyValueAsset>(typeof(T).Name + "Hint");
		step.m_ObjectsToEnable.Add(highlight);
		return step;
	}

	static void OnEvent(FyEventAsset onEvent, Object invoke)
	{
		var listener = new GameObject("On" + onEvent.name).AddComponent<FyInvokeOnEvent>();
		// Disabled while its event and object lists are filled, then enabled, so that enabling
		// sees the filled lists.
		listener.enabled = false;
		listener.m_Events.m_Value = new Object[] { onEvent };
		listener.m_InvokeObjects.m_Value = new Object[] { invoke };
		listener.enabled = true;
	}

	/// <summary>
	/// Null when no step is showing its hint.
	/// </summary>
	object Hint() { return BootScene.Get(m_Hints, "m_OverrideHint"); }

	bool Shown(TutorialStep step) { return step.m_ObjectsToEnable[0].activeSelf; }

	/// <summary>
	/// Sets the camera yaw absolutely, then steps two 1/60 s frames so the drag step sees the new
	/// yaw.
	/// </summary>
	void Turn(float degrees) { m_Camera.transform.rotation = Quaternion.Euler(0f, degrees, 0f); EngineDriver.Step(2, 1f / 60f); }

	[Fact]
	public void J70_PrisonTutorial_StepsRunInOrderToTheEnd()
	{
		Assert.False(Shown(m_Tap) || Shown(m_Drag));
		m_Start.Invoke();
		Assert.Same(m_Tap.m_MainHintAsset, Hint());
		Assert.True(Shown(m_Tap));
		Assert.Equal(-50f, m_Waypoint.transform.position.y);

		m_Tap.TutorialEventTriggered();
		Assert.Same(m_Drag.m_MainHintAsset, Hint());
		Assert.False(Shown(m_Tap));
		Assert.True(Shown(m_Drag));

		// A yaw of 40 degrees does not finish the drag; 60 does.
		Turn(40f);
		Assert.Equal(0, m_Done);
		Turn(60f);
		Assert.Equal(1, m_Done);
		Assert.Null(Hint());
		Assert.False(Shown(m_Drag));
		Assert.Equal(Vector3.right, m_Waypoint.transform.position);
	}

	[Fact]
	public void J70_ATapBeforeItsStepIsDropped_ARepeatedStartDoesNotBeginAgain_AndALostCameraEndsTheDragStep()
	{
		// A tap before the start event is ignored, so no hint appears.
		m_Tap.TutorialEventTriggered();
		Assert.Null(Hint());
		m_Start.Invoke();
		m_Tap.TutorialEventTriggered();
		// A second start after the tap step has ended does not restart it: the drag hint stays and
		// the tap highlight stays hidden.
		m_Start.Invoke();
		Assert.Same(m_Drag.m_MainHintAsset, Hint());
		Assert.False(Shown(m_Tap));
		// Losing the camera mid-step ends the drag step, which still fires its completion.
		Object.Destroy(m_Camera.gameObject);
		EngineDriver.Step(2, 1f / 60f);
		Assert.Equal(1, m_Done);
	}
}
