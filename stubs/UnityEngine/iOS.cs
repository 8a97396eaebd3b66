// Stand-in for Unity's UnityEngine.iOS.Device: the device generation, Unknown off iOS as in Unity; a test
// may set it to stand for a device.
namespace UnityEngine.iOS
{
	public enum DeviceGeneration { Unknown = 0 }

	public static class Device
	{
		public static DeviceGeneration generation { get; set; }
	}
}
