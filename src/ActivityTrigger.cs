/*
 * Switches GameObjects on or off when something enters the BBTrigger on the same object. Start
 * subscribes OnTrigger to the trigger's enter event and, for Acitvate, first disables every target
 * so the trigger can reveal them later. OnTrigger applies the new state to Object and to each
 * entry of Objects, skipping nulls, then destroys this component.
 */
using System;
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;

[RequireComponent(typeof(BBTrigger))]
public class ActivityTrigger : MonoBehaviour
{
    public enum TriggerType
    {
        Acitvate, Deactivate
    }

    public TriggerType Type;
    public GameObject Object;
    public GameObject[] Objects;

    private BBTrigger _trigger;
    /// <summary>
    /// Resolved on first use rather than in Start, so OnDrawGizmos can use it even when Start has
    /// not run.
    /// </summary>
    public BBTrigger Trigger
    {
        get
        {
            if (_trigger == null)
            {
                _trigger = Scene.GetOrCreate<BBTrigger>(gameObject);
            }

            return _trigger;
        }
    }

    void Start()
    {
        Trigger.OnEnter.AddListener(OnTrigger);
        if (Type == TriggerType.Acitvate)
        {
            // objects that the trigger activates start out disabled
            if (Object != null)
            {
                Object.SetActive(false);
            }
            if (Objects != null)
            {
                foreach (var o in Objects)
                {
                    if (o != null)
                    {
                        o.SetActive(false);
                    }
                }
            }
        }
    }

    private void OnTrigger(Trigger t)
    {
        TryToChangeActivity(Object, t);
        if (Objects != null)
        {
            foreach (var o in Objects)
            {
                TryToChangeActivity(o, t);
            }
        }
        // Removes this component once every target has been switched.
        Destroy(this);
    }

    private void TryToChangeActivity(GameObject obj, Trigger t)
    {
        if (obj != null)
        {
            var newState = false;
            if(Type == TriggerType.Acitvate)
            {
                newState = true;
            }else if(Type == TriggerType.Deactivate)
            {
                newState = false;
            }

            // The object's own flag is compared, since activeInHierarchy is also false when a
            // parent is inactive.
            if (obj.activeSelf != newState)
            {
                obj.SetActive(newState);
            }

            // Logged even when activeSelf already matched and SetActive was skipped.
            Log.Debug("activity trigger: '{0}' {1} by trigger '{2}'", obj.name, newState ? "enabled" : "disabled", t.name);
        }
    }

    private void OnDrawGizmos()
    {
        if (Type == TriggerType.Acitvate)
        {
            Gizmos.color = Color.green;
        }else if(Type == TriggerType.Deactivate)
        {
            Gizmos.color = Color.red;
        }

        // Only the x extent is used, so the gizmo is a cube of that width around the trigger's
        // centre.
        var size = Trigger.WorldSize.x;
        var v = new Vector3(size, size, size);
        Gizmos.DrawWireCube(Trigger.WorldCenter, v);
    }
}
