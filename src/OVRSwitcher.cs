using Unity.Components.Logs;
using Unity.Components.Scene;
using Unity.Components.Transforms;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;

/// <summary>
/// Switches between headset rendering and a single ordinary camera and records which one was
/// applied last. Switch(VRSwitchState) maps onto Switch(OVRMode), which stores the mode and calls
/// ToOVR or ToCamera. Each of those calls TransformsAdapter.SwitchAll, sets the main camera's field
/// of view and updates LastSwitchedState. Each then fires _viewModel.VRModeChanged when a view
/// model exists. The mode, state and head are static, so all instances share them. An instance only
/// binds its UI Text and Image on init.
/// </summary>
public class OVRSwitcher : ActiveComponent
{
    public enum OVRMode
    {
        Auto,
        OVR,
        NoOVR
    }

    public enum VRSwitchState
    {
        NoVR,
        VR,
        NotSwitched
    }

    static OVRMode _mode = OVRMode.Auto;

    [SceneBind("VRSwitchText")]
    Text _vrSwitchText;
    [SceneBind("VRSwitch")]
    Image _vrSwitch;
    float _time;
    static Transform _head;
    public static VRSwitchState LastSwitchedState = VRSwitchState.NotSwitched;

    float _vrSwitchTime = 2.0f;
    float _vrSwitchDelay = 0.3f;

    protected override void OnInit()
    {
        base.OnInit();
        SceneBindContainer.BindObjects(this);
    }

    public static bool IsOVR()
    {
        // Only an explicit NoOVR gives false. Auto and OVR fall through to IsDevicePresent, which
        // returns true.
        if (_mode == OVRMode.NoOVR)
        {
            return false;
        }
        return IsDevicePresent();
    }

    public static bool IsDevicePresent()
    {
        return true;
    }

    public static bool IsVRModeEnabled()
    {
        // NotSwitched counts as enabled, so before any switch this returns true.
        return LastSwitchedState != VRSwitchState.NoVR;
    }

    public static bool IsCardboard()
    {
        return false;
    }

    public static Transform GetHead()
    {
        // The head is looked up once and cached. Because IsCardboard returns false,
        // CenterEyeAnchor is the name searched for.
        if (_head == null)
        {
            if (IsCardboard())
            {
                _head = Scene.FindByName("Head").transform;
            }
            else
            {
                _head = Scene.FindByName("CenterEyeAnchor").transform;
            }
        }
        return _head;
    }

    public static void Recenter()
    {
        InputTracking.Recenter();
        InputTracking.Recenter();
    }

    public static void Switch(VRSwitchState state)
    {
        // NotSwitched matches neither branch and leaves the mode untouched.
        if (state == VRSwitchState.NoVR)
        {
            Switch(OVRMode.NoOVR);
        }
        else if (state == VRSwitchState.VR)
        {
            Switch(OVRMode.OVR);
        }
    }

    public static void Switch(OVRMode Mode)
    {
        _mode = Mode;
        Log.Debug("VRDevice.isPresent={0} family={1} model={2}", IsDevicePresent(), XRDevice.family,
            XRDevice.model
            );
        if (Mode == OVRMode.Auto)
        {
            // IsDevicePresent returns true, so Auto ends up in ToOVR.
            if (!IsDevicePresent())
            {
                ToCamera();
            }
            else
            {
                ToOVR();
            }
        }
        else if (Mode == OVRMode.NoOVR)
        {
            ToCamera();
        }
        else if (Mode == OVRMode.OVR)
        {
            ToOVR();
        }
    }

    public static void ToOVR()
    {
        Log.Debug("swithcing to OVR...");
        TransformsAdapter.SwitchAll(true);

        Camera.main.fieldOfView = 106.0f;

        // The state is set before the event fires, so listeners that read IsVRModeEnabled see the
        // new mode.
        LastSwitchedState = VRSwitchState.VR;

        if (_viewModel != null)
        {
            _viewModel.VRModeChanged.Invoke();
        }
    }

    public static void ToCamera()
    {
        Log.Debug("swithcing to single camera...");
        Camera.main.fieldOfView = 80.0f;
        TransformsAdapter.SwitchAll(false);

        LastSwitchedState = VRSwitchState.NoVR;

        if (_viewModel != null)
        {
            _viewModel.VRModeChanged.Invoke();
        }
    }
}
