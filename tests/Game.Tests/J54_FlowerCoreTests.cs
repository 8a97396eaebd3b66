/*
 * Tests the flower core, which activates an opener object and raises a revealed event once enough
 * outer petals report opening. Core sets the opener, the event asset and the petal count on an
 * inactive object before activating it. The listener registered in the constructor counts the
 * reveals.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class J54_FlowerCoreTests : GameTest
{
	readonly GameObject m_Opener;
	readonly FyEventAsset m_Revealed;
	int m_Reveals;

	public J54_FlowerCoreTests()
	{
		m_Opener = new GameObject("InnerFlowerOpener");
		m_Revealed = Asset<FyEventAsset>("InnerFlowerRevealed");
		m_Revealed.Register(new BootScene.Listener(() => m_Reveals++));
	}

	FlowerCoreController Core(int petals)
	{
		var go = new GameObject("FlowerCore");
		go.SetActive(false);
		var core = go.AddComponent<FlowerCoreController>();
		BootScene.Set(core, "m_InnerFlowerOpener", m_Opener);
		BootScene.Set(core, "m_OnInnerFlowerRevealedEvent", m_Revealed);
		BootScene.Set(core, "m_OuterPetalsCount", petals);
		go.SetActive(true);
		return core;
	}

	[Fact]
	public void J54_FlowerCore_PressingEveryOuterPetal_RevealsTheInnerFlower()
	{
		var rig = new InputRig();
		var core = Core(6);
		var petals = new Vector3[6];
		for (int i = 0; i < petals.Length; i++)
		{
			int id = i;
			// Petals sit 2 apart along x, from -5 to 5, at z 10, and each is clicked at its own
			// point.
			petals[i] = new Vector3(2f * i - 5f, 0f, 10f);
			var press = rig.Interaction<FyInteractionPress>("Petal" + i, petals[i]);
			press.m_Complete = Event(() => core.OnOuterPetalOpened(id));
			press.gameObject.SetActive(true);
		}
		Assert.False(m_Opener.activeSelf);

		for (int i = 0; i < petals.Length; i++)
		{
			// This is checked before every click, so the opener must stay hidden until the sixth
			// petal.
			Assert.False(m_Opener.activeSelf);
			rig.MouseMove(petals[i]);
			rig.Click(petals[i]);
		}

		Assert.True(m_Opener.activeSelf);
		Assert.Equal(1, m_Reveals);
	}

	[Fact]
	public void J54_AReopenedPetalCountsOnce_AndPetalsPastTheCountRevealNoMore()
	{
		var core = Core(2);
		core.OnOuterPetalOpened(4);
		// Opening the same id twice must not reach the count of two.
		core.OnOuterPetalOpened(4);
		Assert.False(m_Opener.activeSelf);

		core.OnOuterPetalOpened(1);
		core.OnOuterPetalOpened(2);
		Assert.True(m_Opener.activeSelf);
		Assert.Equal(1, m_Reveals);
	}
}
