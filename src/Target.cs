/*
 * A target that completes after a timed activation run by a TriggeredTarget on a child collider.
 * Start finds or creates a child named __collider__ with a sphere collider on the Targets layer,
 * gets or creates the TriggeredTarget on it, copies the delay and duration and subscribes the
 * handlers. State moves to InActivation when activation starts, back to Active when it is
 * interrupted, and to Activated on completion. Completion disables the TriggeredTarget and raises
 * OnActivated. IsEnabled gates activation through the IsActivatable callback.
 */
using UnityEngine;
using Unity.Components.Logs;
using Unity.Components.Events;
using Unity.Components.Scene;
using System;

/// <summary>
/// Mimics TriggeredTarget
/// </summary>
public class Target : MonoBehaviour
{
    /// <summary>
    /// Starts as None; in this class only ChangeState changes it.
    /// </summary>
    public TargetState State;
    public float ActivationDelay;
    public float ActivationDuration = 1f;
    public float ColliderRadius = 35f;
    public bool IsEnabled = true;
    public Target[] TargetsToEnable;

    private const string COLLIDER_CHILD_NAME = "__collider__";
    private const string COLLIDER_MASK_LAYER = "Targets";

    private bool _subscribed;
    private float _progress;
    private TriggeredTarget _ttarget;

    public bool IsActivated
    {
        get
        {
            return State == TargetState.Activated;
        }
    }
    public event Action<Target> OnActivated;

    private void TurnOnActivation(TriggeredTarget sender)
    {
        // A repeated start while already activating leaves the state as it is.
        if (State != TargetState.InActivation)
        {
            ChangeState(TargetState.InActivation);
        }
    }

    private void TurnOffActivation(TriggeredTarget sender)
    {
        // An interruption always sets Active, even from None.
        ChangeState(TargetState.Active);
        UpdateProgressView();
    }

    private void ChangeState(TargetState state)
    {
        State = state;
    }



    // Use this for initialization
    private void Start()
    {
        Transform collider = transform.Find(COLLIDER_CHILD_NAME);
        if (collider == null)
        {
            collider = new GameObject(COLLIDER_CHILD_NAME).transform;
            var col = collider.gameObject.AddComponent<SphereCollider>();
            collider.gameObject.layer = LayerMask.NameToLayer(COLLIDER_MASK_LAYER);
            // Radius and layer are set only when the child is created here; an existing child
            // keeps its own collider.
            col.radius = ColliderRadius;
            collider.parent = transform;
            collider.localPosition = Vector3.zero;
        }

        _ttarget = Scene.GetOrCreate<TriggeredTarget>(collider.gameObject);
        _ttarget.ActivationDelay = ActivationDelay;
        _ttarget.ActivationDuration = ActivationDuration;
        _ttarget.ActivationUpdated.AddListener(OnProgressUpdated);
        _ttarget.ActivationStarted.AddListener(TurnOnActivation);
        _ttarget.ActivationInterrupted.AddListener(TurnOffActivation);
        _ttarget.ActivationCompleted.AddListener(OnActivationComplete);
        // IsEnabled is read on every query, so EnableTarget takes effect without re-subscribing.
        _ttarget.IsActivatable = IsEnabledTarget;
        _subscribed = true;
    }

    private bool IsEnabledTarget(TriggeredTarget tt)
    {
        return IsEnabled;
    }

    private void OnDestroy()
    {
        TryToUnsubscribe();
    }

    private void TryToUnsubscribe()
    {
        // The flag keeps completion and OnDestroy from disabling twice; this disables the
        // TriggeredTarget rather than removing the listeners.
        if (_subscribed)
        {
            if (_ttarget != null)
                _ttarget.enabled = false;
            _subscribed = false;
        }
    }

    private void UpdateProgressView()
    {
    }

    private void OnProgressUpdated(TriggeredTarget sender)
    {
        _progress = _ttarget.Progress;
        UpdateProgressView();
    }

    private void OnActivationComplete(TriggeredTarget sender)
    {
        // Completion counts only while InActivation, so a completion arriving after an
        // interruption is ignored and OnActivated fires at most once per activation.
        if (State == TargetState.InActivation)
        {
            ChangeState(TargetState.Activated);
            TryToUnsubscribe();
            EventHelper.Invoke(OnActivated, this);
        }
    }

    public void EnableTarget(Target sender)
    {
        Log.Debug("target '{0}' enabled by '{1}'", name, sender == null ? "auto" : sender.name);
        IsEnabled = true;
    }

    public void CopyFrom(Target other)
    {
        ActivationDelay = other.ActivationDelay;
        ActivationDuration = other.ActivationDuration;
        // Before Start, only the fields change, and Start copies them on; after Start, the values
        // are also pushed to the TriggeredTarget.
        if (_ttarget != null)
        {
            _ttarget.ActivationDelay = ActivationDelay;
            _ttarget.ActivationDuration = ActivationDuration;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, ColliderRadius);
        // Draws a line to each non-null target listed in TargetsToEnable.
        foreach (var target in TargetsToEnable)
        {
            if (target != null)
                Gizmos.DrawLine(transform.position, target.transform.position);
        }
    }

    /// <summary>
    /// None is the initial value, Active is idle or interrupted, InActivation is in progress and
    /// Activated is final.
    /// </summary>
    public enum TargetState
    {
        None,
        Active,
        InActivation,
        Activated
    }
}
