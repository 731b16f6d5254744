/*
 * Lets a uGUI element be operated by a TriggeredTarget. Activation start, completion and
 * interruption are replayed as synthetic pointer enter, click and exit events on the element, and
 * completion or a real button click raises OnActivated. Components are found lazily the first time
 * Start, TryToInit, EnableUI or DisableUI runs, so those calls work in any order. Each frame the
 * TriggeredTarget is enabled or disabled to match whether the Selectable is interactable.
 */
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TriggeredTarget))]
public class TargetedUI : ActiveComponent
{
    /// <summary>
    /// Raised once per activation: directly when there is no Button, otherwise through the Button's
    /// onClick.
    /// </summary>
    public Unity.Components.Events.WeakEvent<TargetedUI> OnActivated = new Unity.Components.Events.WeakEvent<TargetedUI>();

    private TriggeredTarget _ttarget;
    public TriggeredTarget Target { get { return _ttarget; } }

    private Selectable _element;
    private Button _button;

    private bool _subscribed;
    /// <summary>
    /// Created once when the components are found and reused for every synthetic event.
    /// </summary>
    private PointerEventData _pointer;
    
    private void Start()
    {
        TryToFindComponents();
    }
    
    public void TryToInit()
    {
        TryToFindComponents();
    }

    private void TryToFindComponents()
    {
        // A non-null _ttarget marks that FindComponents has already run, so listeners are added
        // only once.
        if (_ttarget == null)
            FindComponents();
    }

    private void FindComponents()
    {
        _element = GetComponent<Selectable>();
        _ttarget = Scene.GetOrCreate<TriggeredTarget>(gameObject);
        _ttarget.TryToInit();
        _ttarget.ActivationStarted.AddListener(OnActivationStarted);
        _ttarget.ActivationUpdated.AddListener(OnProgressUpdated);
        _ttarget.ActivationCompleted.AddListener(OnTargetActivated);
        _ttarget.ActivationInterrupted.AddListener(OnActivationInterrupted);
        
        // Tied to the EventSystem that is current when the components are first found.
        _pointer = new PointerEventData(EventSystem.current);
        
        _button = GetComponent<Button>();
        if (_button != null)
            _button.onClick.AddListener(OnButtonClicked);

        _subscribed = true;
    }

    private void OnButtonClicked()
    {
        OnActivated.Invoke(this);
    }
    
    private void OnDestroy()
    {
        TryToUnsubscribe();
    }

    private void TryToUnsubscribe()
    {
        if (_subscribed)
        {
            if (_button != null)
                _button.onClick.RemoveListener(OnButtonClicked);
            
            // The activation listeners are not removed; the TriggeredTarget is only disabled.
            _ttarget.enabled = false;
            _subscribed = false;
        }
    }

    private void Update()
    {
        if (_element != null)
        {
            // States are compared first, so Disable or Enable runs only when the interactable flag
            // and the target disagree.
            if (!_element.IsInteractable() && _ttarget.enabled)
            {
                _ttarget.Disable();
            }
            else if (_element.IsInteractable() && !_ttarget.enabled)
            {
                _ttarget.Enable();
            }
        }
    }

    private void OnActivationInterrupted(TriggeredTarget sender)
    {
        if (_element != null )
            ExecuteEvents.Execute<IPointerExitHandler>(gameObject, _pointer, ExecuteEvents.pointerExitHandler);
    }

    private void OnActivationStarted(TriggeredTarget sender)
    {
        if (_element != null)
            ExecuteEvents.Execute<IPointerEnterHandler>(gameObject, _pointer, ExecuteEvents.pointerEnterHandler);
    }

    private void OnTargetActivated(TriggeredTarget sender)
    {
        if (_element != null )
        {
            ExecuteEvents.Execute<IPointerClickHandler>(gameObject, _pointer, ExecuteEvents.pointerClickHandler);
            ExecuteEvents.Execute<IPointerExitHandler>(gameObject, _pointer, ExecuteEvents.pointerExitHandler);
            ExecuteEvents.Execute<IDeselectHandler>(gameObject, _pointer, ExecuteEvents.deselectHandler);
        }
        
        // With a Button, the synthetic click above is handled by the Button, which invokes onClick
        // and so OnButtonClicked; calling it here too would raise OnActivated twice.
        if (_button == null)
            OnButtonClicked();
    }
    
    /// <summary>
    /// Does nothing while no view model is set.
    /// </summary>
    private void OnProgressUpdated(TriggeredTarget sender)
    {
        if (_viewModel != null)
            _viewModel.Progress = sender.Progress;
    }
    
    /// <summary>
    /// EnableUI and DisableUI only change interactable; Update then brings the TriggeredTarget in
    /// line on the next frame.
    /// </summary>
    public void SwitchUI(bool enabled)
    {
        if (enabled)
            EnableUI();
        else
            DisableUI();
    }

    public void EnableUI()
    {
        TryToFindComponents();
        if (_element != null )
            _element.interactable = true;
    }

    public void DisableUI()
    {
        TryToFindComponents();
        if (_element != null )
            _element.interactable = false;
    }
}
