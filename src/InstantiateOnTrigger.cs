/*
 * When its BBTrigger is entered, instantiates each non-null entry of Objects, logs the new
 * instance's name, and then removes this component.
 */
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;

[RequireComponent(typeof(BBTrigger))]
public class InstantiateOnTrigger : MonoBehaviour 
{
	private BBTrigger _trigger;
	/// <summary>
	/// The lazy lookup lets OnDrawGizmos work in the editor before Start has run.
	/// </summary>
	public BBTrigger Trigger 
	{ 
		get
		{
			if (_trigger == null)
			    _trigger = Scene.GetOrCreate<BBTrigger>(gameObject);

			return _trigger;
		}
	}	
	
	public GameObject[] Objects;
	
	private void Start()
	{
		Trigger.OnEnter.AddListener(OnTrigger);
	}

	private void OnTrigger(Trigger t)
	{
		if (Objects != null)
		{
			foreach (var o in Objects)
			{
				if (o != null)
				{
					var inst = Instantiate(o);
					Log.Debug("'{0}' created by trigger", inst.name);
				}
			}
		}
		Destroy(this);
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		var s = Trigger.WorldSize.x;
		// The cube uses WorldSize.x on all three axes.
		var size = new Vector3(s, s, s);
		Gizmos.DrawCube(Trigger.WorldCenter, size);
	}
}
