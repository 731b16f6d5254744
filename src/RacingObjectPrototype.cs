/*
 * Pairs a racing object type with a pipe object. It is valid only when Type is not None and Object
 * is set.
 */
using Utils.Splines.Pipes;
using UnityEngine;
using App.Data;

public class RacingObjectPrototype : MonoBehaviour
{
  public RacingObjectType Type;
  public PipeObject Object;

  public bool IsValid()
  {
    return Type != RacingObjectType.None && Object != null;
  }

}
