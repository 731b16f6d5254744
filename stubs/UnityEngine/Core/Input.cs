// Engine stand-in: Input whose keys, buttons, axes, mouse and touches are set by the caller (host or test).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Input state set by the caller; "down" states last for the next frame only.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		static readonly HashSet<int> _mouseDown = new HashSet<int>();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		static Touch[] _touches = new Touch[0];
		static string[] _joysticks = new string[0];

		public static Vector3 mousePosition { get; set; }

		public static bool anyKey => _held.Count > 0 || _down.Count > 0 || _mouseDown.Count > 0;

		public static bool GetKey(KeyCode key) => _held.Contains(key) || _down.Contains(key);

		public static bool GetKeyDown(KeyCode key) => _down.Contains(key);

		public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out var v) ? v : 0f;

		public static bool GetMouseButtonDown(int button) => _mouseDown.Contains(button);

		public static string[] GetJoystickNames() => (string[])_joysticks.Clone();

		public static int touchCount => _touches.Length;

		public static Touch[] touches => (Touch[])_touches.Clone();

		/// <summary>Caller: holds (true) or releases the key; pressing it also makes it down for the next frame.</summary>
		public static void SetKey(KeyCode key, bool held)
		{
			if (held)
			{
				if (_held.Add(key))
					_down.Add(key);
			}
			else
				_held.Remove(key);
		}

		/// <summary>Caller: the key is down (GetKeyDown and GetKey) during the next frame only.</summary>
		internal static void PressKey(KeyCode key) => _down.Add(key);

		/// <summary>Caller: the axis keeps this value until set again.</summary>
		public static void SetAxis(string axisName, float value) => _axes[axisName] = value;

		/// <summary>Caller: the mouse button is down during the next frame only.</summary>
		public static void SetMouseButtonDown(int button) => _mouseDown.Add(button);

		/// <summary>Caller: the touches reported until set again.</summary>
		public static void SetTouches(params Touch[] touches) => _touches = touches ?? new Touch[0];

		/// <summary>Caller: the joystick names reported until set again.</summary>
		public static void SetJoystickNames(params string[] names) => _joysticks = names ?? new string[0];

		internal static void EndFrame()
		{
			_down.Clear();
			_mouseDown.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			_held.Clear();
			_axes.Clear();
			_touches = new Touch[0];
			_joysticks = new string[0];
			mousePosition = Vector3.zero;
		}
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
	}
}
