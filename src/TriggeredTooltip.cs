/*
 * Shows a localized text while a trigger is entered and hides it on exit. It uses an assigned
 * AimTrigger, an assigned BBTrigger, or a BBTrigger added when neither is set.
 */
using Localization;
using Unity.Components.Logs;
using UnityEngine;
using UnityEngine.UI;

public class TriggeredTooltip : MonoBehaviour 
{
	public string TextID;
	public Text Text;
	public AimTrigger AimTrigger;
	public BBTrigger BBTrigger;
	
	private void Start()
	{
		if (Text == null)
			Text = gameObject.GetComponent<Text>();


        if (Text == null)
        {
            Log.Debug("text for TriggeredTooltip on '{0}' not found. disabled.", name);
            enabled = false;
            return;
        }

        // The text is hidden from the start, before any trigger can fire.
        OnTriggerDisabled(null);

        if (BBTrigger == null && AimTrigger == null)
            BBTrigger = gameObject.AddComponent<BBTrigger>();

		if (AimTrigger != null)
		{
			AimTrigger.OnEnter.AddListener(OnTriggerEnabled);
			AimTrigger.OnExit.AddListener(OnTriggerDisabled);
		}

		if (BBTrigger != null)
		{
			BBTrigger.OnEnter.AddListener(OnTriggerEnabled);
			BBTrigger.OnExit.AddListener(OnTriggerDisabled);
		}
	}
	
	private void OnTriggerDisabled(Trigger t)
	{
		Text.enabled = false;
	}

	private void OnTriggerEnabled(Trigger t)
	{
		// The string is looked up on every enter rather than cached.
		Text.text = TextResources.GetString(TextID);
		Text.enabled = true;
	}
}
