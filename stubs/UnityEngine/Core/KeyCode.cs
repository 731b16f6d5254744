// Engine stand-in: key codes (names and values as in the engine).
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		Space = 32,
		G = 103,
		M = 109,
		F1 = 282,
		F2 = 283,
		F3 = 284,
		F4 = 285,
		F5 = 286,
		F6 = 287,
		F7 = 288,
		F10 = 291,
		LeftControl = 306,
		LeftAlt = 308,
		JoystickButton1 = 331,
		JoystickButton17 = 347
	}
}
