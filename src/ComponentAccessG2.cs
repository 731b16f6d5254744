using UnityEngine;

public class ComponentAccessG2 : MonoBehaviour
{
	private ComponentAccessG1 _g1;
	public void Start()
	{
		// Requires a ComponentAccessG1 in the scene when Start runs.
		_g1 = FindObjectOfType<ComponentAccessG1>();
		_g1.act += Callback;
	}
	private void OnDestroy()
	{
		// The G1 may live on, so its event lets go of this component.
		if (_g1 != null) _g1.act -= Callback;
	}
	public void Callback()
	{
		;
	}
}
