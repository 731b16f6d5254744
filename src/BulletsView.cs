/*
 * Visual effect that flies groups of bullets or charges to a target. DrawShot and DrawCharge spawn
 * several copies, parent them under a holder made in Start and queue them. Update then moves each
 * copy toward its target each frame. On arrival, a copy gets a TargetMover that orbits the target,
 * and its callback runs. Only the first copy of a group carries that callback. Charges are
 * destroyed ChargeLifetime seconds after arriving, while bullets stay in orbit. A copy whose
 * target disappears is destroyed and treated as finished.
 */
using System;
using System.Collections.Generic;
using App.Controllers;
using App.Data;
using Unity.Components.Events;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class BulletsView : MonoBehaviour
{
	public GameObject  Bullet;
	public GameObject  Charge;
	public Transform   SpawnPoint;
	public Transform   TestTarget;
	
	public float       BulletsSpeed      = 200f;
	public float       ChargesSpeed      = 200f;
	public float       ChargeLifetime    = 2f;
	public int         MinBulletsPerShot = 5;
	public int         MinChargesPerShot = 5;

	public float       RotationSpeed     = 200f;
	public float       RotationRadius    = 100f;
	
	/// <summary>
	/// Holder named "__BulletsBase__", created in Start; every spawned copy is parented under it.
	/// </summary>
	private Transform  _base; 

	//
	// Lifecycle
	//

	private void Start()
	{
		// With no spawn point, shots start from this object.
		if (SpawnPoint == null)
		{
			SpawnPoint = transform;
		}
		// With no bullet prefab, an invisible cube serves as the template; it stays at the origin
		// and is copied for each bullet.
		if (Bullet == null)
		{
			Bullet = GameObject.CreatePrimitive(PrimitiveType.Cube);
			Bullet.transform.position = Vector3.zero;
			Bullet.GetComponent<Renderer>().enabled = false;
		}

		_base = new GameObject("__BulletsBase__").transform;
	}
	
	//
	// Public API
	//
	
	public void       DrawShot(Transform target, Action<Transform> OnFxFinished)
	{
		// Each copy starts at the spawn point moved by a random vector from UnityUtils.
		for (int i = 0; i < MinBulletsPerShot; i++)
		{
			var        go = Instantiate(Bullet);
			go.transform.position = SpawnPoint.transform.position + UnityUtils.GetRandomVector3(10f, new Vector3(1f,1f,0f));
			// Faces the target as it was at spawn time; the rotation is not updated in flight.
			go.transform.rotation = Quaternion.LookRotation(Vector3.Normalize(target.position - go.transform.position));

			go.transform.parent = _base;
			
			var        mo = new MovingObject { Object = go.transform, Target = target };
			// Only the first copy holds the callback, so it runs once per shot. With a count of 0,
			// no copy is made and it never runs.
			if (i == 0)
			{
				mo.MovingFinished = OnFxFinished;
			}
			_bullets.Add(mo);
		}
	}
	
	public void       DrawCharge(Transform from, Transform to, Action<Transform> OnFxFinished)
	{
		// Charge has no fallback in Start, unlike Bullet.
		for (int i = 0; i < MinChargesPerShot; i++)
		{
			var        go = Instantiate(Charge);
			go.transform.position = from.position + UnityUtils.GetRandomVector3(30f, new Vector3(1f,1f,0f));
			go.transform.rotation = Quaternion.LookRotation(Vector3.Normalize(to.position - go.transform.position));

			go.transform.parent = _base;
			
			var        mo = new MovingObject { Object = go.transform, Target = to };
			if (i == 0)
			{
				mo.MovingFinished = OnFxFinished;
			}
			_charges.Add(mo);
		}
	}
		
	//
	// Process
	//
	
	private void       Update()
	{
		// Finished items are collected and removed after the loop, because a List cannot change
		// while foreach walks it.
		var        finished = new List<MovingObject>();
		foreach (var item in _bullets)
		{
			var        obj = item.Object;
			var        target = item.Target;
			
			// A target destroyed in flight ends the effect: its object goes and it counts as finished.
			if (target == null)
			{
				Destroy(obj.gameObject);
				finished.Add(item);
				continue;
			}
			
			// Unity's Vector3 == compares approximately, and MoveTowards lands exactly on the
			// target once a step covers the remaining distance. Example: at speed 200 with a
			// smoothDeltaTime of 0.02, a bullet covers 4 units per frame.
			if (obj.position == target.position)
			{
				if (item.MovingFinished != null)
				{
					DrawBulletArrived(target);
				}
				// Random.value lies in [0, 1], so orbit speed ranges from 0.5 to 1.5 times
				// RotationSpeed.
				var        mover = obj.gameObject.AddComponent<TargetMover>();
				mover.SetCenter(target);
				mover.RotationSpeed = (Random.value + 0.5f) * RotationSpeed;
					
				finished.Add(item);
			}
			else
			{
				obj.position = Vector3.MoveTowards(obj.position, target.position, Time.smoothDeltaTime * BulletsSpeed);
			}
		}
		
		// Every finished item is passed on, including those without a callback. Destroy takes
		// effect only after the current update, so the transform is still valid here.
		foreach (var item in finished)
		{
			_bullets.Remove(item);
			EventHelper.Invoke(item.MovingFinished, item.Object);
		}
		
		finished.Clear();
		foreach (var item in _charges)
		{
			var        obj = item.Object;
			var        target = item.Target;
			
			if (target == null)
			{
				Destroy(obj.gameObject);
				finished.Add(item);
				continue;
			}
			
			if (obj.position == target.position)
			{
				if (item.MovingFinished != null)
				{
					DrawChargeArrived(target);
				}
				var        mover = obj.gameObject.AddComponent<TargetMover>();
				mover.SetCenter(target);
				mover.RotationSpeed = (Random.value + 0.5f) * RotationSpeed;
				
				// Charges, unlike bullets, get a timed destroy after they arrive.
				Destroy(obj.gameObject, ChargeLifetime);
				
				finished.Add(item);
			}
			
			// Charges move even on their arrival frame; since they already sit on the target, this
			// step changes nothing.
			obj.position = Vector3.MoveTowards(obj.position, target.position, Time.smoothDeltaTime * ChargesSpeed);
		}
		
		foreach (var item in finished)
		{
			_charges.Remove(item);
			EventHelper.Invoke(item.MovingFinished, item.Object);
		}
	}

	//
	// Internal
	//
	
	private void       DrawBulletArrived(Transform t)
	{
	}
	
	private void       DrawChargeArrived(Transform t)
	{
	}
	
	//
	// *** Helpers
	//
	
	private List<MovingObject>  _bullets = new List<MovingObject>();
	/// <summary>
	/// Both lists hold struct values; Remove finds an entry by comparing all of its fields.
	/// </summary>
	private List<MovingObject>  _charges = new List<MovingObject>();
	
	//
	//
	// *** Depends
	//
	//
	
	private struct    MovingObject
	{
		public  Transform            Object;
		public  Transform            Target;
		
		public  Action<Transform>    MovingFinished;
	}
}
