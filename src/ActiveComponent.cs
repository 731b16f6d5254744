using UnityEngine;

/// <summary>
/// Base of the game's components. Shares the model, view, view model, static data and controller
/// among all of them, and gives each its own Init / Enable / Disable cycle (IsEnabled, apart from
/// Behaviour.enabled).
/// </summary>
public class ActiveComponent : MonoBehaviour
{
	protected static App.Models.Model _model;
	protected static App.Views.View _view;
	protected static App.Models.ViewModel _viewModel;
	protected static App.Data.StaticData _staticData;
	protected static App.Controllers.Controller _controller;

	bool _inited;

	public static App.Models.Model Model
	{
		get { return _model; }
	}

	/// <summary>
	/// True between InitGeneralComponents and ResetGeneralComponents.
	/// </summary>
	public static bool IsGeneralInited { get; private set; }

	public bool IsEnabled { get; private set; }

	/// <summary>
	/// Sets the shared parts; any of them may be null (debug scenes).
	/// </summary>
	public static void InitGeneralComponents(App.Models.Model model, App.Views.View view,
		App.Controllers.Controller controller, App.Models.ViewModel viewModel, App.Data.StaticData staticData)
	{
		_model = model;
		_view = view;
		_controller = controller;
		_viewModel = viewModel;
		_staticData = staticData;
		IsGeneralInited = true;
	}

	public static void ResetGeneralComponents()
	{
		_model = null;
		_view = null;
		_controller = null;
		_viewModel = null;
		_staticData = null;
		IsGeneralInited = false;
	}

	/// <summary>
	/// Runs OnInit once per instance; the component counts as enabled from then on (OnACEnabled is
	/// not run), so callers that want it off follow with Disable.
	/// </summary>
	public virtual void Init()
	{
		if (_inited)
		{
			return;
		}
		_inited = true;
		IsEnabled = true;
		OnInit();
	}

	protected virtual void OnInit()
	{
	}

	/// <summary>
	/// Runs OnACEnabled when it was disabled.
	/// </summary>
	public virtual void Enable()
	{
		if (IsEnabled)
		{
			return;
		}
		IsEnabled = true;
		OnACEnabled();
	}

	/// <summary>
	/// Runs OnACDisabled when it was enabled.
	/// </summary>
	public virtual void Disable()
	{
		if (!IsEnabled)
		{
			return;
		}
		IsEnabled = false;
		OnACDisabled();
	}

	protected virtual void OnACEnabled()
	{
	}

	protected virtual void OnACDisabled()
	{
	}

	public static void SetActive(GameObject root, Canvas c, bool enabled)
	{
		// Objects without a Canvas are just activated or deactivated.
		if (c != null)
		{
			c.enabled = enabled;
		}
		root.SetActive(enabled);
	}
}
