using System;
using UnityEngine;
using Xunit;

public class J29_TransformBindingTests : GameTest
{
	readonly Camera m_Camera;

	public J29_TransformBindingTests()
	{
		var cameraObject = new GameObject("Camera");
		cameraObject.tag = "MainCamera";
		m_Camera = cameraObject.AddComponent<Camera>();
	}

	/// <summary>An inactive object at a world position, to wire before it wakes.</summary>
	static GameObject Inactive(string name, Vector3 position, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.SetActive(false);
		go.transform.position = position;
		return go;
	}

	static FyComponent Value(Component c) { var f = new FyComponent(typeof(Transform)); f.SetToValue(c); return f; }
	static void SetEnum(object target, string field, int value) { BootScene.Set(target, field, Enum.ToObject(BootScene.Get(target, field).GetType(), value)); }
	static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " got " + actual); }

	[Fact]
	public void J29_TransformBinding_BindersFollowVariablesTransformsAndCameraEachFrame()
	{
		// A Vector3 variable, swizzled (x from y, y from x) and scaled, drives a local position.
		var vector = BootScene.Variable<FyVector3Asset, Vector3>("Vector", new Vector3(2f, 3f, 4f));
		var bound = Add<FyTransformVariable>(Inactive("Bound", Vector3.zero));
		BootScene.Command(bound, "Reset");
		BootScene.Set(bound, "m_Variable", vector);
		SetEnum(bound, "m_SwizzleX", 1);
		SetEnum(bound, "m_SwizzleY", 0);
		BootScene.Set(bound, "m_Scalars", new Vector3(1f, 0.5f, -1f));

		// A mirror copies world position and rotation, not scale (its default flags).
		var source = new GameObject("Source").transform;
		source.SetPositionAndRotation(new Vector3(1f, 2f, 3f), Quaternion.Euler(0f, 90f, 0f));
		source.localScale = Vector3.one * 2f;
		var mirror = Add<FyTransformMirror>(Inactive("Mirror", Vector3.zero));
		BootScene.Command(mirror, "Reset");
		BootScene.Set(mirror, "m_Parent", Value(source));

		// The lerper sits a quarter of the way between its ends; the averager eases halfway toward its transforms' mean.
		var lerper = Add<PositionLerper>(Inactive("Lerper", Vector3.zero));
		lerper.m_Origin = new GameObject("Origin").transform;
		lerper.m_Target = Inactive("Target", new Vector3(10f, 0f, 0f)).transform;
		lerper.m_lerpValue = 0.25f;
		var average = Add<AveragePosition>(Inactive("Average", Vector3.zero));
		BootScene.Set(average, "m_Transforms", new[] { lerper.m_Target, Inactive("Up", new Vector3(0f, 4f, 0f)).transform });
		BootScene.Set(average, "m_Blending", 0.5f);

		// A billboard 10 ahead of the camera, scaled by a linear curve over 0..20.
		var billboard = Add<BillboardTransform>(Inactive("Billboard", new Vector3(0f, 0f, 10f)));
		BootScene.Set(billboard, "m_CameraTransform", Value(m_Camera.transform));
		billboard.m_MaxDistance = 20f;
		billboard.m_DistanceCurve = AnimationCurve.Linear(0f, 0f, 1f, 4f);

		var flotate = Add<Flotate>(Inactive("Flotate", new Vector3(1f, 1f, 1f)));
		flotate.m_frequency = 0.5f;
		flotate.m_Amplitude = 2f;

		// A straight path from the origin to (10,0,0), placed by a float variable, facing its movement.
		var path = Add<FyPath>(new GameObject("Path"));
		path.m_EndPointA = path.transform;
		path.m_EndPointB = lerper.m_Target;
		var pathPosition = BootScene.Variable<FyFloatAsset, float>("PathPosition", 0f);
		var onPath = Add<FyPathPositionFromVariable>(Inactive("OnPath", Vector3.zero));
		onPath.m_Path = path;
		onPath.m_PathPositionAsset = pathPosition;

		// A UI element kept over a world object on an 800x600 canvas; a HUD swaying against camera turns.
		var canvas = (RectTransform)Inactive("Canvas", Vector3.zero, typeof(RectTransform)).transform;
		canvas.sizeDelta = new Vector2(800f, 600f);
		var marker = Inactive("Marker", m_Camera.ViewportToWorldPoint(new Vector3(0.75f, 0.25f, 10f)));
		var ui = Add<UIWorldPosition>(Inactive("UI", Vector3.zero, typeof(RectTransform)));
		ui.m_ObjectInWorldSpace = marker;
		ui.m_CanvasRect = canvas;
		ui.m_RootTransform = (RectTransform)ui.transform;
		var cameraAsset = BootScene.Variable<FyComponentAsset, Component>("Camera", m_Camera);
		var hud = Add<HUDOffset>(Inactive("HUD", Vector3.zero));
		hud.m_Camera = cameraAsset;
		hud.m_CanvasTransform = canvas;
		hud.m_Strength = 1000f;

		foreach (var b in new Behaviour[] { bound, mirror, lerper, average, billboard, flotate, onPath, ui, hud }) b.gameObject.SetActive(true);
		EngineDriver.Step();

		Near(new Vector3(3f, 1f, -4f), bound.transform.localPosition);
		Near(source.position, mirror.transform.position);
		Assert.True(Quaternion.Angle(source.rotation, mirror.transform.rotation) < 0.01f);
		Near(Vector3.one, mirror.transform.localScale);
		Near(new Vector3(2.5f, 0f, 0f), lerper.transform.position);
		Near(new Vector3(2.5f, 1f, 0f), average.transform.position);
		Near(Vector3.one * 2f, billboard.transform.localScale);
		Near(Vector3.back, billboard.transform.forward);
		float phase = (float)BootScene.Get(flotate, "m_Phase");
		Near(new Vector3(1f, 1f + Mathf.Sin(Mathf.PI * Time.time + phase) * 2f, 1f), flotate.transform.position);
		Near(new Vector3(200f, -150f, 0f), ui.transform.localPosition);
		Near(Vector3.zero, canvas.localPosition);

		// Variables change: the bound transform follows; the path object moves along, then turns back.
		vector.Set(new Vector3(-1f, 6f, 0f));
		pathPosition.Set(0.5f);
		Near(new Vector3(5f, 0f, 0f), onPath.transform.position);
		Near(Vector3.right, onPath.transform.forward);
		pathPosition.Set(0.25f);
		Near(new Vector3(2.5f, 0f, 0f), onPath.transform.position);
		Near(Vector3.left, onPath.transform.forward);

		// The camera turns 10 degrees right in a frame: the HUD sways left, by the damped turn.
		m_Camera.transform.rotation = Quaternion.Euler(0f, 10f, 0f);
		EngineDriver.Step();
		Near(new Vector3(6f, -0.5f, 0f), bound.transform.localPosition);
		Assert.Equal(-Mathf.Sin(10f * Mathf.Deg2Rad) * (5f / 60f) * 1000f, canvas.anchoredPosition.x, 3);

		// A marker behind the camera is sent off-canvas.
		marker.transform.position = new Vector3(0f, 0f, -5f);
		EngineDriver.Step();
		Near(new Vector3(10000f, 10000f, 0f), ui.transform.localPosition);

		// LerpTo eases the lerper to its target over its auto-lerp time.
		lerper.m_AutoLerpTime = 0.5f;
		lerper.LerpTo(1f);
		EngineDriver.Step(40, 1f / 60f);
		Near(new Vector3(10f, 0f, 0f), lerper.transform.position);
	}
}
