/*
 * Holds a node's serialized links and a gaze-style activation timer. When an AimTrigger on the
 * same object reports enter, Update adds frame time starting from -ActivationDelay; Progress
 * reaches 1 after delay plus duration (0.2 + 0.8 = 1 second by default). At that point the
 * renderer is hidden, Open is set and OnOpened fires. Exit stops the timer and hides the progress
 * image.
 */
using System;
using System.Collections.Generic;
using Unity.Components.Logs;
using UnityEngine;
using UnityEngine.UI;

public class GraphNode : MonoBehaviour {
	[NonSerialized]
	public Unity.Components.Pathfinding.Node Node ;
	public List<GraphNode> OutLinks = new List<GraphNode>();

	/// <summary>
	/// Starts true, so TryToOpen has an effect only on nodes set closed.
	/// </summary>
	public bool Open = true ;
    
	public float ActivationDelay = 0.2f;
	public float ActivationDuration = 0.8f;

	float _holdLength = 0f;	    
	bool _isActivation;

    public int TypeIndex;
    public int Res;
    public Image _progress;

	void Start () {
		var trigger = GetComponent<AimTrigger> ();
		if ( trigger != null ){
			trigger.OnEnter.AddListener ( OnTriggerEnabled );
			trigger.OnExit.AddListener ( OnTriggerDisabled );
		}
	}
    public event Action<GraphNode> OnOpened;

	void TryToOpen () {
        if (Open)
            return;
        GetComponent<Renderer>().enabled = false;
        Open = true;
        if (OnOpened != null) OnOpened(this);
    }
	
	void OnTriggerEnabled ( Trigger t ){
		StartActivation ();
	}
	
	void OnTriggerDisabled ( Trigger t) {
		StopActivation ();
	}

	void StartActivation () {
		if (_isActivation) return;
		_isActivation = true;
		// Starting below zero keeps Progress at 0 through the delay, since it is clamped.
		_holdLength = -1f * ActivationDelay;
	}
	
	public float Progress {
		get {
		    // E.g. _holdLength 0.4 over duration 0.8 gives 0.5.
		    return Mathf.Clamp01 (_holdLength / ActivationDuration);
		}
	}
	

	void StopActivation () {
		_isActivation = false;
		UpdateView ();
	}
	
	void UpdateView () {

		var progress = Progress;
	    
		    // The progress image is shown only while activation runs.
		    _progress.gameObject.SetActive ( _isActivation );
		    _progress.fillAmount = progress;
	    		
		
	}

	void Update () {
		if (_isActivation) {
			_holdLength += Time.deltaTime;
			UpdateView ();
		    
			if (Progress >= 1.0f) {
				TryToOpen ();
				StopActivation ();
			}
		}
	}

	void OnDrawGizmos(){
		Gizmos.DrawIcon ( transform.position , "graphnode");
	}

}
