/*
 * Checks the colour blindness switch, which sets the _COLORDEFECT keyword and the
 * _ColorDefectIndex global.
 */
using UnityEngine;
using Xunit;

public class J81_ColorBlindTests : GameTest
{
	[Fact]
	public void J81_ColorBlind_StartUpInitTurnsAStaleModeOff()
	{
		FyColorBlind.SetColorBlindMode((int)FyColorBlind.ColorBlindMode.Tritanopia);
		Assert.True(Shader.IsKeywordEnabled("_COLORDEFECT"));

		// The first engine step clears a mode set before start-up, back to index 0.
		EngineDriver.Step();

		Assert.False(Shader.IsKeywordEnabled("_COLORDEFECT"));
		Assert.Equal(0, Shader.GetGlobalInt("_ColorDefectIndex"));
	}

	[Fact]
	public void J81_ColorBlind_ValueOutsideTheEnumStillTurnsTheKeywordOn()
	{
		FyColorBlind.SetColorBlindMode(42);
		Assert.True(Shader.IsKeywordEnabled("_COLORDEFECT"));
		Assert.Equal(42, Shader.GetGlobalInt("_ColorDefectIndex"));
	}
}
