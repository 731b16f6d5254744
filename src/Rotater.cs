using UnityEngine;

/// <summary>
/// Spins the object about direction (local axis) at RandomBase + Random * [0..1) degrees per second;
/// the speed is drawn once, at Start.
/// </summary>
public class Rotater : MonoBehaviour
{
	public float   RandomBase;
	public float   Random;
	public Vector3 direction = Vector3.up;

	private float _speed;

	private void Start()
	{
		_speed = RandomBase + Random * UnityEngine.Random.value;
	}

	private void Update()
	{
		if (_speed == 0)
			return;

		transform.Rotate(direction, _speed * Time.deltaTime);
	}
}
