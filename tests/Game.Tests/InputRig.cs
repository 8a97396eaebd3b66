using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The input part of a scene: a camera at the origin looking along +z, the input controller with the
/// mouse and touch providers, and the interactable system. Input is set for the next frame, then a
/// frame is stepped, as a player's hand would give it.
/// </summary>
public class InputRig
{
	public readonly Camera Camera;
	public readonly FyInteractableSystemAsset System;
	public readonly FyInputController Controller;
	public readonly FyInputProviderMouse Mouse;
	public readonly FyInputProviderTouchScreen Touch;
	Vector2[] m_LastTouches = new Vector2[0];

	public InputRig()
	{
		var cameraObject = new GameObject("Camera");
		cameraObject.tag = "MainCamera";
		Camera = cameraObject.AddComponent<Camera>();
		System = ScriptableObject.CreateInstance<FyInteractableSystemAsset>();
		var go = new GameObject("Input");
		go.SetActive(false);
		Mouse = go.AddComponent<FyInputProviderMouse>();
		Touch = go.AddComponent<FyInputProviderTouchScreen>();
		Controller = go.AddComponent<FyInputController>();
		Controller.m_CameraComponent.SetToValue(Camera);
		Controller.m_InteractableSystem = System;
		Controller.m_ProviderCollection.m_UseValue = true;
		Controller.m_ProviderCollection.m_Value = new Object[] { Mouse, Touch };
		go.SetActive(true);
	}

	/// <summary>An inactive object with a unit box collider at a world position and the interaction on it, wired as Reset wires it; set its fields, then activate it.</summary>
	public T Interaction<T>(string name, Vector3 position) where T : FyInteraction
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = position;
		go.AddComponent<BoxCollider>();
		T interaction = go.AddComponent<T>();
		interaction.m_InteractableSystem = System;
		interaction.m_DetectionObject.SetToValue(go);
		interaction.m_CollisionObject.SetToValue(go);
		return interaction;
	}

	public Vector3 ScreenPoint(Vector3 world) { return Camera.WorldToScreenPoint(world); }

	public void MouseDown(Vector3 world, int button = 0) { Input.SetMousePosition(ScreenPoint(world)); Input.SetMouseButton(button, true); EngineDriver.Step(); }
	public void MouseMove(Vector3 world) { Input.SetMousePosition(ScreenPoint(world)); EngineDriver.Step(); }
	public void MouseUp(int button = 0) { Input.SetMouseButton(button, false); EngineDriver.Step(); }
	public void Click(Vector3 world) { MouseDown(world); MouseUp(); }
	public void Scroll(float delta) { Input.SetMouseScroll(new Vector2(0f, delta)); EngineDriver.Step(); }

	/// <summary>Touches held for the next frame, finger i at world point i; no points lifts every finger.</summary>
	public void Touches(params Vector3[] world)
	{
		var touches = new Touch[world.Length];
		var positions = new Vector2[world.Length];
		for (int i = 0; i < world.Length; i++)
		{
			positions[i] = ScreenPoint(world[i]);
			Vector2 delta = i < m_LastTouches.Length ? positions[i] - m_LastTouches[i] : Vector2.zero;
			touches[i] = new Touch { fingerId = i, position = positions[i], deltaPosition = delta, phase = i < m_LastTouches.Length ? TouchPhase.Moved : TouchPhase.Began };
		}
		m_LastTouches = positions;
		Input.SetTouches(touches);
		EngineDriver.Step();
	}
}
