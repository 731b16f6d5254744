// Engine stand-in: XR (plain: no device; settings kept; the eye texture is the screen).
namespace UnityEngine.XR
{
	public static class InputTracking
	{
		/// <summary>No headset to recenter: does nothing.</summary>
		public static void Recenter()
		{
		}
	}

	public static class XRDevice
	{
		public static string family => "";
		public static string model => "";
	}

	public static class XRSettings
	{
		public static bool showDeviceView { get; set; } = true;
		public static int eyeTextureWidth => Screen.width;
		public static int eyeTextureHeight => Screen.height;
	}
}
