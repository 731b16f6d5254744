// Engine stand-in: Screen, SleepTimeout and SystemInfo (fixed values of a plain desktop).
namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// Fixed in this stub; Unity reports the current window width.
		/// </summary>
		public static int width => 1920;

		public static int height => 1080;

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceModel => "Engine stand-in";

		public static string graphicsDeviceName => "Null Device";

		public static string graphicsDeviceVendor => "None";

		public static bool supportsImageEffects => true;
	}
}
