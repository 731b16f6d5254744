/*
 * Drives the attached Animator for debugging. Start optionally plays the named clip and, when
 * CreateCheckPoints is set, keeps the Checkpoint's parent object alive across scene loads. Update
 * copies Speed to the animator every frame, so the speed can be changed live.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class DebugAnimationScript : MonoBehaviour {

    public float Speed = 1f;
    public string AutoPlayClip;

    private AnimatorStateInfo _state;
    private Animator _animator;

    public float NormalizedInterval = 0.02f;
    private float _nextTime = 0.01f;


    public bool CreateCheckPoints = false;
    public Transform PositionTracker;
    public GameObject Checkpoint;

    public void Start()
    {
        _animator = GetComponent<Animator>();
        _state = _animator.GetCurrentAnimatorStateInfo(0);
        if(!string.IsNullOrEmpty(AutoPlayClip))
        {
            _animator.Play(AutoPlayClip);
        }
        if(CreateCheckPoints)
        {
            // With CreateCheckPoints on, Checkpoint must be assigned and have a parent, or this
            // throws.
            DontDestroyOnLoad(Checkpoint.transform.parent.gameObject);
        }
    }

    public void Update()
    {
        _animator.speed = Speed;
    }
}
