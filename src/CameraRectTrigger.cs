/*
 * Registers itself on start with the scene's CameraRectWatcher, which then toggles it.
 */
using UnityEngine;
public class CameraRectTrigger : Trigger
{
  protected override void OnStart()
  {
    base.OnStart();
    if (Utils.SceneData.CameraRectWatcher != null)
    {
      Utils.SceneData.CameraRectWatcher.RegisterTrigger(this);
    }
  }
}
