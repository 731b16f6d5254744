/*
 * Turns a sustained aim into a timed activation. While its AimTrigger is entered or
 * _isCamActivated is set, it accumulates unscaled time and reports Progress from 0 to 1, raising
 * Started, Updated, Completed or Interrupted. Init subscribes to the AimTrigger once. The static
 * Current holds the last target that started activating, so TryToInterrupt can stop it from
 * anywhere.
 */
using Unity.Components.Events;
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;
using Utils;

public class TriggeredTarget : MonoBehaviour
{
    public static TriggeredTarget Current;
    
    public float ActivationDuration = 1f;
    public float ActivationDelay;

    public AimTrigger AimTrigger;
    
    public WeakEvent<TriggeredTarget> ActivationStarted = new WeakEvent<TriggeredTarget>();
    public WeakEvent<TriggeredTarget> ActivationUpdated = new WeakEvent<TriggeredTarget>();
    public WeakEvent<TriggeredTarget> ActivationCompleted = new WeakEvent<TriggeredTarget>();
    public WeakEvent<TriggeredTarget> ActivationInterrupted = new WeakEvent<TriggeredTarget>();

    public float Progress
    {
        // Clamped to 0..1. For example, with ActivationDelay 0.5 and duration 1, _holdLength
        // starts at -0.5, Progress stays 0 for half a second and reaches 1 after 1.5 seconds.
        get { return Mathf.Clamp01(_holdLength / ActivationDuration); }
    } 

    private float _holdLength;
    public bool _isCamActivated;
    public bool _isAimActivated;
    private bool _subscribed;
    private bool _activation;
    /// <summary>
    /// When set, a false result blocks activation from starting.
    /// </summary>
    public System.Func<TriggeredTarget, bool> IsActivatable;

    public static void TryToInterrupt()
    {
        if (Current != null)
            Current.StopActivation();
    }
    
    private void Start()
    {
        TryToInit();
    }

    public void TryToInit()
    {
        if (_isInited)
            return;

        Init();
    }

    private bool _isInited;

    private void Init()
    {
        if (AimTrigger == null)
            AimTrigger = Scene.GetOrCreate<AimTrigger>(gameObject);

        AimTrigger.OnEnter.AddListener(OnAimTriggerEnabled);
        AimTrigger.OnExit.AddListener(OnAimTriggerDisabled);
       
        _subscribed = true;
        _isInited = true;
    }

    private void Update()
    {
        if (_activation)
        {
            // Unscaled time keeps activation running while Time.timeScale is 0.
            _holdLength += Time.unscaledDeltaTime;

            if (Progress >= 1f)
            {
                // Progress stays at 1 through StopActivation, so Interrupted is not raised after
                // completion.
                ActivationCompleted.Invoke(this);
                StopActivation();
            }
            else
            {
                ActivationUpdated.Invoke(this);
            }
        }
    }

    private void StartActivation()
    {
        // A rejected start is dropped silently, and nothing retries until the aim state toggles
        // again.
        if (IsActivatable != null && !IsActivatable(this))
        {
            return;
        }

        if (!Utils.SceneData.CameraController.IsPointVisible(transform.position))
        {
            return;
        }

        // A second enter while already activating does not restart the timer.
        if (!_activation)
        {
            Current = this;
            _holdLength = -1 * ActivationDelay;
            _activation = true;
            ActivationStarted.Invoke(this);
        }
    }

    private void StopActivation()
    {
        if (_activation)
        {
            _activation = false;
            if (Progress < 1f)
            {
                // Setting -1 makes Progress read 0 for the Updated listeners before Interrupted is
                // raised.
                _holdLength = -1;
                ActivationUpdated.Invoke(this);
                ActivationInterrupted.Invoke(this);
            }
        }
    }
    
    private void OnDestroy()
    {
        TryToUnsubscribe();
    }

    private void TryToUnsubscribe()
    {
        if (_subscribed)
        {
            _subscribed = false;
        }
    }
    
    /// <summary>
    /// Enable and Disable first make sure Init has run, so AimTrigger is set before it is toggled.
    /// </summary>
    public void Enable()
    {
        TryToInit();
        AimTrigger.enabled = true;
        enabled = true;
    }
    
    public void Disable()
    {
        TryToInit();
        AimTrigger.enabled = false;
        enabled = false;
    }

    private void TryToggle()
    {        
        // Activation continues while either source is on and stops only when both are off.
        if (_isCamActivated || _isAimActivated)
        {
            StartActivation();
        }
        else
        {
            StopActivation();
        }
    }

    private void OnAimTriggerEnabled(Trigger t)
    {
        _isAimActivated = true;
        TryToggle();
    }

    private void OnAimTriggerDisabled(Trigger t)
    {
        _isAimActivated = false;
        TryToggle();
    }
}
