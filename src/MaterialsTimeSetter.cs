/*
 * Each frame, pushes the animator's current time plus Offset into every listed material as
 * _CustomTime, falling back to an Animator on the same object when none is assigned.
 */
using System;
using UnityEngine;

public class MaterialsTimeSetter : MonoBehaviour
{
    public Animator Animator;
    public float Offset;
    public Material[] Materials;
    public Vector4 CustomTime;

    private bool _active;
    
    private void Start()
    {
        _active = true;
        
        if (Animator == null)
        {
            Animator = GetComponent<Animator>();
        }
    }
    
    private void Update ()
    {
        if (Animator != null && _active)
        {
            float val = Animator.GetCurrentTime() + Offset;
            // The four components run at different rates: a value of 10 gives (0.5, 10, 20, 30).
            CustomTime.x = val/20;
            CustomTime.y = val;
            CustomTime.z = val*2;
            CustomTime.w = val*3;
            int count = Materials.Length;
            for (int i = 0; i < count; i++)
            {
                Materials[i].SetVector("_CustomTime", CustomTime);
            }
        }
    }

    public float Frac(float value)
    {
        // Truncation goes toward zero, so -1.25 yields -0.25 rather than 0.75.
        return (value - (float)Math.Truncate(value));
    }
}
