/*
 * On each physics step this reads the bound player Animator's current time and writes it to the
 * model's PlayerTime. A write happens only after FREQUENCY more animator time has passed.
 */
using Unity.Components.Scene;
using UnityEngine;

public class PlayerTimeReporter : ActiveComponent
{

  const float FREQUENCY = .5f;

  [SceneBind("__Player__")]
  Animator _anim;

  /// <summary>
  /// Because this starts at FREQUENCY, the first report comes once the animator time passes 0.5.
  /// </summary>
  float _lastTime = FREQUENCY;
  float _time = 0;

  protected override void OnInit()
  {
    SceneBindContainer.BindObjects(this);
  }

  private void FixedUpdate()
  {
    if (_anim != null)
    {
      _time = _anim.GetCurrentTime();
      if (_time > _lastTime)
      {
        _lastTime = _time + FREQUENCY;
        _model.PlayerTime = _time;
      }
    }
  }

}
