/*
 * Plays Clip on the sound channel chosen by Type each time its BBTrigger is entered, and logs a
 * warning instead when no clip is set.
 */
using System.Linq;
using Unity.Components.Logs;
using Unity.Components.Scene;
using Unity.Components.SoundsManager;
using UnityEngine;

public class PlaySoundOnTrigger : MonoBehaviour 
{
	private BBTrigger _trigger;
	/// <summary>
	/// There is no RequireComponent here, so the property gets or creates the BBTrigger on first
	/// access.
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
	
	public SourceType Type;
	public AudioClip Clip;
	
	private void Start()
	{
		Trigger.OnEnter.AddListener(OnTrigger);
	}

	private void OnTrigger(Trigger t)
	{
		if (Clip != null)
		{
			Log.Debug("PlaySoundOnTrigger: '{0}'->{1} from {2}", Clip.name, Type, this.name);
			Sound.PlaySoundAtChannel(Clip, null, 0, Type);
		}
		else
		{
			Log.Warning("PlaySoundOnTrigger: clip not found at {0}", this.name); 
		}
	}
}
