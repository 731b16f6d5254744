/*
 * Moves an object along a pipe's spline. T is the normalised position from 0 to 1, and Angle and
 * Radius place the object around the pipe. When IsSelfDriven, Update advances it each frame;
 * otherwise callers drive UpdatePosition or UpdateTransform. OnUpdated is a hook that subclasses
 * override.
 */
using Utils.Splines;
using UnityEngine;
using Utils.Splines.Pipes;

namespace App.Controllers
{
	public class SinglePipeRacer : MonoBehaviour {
		public float Angle;
		public float Speed = 1;
		public float RotationSpeed = 0;
		public float Radius = 1;
		public bool IsSelfDriven;

		[Range(0, 1)]
		public float T;

		private Quaternion _rotation;
		private Vector3 _position;

		protected bool _isMoving;
		protected float _startTime;

		public Pipe Pipe;

		public bool IsMoving {
			get { return _isMoving; }
		}

		public void StartMoving() {
			_isMoving = true;
			_startTime = Time.time;
		}

		protected virtual void OnUpdated() {

		}

		void Update () {
			if (IsSelfDriven)
				UpdatePosition(Time.smoothDeltaTime);

			OnUpdated();
		}

		public void UpdateTransform() {
			if (RotationSpeed != 0)
				Angle += Time.deltaTime * RotationSpeed;
			PipeObject.CalculateTransform(Pipe.Spline, T, Angle, Radius, out _position, out _rotation);

			transform.position = _position;
			transform.rotation = _rotation;

			// At or past either end of the spline, the object is moved far off-scene.
			if (T <= 0 || T >= 1) {
				transform.position = new Vector3(-100000, -100000, -100000);
			}
		}

		public void UpdatePosition(float time) {
			// Nothing moves before StartMoving.
			if (_isMoving) {
				float speed = Speed;
				if (speed != 0) {
					// Distance travelled divided by spline length: speed 5 for 0.02 seconds on a
					// spline of length 10 adds 0.01 to T.
					T += (time * speed) / Pipe.Spline.Length;
				}

				UpdateTransform();
			}
		}

	}
}
