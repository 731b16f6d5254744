using System.Collections.Generic;
using Unity.Components.Logs;
using UnityEngine;

namespace Unity.Components.UI
{
	/// <summary>
	/// Pins UI elements on a sphere around Center (the viewer's camera): an element added for a
	/// target is placed where the target is seen from Center, faces the viewer and stays at that
	/// point while the head turns. The sphere's radius is the distance from Center to FlatCanvas,
	/// the head-locked UI, so a pinned element keeps the reading distance of the flat UI.
	/// </summary>
	public class SphereCanvas : MonoBehaviour
	{
		private const float DEFAULT_RADIUS = 1f;

		private class Pin
		{
			public Transform Ui;
			public Vector3 Direction;
			public float Radius;
			public Vector3 LocalPosition;
			public Quaternion LocalRotation;
		}

		private readonly List<Pin> _pins = new List<Pin>();
		private Transform _center;
		private Transform _flatCanvas;

		public Transform Center
		{
			set { _center = value; }
		}

		public Transform FlatCanvas
		{
			set { _flatCanvas = value; }
		}

		/// <summary>
		/// Pins ui on the point of the sphere that lies toward target; adding an element again
		/// moves its pin.
		/// </summary>
		public void AddOnLookPointAndFix(Transform target, Transform ui)
		{
			if (_center == null || target == null || ui == null)
			{
				Log.Warning("sphere canvas: nothing to pin (center {0}, target {1}, ui {2})",
					_center != null, target != null, ui != null);
				return;
			}

			var pin = FindPin(ui);
			if (pin == null)
			{
				pin = new Pin { Ui = ui, LocalPosition = ui.localPosition, LocalRotation = ui.localRotation };
				_pins.Add(pin);
			}

			pin.Radius = DEFAULT_RADIUS;
			if (_flatCanvas != null)
			{
				var distance = Vector3.Distance(_center.position, _flatCanvas.position);
				if (distance > 0.01f)
					pin.Radius = distance;
			}
			pin.Direction = (target.position - _center.position).normalized;
			Place(pin);

			Log.Debug("sphere canvas: '{0}' pinned toward '{1}'", ui.name, target.name);
		}

		/// <summary>
		/// Unpins ui and puts it back where it was before it was pinned.
		/// </summary>
		public void Remove(Transform ui)
		{
			var pin = FindPin(ui);
			if (pin == null)
				return;

			_pins.Remove(pin);
			ui.localPosition = pin.LocalPosition;
			ui.localRotation = pin.LocalRotation;
		}

		private void LateUpdate()
		{
			if (_center == null)
				return;

			_pins.RemoveAll(pin => pin.Ui == null);
			foreach (var pin in _pins)
				Place(pin);
		}

		private Pin FindPin(Transform ui)
		{
			return _pins.Find(pin => ReferenceEquals(pin.Ui, ui));
		}

		private void Place(Pin pin)
		{
			pin.Ui.position = _center.position + pin.Direction * pin.Radius;
			pin.Ui.rotation = Quaternion.LookRotation(pin.Direction);
		}
	}
}
