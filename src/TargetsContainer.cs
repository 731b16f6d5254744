/*
 * Turns named child objects into targets and picks which ones survive. TryToSpawn copies the
 * container's own Target onto children whose names contain Target. It then returns all targets, or
 * keeps TargetsInitCount random distinct ones and destroys the rest. At start the container's own
 * Target is disabled so it only serves as the template.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Components.Logs;

public class TargetsContainer : MonoBehaviour
{

  public bool DebugMode;
  public int TargetsInitCount = 3;
  public bool InitAllTargets = true;

  void Start()
  {
    var def = GetComponent<Target>();
    if (def != null)
    {
      def.enabled = false;
    }

    if (DebugMode && Application.isEditor)
    {
      TryToSpawn();
    }
  }

  public List<Target> TryToSpawn()
  {

    var res = new List<Target>();

    var template = GetComponent<Target>();

    if (template == null)
    {
      Log.Debug("unable to spawn targets from container at '{0}', no template found.", name);
    }

    foreach (Transform t in transform)
    {

      // Only children without a Target receive the copy. Existing targets keep their own settings.
      if (t.name.Contains("Target") && t.GetComponent<Target>() == null && template != null)
      {
        t.gameObject.AddComponent<Target>().CopyFrom(template);
      }

      var target = t.GetComponent<Target>();

      if (target != null)
      {
        res.Add(target);
      }
    }

    // With InitAllTargets set, every target is returned and none is destroyed.
    if (InitAllTargets)
    {
      return res;
    }

    var toInit = new List<Target>(TargetsInitCount);


    // Picking is bounded by res.Count, so the redraw loop can always find an unpicked target. For
    // example, 3 picks from 5 targets.
    for (int i = 0; i < TargetsInitCount && i < res.Count; i++)
    {

      var next = res[Random.Range(0, res.Count)];

      // Draws repeat until a target not yet chosen comes up, so picks stay distinct.
      while (toInit.Contains(next))
      {
        next = res[Random.Range(0, res.Count)];
      }

      toInit.Add(next);
    }


    Log.Debug("spawning {0}/{1} from {2}", toInit.Count, res.Count, name);

    foreach (var target in res)
    {

      // A "Default" target overwrites a random chosen slot (or is added when none was chosen), so
      // it is always kept; that can evict an earlier pick, which is then destroyed if not yet passed.
      if (target.name.Contains("Default"))
      {
        if (toInit.Count == 0)
          toInit.Add(target);
        else
          toInit[Random.Range(0, toInit.Count)] = target;
      }

      if (!toInit.Contains(target))
      {
        Destroy(target.gameObject);
      }
    }


    return toInit;
  }

}
