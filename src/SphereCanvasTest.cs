/*
 * Test harness. It binds a SphereCanvas, a UI object and a flat canvas. Each Space press moves the
 * UI object to the look point of the next entry in Objects, cycling through them.
 */
using Unity.Components.Logs;
using Unity.Components.Scene;
using Unity.Components.UI;
using UnityEngine;

public class SphereCanvasTest : MonoBehaviour
{
	/// <summary>
	/// The named argument picks the single-bool overload, so the canvas is created when it is
	/// missing.
	/// </summary>
	[SceneBind(createIfNotExist: true)]
	private SphereCanvas            _sphereCanvas;
	/// <summary>
	/// Path plus true: a Transform is taken or added on the object at that path.
	/// </summary>
	[SceneBind("OgranelleOvertip", true)]
	private Transform               _uiObject; 

	/// <summary>
	/// Path-only form: nothing is created, and a missing path leaves the field null without a log.
	/// </summary>
	[SceneBind("HelmetUI")]
	private Transform               _canvas;

	//
	
	public Transform[]              Objects;
	private int                     index;

	private Transform               _object;
	
	//
	
	private void Start()
	{
		// A MonoBehaviour is not a SceneBindContainer, so binding is called here explicitly.
		SceneBindContainer.BindObjects(this);
		_sphereCanvas.Center = Camera.main.transform;
		_sphereCanvas.FlatCanvas = _canvas;
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			// The previous placement is removed first; on the first press nothing has been placed
			// yet.
			if (_object != null)
			{
				_sphereCanvas.Remove(_uiObject);
			}
			// The modulo cycles through Objects; an empty array makes it throw.
			_object = Objects[index % Objects.Length];
			_sphereCanvas.AddOnLookPointAndFix(_object, _uiObject);
			index++;
		}
	}
}
