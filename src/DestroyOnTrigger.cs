/*
 * Destroys its own game object once the attached TargetedUI raises OnActivated; on destruction it
 * disables that TargetedUI, but only if Start had already subscribed and assigned it.
 */
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;

[RequireComponent(typeof(TargetedUI))]
public class DestroyOnTrigger : MonoBehaviour 
{
	private bool _subscribed;
	private TargetedUI _ttarget;
	
	private void Start()
	{
		_ttarget = Scene.GetOrCreate<TargetedUI>(gameObject);
		_ttarget.OnActivated.AddListener(OnActivated);
		_subscribed = true;
	}
	
	private void OnActivated(TargetedUI sender)
	{
		Destroy(gameObject);
	}
	
	private void OnDestroy()
	{
		TryToUnsubscribe();
	}
	
	private void TryToUnsubscribe()
	{
		if (_subscribed)
		{
			_ttarget.enabled = false;
			_subscribed = false;
		}
	}
}
