using System;
using UnityEngine;

namespace Unity.Components.DefaultUIWrappers
{
	/// <summary>
	/// The standard implementation of ImGUI entry point. <br />
	/// For convenience, use this instead of operator OnGUI() in MonoBehaviour
	///
	/// <para>
	///		It is a ALERT!
	///		DON'T USE THIS COMPONENT IN PROJECT!
	///		FOR DEBUG PURPOSE ONLY!
	/// </para>
	/// </summary>
	public class StandartGUIDrawer : MonoBehaviour
	{
		private Action _drawingFunction;
		private Action _updateFunction;

		public static StandartGUIDrawer Create()
		{
			var gameObject = new GameObject();
			return gameObject.AddComponent<StandartGUIDrawer>();
		}

		/// <summary>
		/// Leaves any earlier update callback unchanged.
		/// </summary>
		public void Initialize(Action drawingFunction) => _drawingFunction = drawingFunction;

		public void Initialize(Action drawingFunction, Action updateFunction)
		{
			_drawingFunction = drawingFunction;
			_updateFunction = updateFunction;
		}
		
		public void Destroy()
		{
			_drawingFunction = null;
			// Resolves to UnityEngine.Object.Destroy, not this method; removal waits until the
			// frame ends, so the drawing callback is cleared first to stop further OnGUI calls.
			Destroy(this.gameObject);
		}

		private void OnGUI()
		{
			if (_drawingFunction != null)
				_drawingFunction();
		}

		private void Update()
		{
			if (_updateFunction != null)
				_updateFunction();
		}
	}
}
