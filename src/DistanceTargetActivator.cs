/*
 * On every physics step, reports each target within MinDistance of this object through
 * OnActivated, so a target in range is reported again each step. Targets are collected before any
 * handler runs, so handlers may change the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Unity.Components.Events;

public class DistanceTargetActivator : MonoBehaviour
{
    public float MinDistance = 100;
    private List<Target> _targets = new List<Target>();
    public Action<Target> OnActivated;

    public void SetTargets(List<Target> targets)
    {
        // The list is kept by reference, so later changes to it are seen; a null list makes
        // FixedUpdate throw.
        _targets = targets;
    }


    private void FixedUpdate()
    {
        List<Target> toActivate = new List<Target>();
        foreach(var target in _targets)
        {
            if(Vector3.Distance(target.transform.position, transform.position) < MinDistance)
            {
                toActivate.Add(target);
            }
        }
        foreach (var target in toActivate)
        {
            EventHelper.Invoke(OnActivated, target);
        }
    }
}
