/*
 * Checks that the analytics component sends an encrypted UDP event to a listener on loopback.
 * Analytics points the service asset at that listener's port and key and runs its OnEnable. It
 * then builds the component inactive, sets the category and entries, and activates it.
 * ReceiveEvent decrypts each datagram with the same key, requires a trailing zero byte and returns
 * the ASCII text before it. Dispose closes the socket before the base cleanup.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;
using Entry = FyConnectAnalytics.Entry;
using EntryType = FyConnectAnalytics.EntryType;

public class J88_AnalyticsTests : GameTest, IDisposable
{
	const string Key = "test-key";
	/// <summary>
	/// Port 0 makes the OS choose a free port; Analytics reads the chosen one back from
	/// LocalEndPoint.
	/// </summary>
	readonly UdpClient m_Server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));

	/// <summary>
	/// With a two-second timeout, a packet that never arrives fails the test rather than blocking
	/// it.
	/// </summary>
	public J88_AnalyticsTests() { m_Server.Client.ReceiveTimeout = 2000; }

	FyConnectAnalytics Analytics(params Entry[] entries)
	{
		var service = Asset<FyConnectServiceAsset>("Connect");
		BootScene.Set(service, "m_Server", "127.0.0.1");
		BootScene.Set(service, "m_Port", ((IPEndPoint)m_Server.Client.LocalEndPoint).Port);
		BootScene.Set(service, "m_EncryptionKey", Key);
		BootScene.Set(service, "m_ProductId", "com.game.puzzle");
		// OnEnable runs only after all four fields are set, so it reads the test's server, port
		// and key.
		BootScene.Command(service, "OnEnable");
		var go = new GameObject("Analytics");
		go.SetActive(false);
		var analytics = go.AddComponent<FyConnectAnalytics>();
		analytics.m_ConnectService = service;
		analytics.m_EventCategory = "Shop";
		analytics.m_Entries = entries;
		go.SetActive(true);
		return analytics;
	}

	string ReceiveEvent()
	{
		var from = new IPEndPoint(IPAddress.Any, 0);
		byte[] plain = new FyAES(Key).Decrypt(m_Server.Receive(ref from));
		Assert.Equal(0, plain[plain.Length - 1]);
		return Encoding.ASCII.GetString(plain, 0, plain.Length - 1);
	}

	static Entry Text(string label, string value) { return new Entry { m_Type = EntryType.STRING, m_Label = label, m_Value = value }; }

	[Fact]
	public void J88_Invoke_SendsEncryptedEventWithItsEntries()
	{
		var level = new GameObject("Level3");
		// An entry with an empty label or an empty value is expected to be left out of the event,
		// and the NAME entry sends the object's name, "Level3".
		Analytics(Text("Item", "Sword"), Text("", "Skipped"), Text("Empty", ""),
			new Entry { m_Type = EntryType.NAME, m_Label = "Level", m_Object = level }).Invoke();

		string line = ReceiveEvent();
		Assert.StartsWith("ANALYTICS|EVENT|Product:com.game.puzzle|User:", line);
		Assert.EndsWith("|Version:1.0|Category:Shop|Item:Sword|Level:Level3", line);
	}

	[Fact]
	public void J88_Invoke_LongerEventAfterAShortOne_IsSentWhole()
	{
		var analytics = Analytics(Text("Item", "Sword"));
		analytics.Invoke();
		ReceiveEvent();

		// A 400-character value after a short event shows the second message is not cut to the
		// first one's length.
		analytics.m_Entries = new[] { Text("Item", new string('x', 400)) };
		analytics.Invoke();
		Assert.EndsWith("|Category:Shop|Item:" + new string('x', 400), ReceiveEvent());
	}

	[Fact]
	public void J88_Invoke_MethodEntry_SendsWhatTheMethodReturns()
	{
		var score = BootScene.Variable<FyIntegerAsset, int>("Score", 42);
		var entry = new Entry { m_Type = EntryType.METHOD, m_Label = "Score" };
		// The METHOD entry calls Get on the integer asset holding 42, so the event carries
		// "Score:42".
		BootScene.Set(entry.m_Method, "m_hObject", score);
		BootScene.Set(entry.m_Method, "m_sType", typeof(int).FullName);
		BootScene.Set(entry.m_Method, "m_sName", "Get");
		Analytics(entry).Invoke();

		Assert.EndsWith("|Category:Shop|Score:42", ReceiveEvent());
	}

	public new void Dispose() { m_Server.Dispose(); base.Dispose(); }
}
