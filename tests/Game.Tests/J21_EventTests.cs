using UnityEngine;
using Xunit;

public class J21_EventTests : GameTest
{
	[Fact]
	public void J21_EventAsset_InvokedByComponent_ReachesListenerRegisteredInOnEnable()
	{
		var pressed = Asset<FyEventAsset>("Pressed");
		var relayed = Asset<FyEventAsset>("Relayed");
		relayed.m_TriggeredBy = Asset<FyComponentAsset>("RelayedBy");

		var scene = new GameObject("Scene");
		scene.SetActive(false);
		var key = new GameObject("Key");
		key.transform.SetParent(scene.transform);
		var onKey = key.AddComponent<FyInvokeOnKey>();
		onKey.m_Key = KeyCode.Space;
		onKey.m_InvokeObjects.m_Value = new Object[] { pressed };
		var listener = new GameObject("Listener").AddComponent<FyInvokeOnEventTriggeredBy>();
		listener.transform.SetParent(scene.transform);
		listener.m_Events.m_Value = new Object[] { pressed };
		listener.m_ValidCallers.m_Value = new Object[] { key };
		listener.m_InvokeObjects.m_Value = new Object[] { relayed };
		scene.SetActive(true);

		EngineDriver.Step();
		Assert.Null(relayed.m_TriggeredBy.GetValue());
		Input.SetKey(KeyCode.Space, true);
		EngineDriver.Step();
		Assert.Same(onKey, relayed.m_TriggeredBy.GetValue());
	}
}
