/*
 * Fills a collectible system with one segment of three memories, two of them saved as collected,
 * and builds the gallery tab and playback overlay around it from hand-made UI prefabs. The test
 * opens the tab and reads back the element list, counter and segment it built. It then plays the
 * audio memory and the video memory from their buttons and checks that the overlay takes over and
 * then gives the gallery back.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J74_GalleryTests : GameTest
{
	/// <summary>
	/// Creates a UI object with a RectTransform, parents it without keeping its world position when
	/// a parent is given, and returns the added component.
	/// </summary>
	static T UI<T>(string name, Component parent = null) where T : Component
	{
		var go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Reads a private field and casts it to T; a wrong T throws an InvalidCastException.
	/// </summary>
	static T Field<T>(object target, string name) { return (T)BootScene.Get(target, name); }

	[Fact]
	public void J74_Gallery_ListsTheCollectedAndPlaysThemAgain()
	{
		var scene = new MemoryScene();
		// Constructed only for the main camera it sets up; the rig itself is not used again.
		new InputRig(); // the main camera
		RuntimeManager.DefineEvent("event:/Voice", 500);
		// The array order is the segment order: Lost, Voice, Film, which the assertions below
		// expect labelled 01 to 03.
		var memories = new Collectible[] { scene.Memory<AudioCollectible>("Lost"), scene.Memory<AudioCollectible>("Voice"), scene.Memory<VideoCollectible>("Film") };
		var chapter = Asset<FyStringKeyValueAsset>("Chapter");
		BootScene.Set(scene.System, "m_Segments", new[] { new PzCollectibleSystemAsset.CollectiblesSegment { m_SegmentName = chapter, m_Collectibles = memories } });
		// Lost is left uncollected, so two of the three memories are collected.
		scene.Save.SetCollected(memories[1]);
		scene.Save.SetCollected(memories[2]);

		// The segment and element prefabs, then the tab and the overlay, as the gallery scene holds them.
		var segment = UI<CanvasGroup>("Segment");
		UI<FyLocalizationRegistrar>("Title", segment);
		UI<VerticalLayoutGroup>("Elements", segment);
		var element = UI<UICollectibleElement>("Element");
		BootScene.Set(element, "m_Image", UI<Image>("Icon", element));
		BootScene.Set(element, "m_Text", UI<Text>("Label", element));
		BootScene.Set(element, "m_Button", element.gameObject.AddComponent<Button>());
		var ui = new GameObject("Gallery", typeof(RectTransform));
		ui.SetActive(false);
		var tab = ui.AddComponent<UICollectiblesTab>();
		var close = UI<Button>("Close", tab);
		var group = ui.AddComponent<CanvasGroup>();
		var counter = UI<Text>("Counter", tab);
		foreach (var (field, value) in new (string, object)[] { ("m_MainGroup", group), ("m_RootTransform", UI<VerticalLayoutGroup>("Root", tab).transform),
			("m_CollectibleSystem", scene.System), ("m_SerializationAsset", scene.Save), ("m_SegmentPrefab", segment.gameObject), ("m_ElementPrefab", element.gameObject),
			("m_EntryCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f)), ("m_CounterText", counter), ("m_CloseCollectibleInspectButtons", new[] { close }) })
			BootScene.Set(tab, field, value);
		var overlay = ui.AddComponent<UICollectibleOverlay>();
		var levelName = UI<FyLocalizationRegistrar>("LevelName");
		levelName.m_Text.SetToValue(levelName.gameObject.AddComponent<Text>());
		Canvas canvas = UI<Canvas>("OverlayCanvas");
		Image fill = UI<Image>("Fill", canvas);
		Text index = UI<Text>("Index", canvas);
		foreach (var (field, value) in new (string, object)[] { ("m_CollectibleSystem", scene.System), ("m_DurationBarFill", fill), ("m_LevelName", levelName),
			("m_IndexText", index), ("m_Canvas", canvas), ("m_OnMediaStopped", scene.MediaStopped) })
			BootScene.Set(overlay, field, value);
		ui.SetActive(true);

		tab.Activate();
		// One second of frames lets the tab's entry finish before its layout is read.
		EngineDriver.Step(60, 1f / 60f);
		var elements = Field<List<UICollectibleElement>>(tab, "m_CollectibleElements");
		// The counter shows the collected count over the segment's total.
		Assert.Equal("2/3", counter.text);
		Assert.Equal(2, scene.System.GetCollectedCount(0));
		Assert.Equal(new[] { "01", "02", "03" }, elements.ConvertAll(e => Field<Text>(e, "m_Text").text));
		// Only the uncollected Lost element has a button that cannot be pressed.
		Assert.Equal(new[] { false, true, true }, elements.ConvertAll(e => Field<Button>(e, "m_Button").interactable));
		RectTransform shown = Field<RectTransform[]>(tab, "m_SegmentTransforms")[0];
		Assert.Same(chapter, shown.GetComponentInChildren<FyLocalizationRegistrar>().m_LocalizationAsset);
		Assert.True(shown.GetComponent<CanvasGroup>().alpha == 1f && shown.anchoredPosition.x == 0f);

		// The voice plays again under the overlay, and its end gives the gallery back.
		Field<Button>(elements[1], "m_Button").onClick.Invoke();
		// Playing a memory blocks the tab through its canvas group and shows the overlay canvas.
		Assert.True(RuntimeManager.IsPlaying("event:/Voice") && !group.interactable && canvas.gameObject.activeSelf);
		Assert.True(index.text == "02" && levelName.m_LocalizationAsset == chapter);
		// Fifteen frames of 1/60 s puts playback 0.25 s into the voice, where the fill is expected
		// near half.
		EngineDriver.Step(15, 1f / 60f);
		Assert.InRange(fill.fillAmount, 0.4f, 0.6f);
		Assert.True(EngineDriver.RunUntil(() => !canvas.gameObject.activeSelf));
		// Once playback ends, the overlay hides, the tab is interactable again, and the voice's
		// playback-ended callback is cleared.
		Assert.True(group.interactable && memories[1].m_OnPlayBackEnded == null);

		// The film plays at once, and the close button stops it.
		Field<Button>(elements[2], "m_Button").onClick.Invoke();
		Assert.True(EngineDriver.RunUntil(() => scene.Video.IsPlaying && canvas.gameObject.activeSelf));
		Assert.Equal("03", index.text);
		// The close button stops the film and gives the gallery back.
		close.onClick.Invoke();
		Assert.False(scene.Video.IsPlaying || canvas.gameObject.activeSelf || !group.interactable);
		// Playing from the gallery never collects Lost, and the film's playback-ended callback is
		// cleared as well.
		Assert.False(scene.Save.IsCollected(memories[0]) || memories[2].m_OnPlayBackEnded != null);
	}
}
