using UnityEngine;

/// <summary>
/// On trigger entry, eases Time.timeScale toward TimeValue at Speed per second.
/// </summary>
public class ChangeTimeOnTrigger : MonoBehaviour
{
  public BBTrigger Trigger;
  public float Speed = 1.0f;
  public float TimeValue;
  bool _switching;
  // Use this for initialization
  void Start()
  {
    if (Trigger == null)
    {
      Trigger = gameObject.AddComponent<BBTrigger>();
    }

    if (Trigger != null)
    {
      Trigger.OnEnter.AddListener(OnTrigger);
    }

  }

  void OnTrigger(Trigger t)
  {
    _switching = true;
  }

  // Update is called once per frame
  void Update()
  {
    if (_switching)
    {
      // Unscaled time, since deltaTime scales with the timeScale being changed.
      Time.timeScale = Mathf.MoveTowards(Time.timeScale, TimeValue, Time.unscaledDeltaTime * Speed);

      // MoveTowards returns the target exactly, so equality ends the switch.
      if (Time.timeScale == TimeValue)
      {
        _switching = false;
      }
    }

  }

}
