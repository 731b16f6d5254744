/*
 * Every frame this activates each registered CameraRectTrigger whose world position, mapped into
 * CameraRect's canvas space, falls inside ActiveRect's rect, and deactivates the rest. Start
 * resolves both rects through scene binding. If either is missing, Start disables the component so
 * Update never runs.
 */
using System.Collections.Generic;
using Unity.Components.Logs;
using UnityEngine;

public class CameraRectWatcher : MonoBehaviour
{

  [SceneBind("CameraUI")]
  public RectTransform CameraRect;

  [SceneBind("AimActiveRect")]
  public RectTransform ActiveRect;

  public List<CameraRectTrigger> Targets = new List<CameraRectTrigger>();

  void Start()
  {
    SceneBindContainer.BindObjects(this);
    if (CameraRect == null || ActiveRect == null)
    {
      Log.Error("unable to init CameraRectWatcher, no CameraRect or ActiveRect provided");
      enabled = false;
      return;
    }
  }

  public void RegisterTrigger(CameraRectTrigger t)
  {
    Targets.Add(t);
  }
  // Update is called once per frame
  void Update()
  {
    // Activate or Deactivate is called on every frame, not only when the state changes. Destroyed
    // triggers stay in the list and are skipped.
    foreach (var t in Targets)
    {
      if (t != null)
      {
        var targetTransform = t.transform;
        if (IsIntersects(targetTransform.position))
        {
          t.Activate();
        }
        else
        {
          t.Deactivate();
        }
      }
    }
  }

  private bool IsIntersects(Vector3 position)
  {

    var localTargetPosition = UnityUtils.GetCanvasCoordinated(CameraRect, position, false);

    return ActiveRect.rect.Contains(localTargetPosition);

  }

}
