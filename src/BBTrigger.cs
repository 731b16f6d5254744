using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Trigger zone that activates when a collider tagged ActivatorTag enters and deactivates when the
/// last such collider leaves.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class BBTrigger : Trigger
{

  public string ActivatorTag = String.Empty;
  private readonly HashSet<Collider> _activators = new HashSet<Collider>();
  public BoxCollider Box
  {
    get
    {
      return this.GetComponent<Collider>() as BoxCollider;
    }
  }

  public Vector3 WorldCenter
  {
    get
    {
      // Adds the local box center without rotation or scale, so it is exact only for unrotated,
      // unscaled objects.
      return transform.position + Box.center;
    }
  }

  public Vector3 WorldSize
  {
    get
    {
      return new Vector3(
      transform.lossyScale.x * Box.size.x,
      transform.lossyScale.y * Box.size.y,
      transform.lossyScale.z * Box.size.z);
    }
  }

  private bool IsActivator(Collider other)
  {
    // An empty tag lets any collider activate the zone.
    if (string.IsNullOrEmpty(ActivatorTag))
    {
      return true;
    }

    // Tag match ignores case.
    return other != null && other.gameObject != null &&
        string.Equals(other.gameObject.tag, ActivatorTag, StringComparison.InvariantCultureIgnoreCase);
  }

  void OnTriggerEnter(Collider other)
  {
    if (IsActivator(other))
    {
      _activators.Add(other);
      Activate();
    }
  }

  void OnTriggerExit(Collider other)
  {
    if (IsActivator(other))
    {
      _activators.Remove(other);
      // The zone stays active while another activator is still inside; one destroyed inside sends
      // no exit, so it no longer counts.
      _activators.RemoveWhere(c => c == null);
      if (_activators.Count == 0)
      {
        Deactivate();
      }
    }
  }
}
