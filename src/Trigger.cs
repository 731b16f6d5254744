/*
 * A base trigger component that turns Activate and Deactivate calls into OnEnter and OnExit
 * events, raising each only when the active state actually changes; Start makes sure a trigger
 * collider exists.
 */
using Unity.Components.Events;
using UnityEngine;

public class Trigger : MonoBehaviour 
{
	public WeakEvent<Trigger> OnEnter = new WeakEvent<Trigger>();
	public WeakEvent<Trigger> OnExit = new WeakEvent<Trigger>();

	private bool _active;
	public bool Active { get { return _active; } }

	public Collider Collider 
	{ 
		get 
		{ 
			return GetComponent<Collider>(); 
		} 
	}

	public static T CreateTrigger<T>(GameObject obj) where T : Trigger
	{
		if (obj.GetComponent<Collider>() == null)
			obj.AddComponent<BoxCollider>().size = obj.GetBounds();

		return obj.AddComponent<T>();
	}

	private void Start()
	{
		var collider = GetComponent<Collider>();
		if (collider == null)
			collider = gameObject.AddComponent<BoxCollider>();

		collider.isTrigger = true;
		// OnStart runs after the collider has been set as a trigger.
		OnStart();
	}

	protected virtual void OnStart()
	{
	}

	public void Activate()
	{
		if (_active)
			return;
		_active = true;
		OnEnter.Invoke(this);
	}

	public void Deactivate()
	{
		if (!_active)
			return;
		_active = false;
		OnExit.Invoke(this);
	}

	public System.Collections.IEnumerator WaitForEnter()
	{
		// Always waits at least one frame, even if the trigger is already active.
		do
		{
			yield return null;
		}
		while (!_active);
	}
}
