/*
 * Checks the master volume path. A float asset seeds the master bus at enable, the options slider
 * writes through to both bus and asset, the mute button toggles between silence and full volume,
 * and the bar images and mute line track the level. A second test stops all playing events through
 * the kill component's invoke entry.
 */
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J78_VolumeTests : GameTest
{
	/// <summary>
	/// Reads the volume of the master bus, path bus:/, which the volume components drive.
	/// </summary>
	static float MasterVolume()
	{
		RuntimeManager.GetBus("bus:/").getVolume(out float volume, out _);
		return volume;
	}

	[Fact]
	public void J78_VolumeSlider_SetsMasterBus_MuteButtonToggles_IndicatorsFollow()
	{
		var volume = Asset<FyFloatAsset>();
		volume.Set(0.3f);
		var go = new GameObject("Options");
		go.SetActive(false);
		go.AddComponent<InitializeVolume>().m_VolumeAsset = volume;
		var ui = go.AddComponent<UIVolumeSlider>();
		ui.m_VolumeAsset = volume;
		ui.m_Slider = go.AddComponent<Slider>();
		ui.m_Button = go.AddComponent<Button>();
		ui.m_MuteLine = new GameObject("Mute").AddComponent<Image>();
		ui.m_VolumeIndicators = Enumerable.Range(0, 4).Select(i => new GameObject("Bar" + i).AddComponent<Image>()).ToArray();
		go.SetActive(true);
		// One step lets InitializeVolume push 0.3 to the bus before it is read.
		EngineDriver.Step(0.1f);
		Assert.Equal(0.3f, MasterVolume());
		Assert.Equal(0.3f, ui.m_Slider.value);
		// At 0.3, two of the four bars show; at 0.8, all four show.
		Assert.Equal(new[] { true, true, false, false }, ui.m_VolumeIndicators.Select(i => i.enabled));

		ui.m_Slider.value = 0.8f;
		Assert.Equal(0.8f, MasterVolume());
		Assert.Equal(0.8f, volume.Get());
		Assert.All(ui.m_VolumeIndicators, i => Assert.True(i.enabled));

		ui.m_Button.onClick.Invoke();
		Assert.Equal(0f, MasterVolume());
		Assert.True(ui.m_MuteLine.enabled);
		Assert.All(ui.m_VolumeIndicators, i => Assert.False(i.enabled));
		ui.m_Button.onClick.Invoke();
		// The second click unmutes to full volume 1.
		Assert.Equal(1f, MasterVolume());
		Assert.False(ui.m_MuteLine.enabled);
	}

	[Fact]
	public void J78_KillAllAudio_StopsEveryPlayingEvent()
	{
		new FyAudioEventInstance("event:/Music/Theme", null).Play();
		new FyAudioEventInstance("event:/Amb/Wind", null).Play();
		var kill = new GameObject("Kill").AddComponent<KillAllAudio>();
		Assert.True(RuntimeManager.IsPlaying("event:/Music/Theme"));

		((IFyInvoke)kill).OnInvoke(null);
		Assert.False(RuntimeManager.IsPlaying("event:/Music/Theme") || RuntimeManager.IsPlaying("event:/Amb/Wind"));
	}
}
