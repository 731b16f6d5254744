using Unity.Components.Logs;

namespace Unity.Components.Transforms
{
	/// <summary>
	/// Switches transforms between headset and flat-camera placement. No transform in the game
	/// registers for it, so a switch only traces the new mode.
	/// </summary>
	public static class TransformsAdapter
	{
		public static void SwitchAll(bool vr)
		{
			Log.Debug("transforms adapter: switched to {0}", vr ? "VR" : "flat camera");
		}
	}
}
