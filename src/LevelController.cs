/*
 * Spawns enemy prefabs on a ring around a spline. When no enemies are alive and SpawnTimeout
 * seconds of real time have passed since the last spawn, Update spawns one at a random spline
 * parameter within SpawnRange. CreateEnemy lets an existing enemy spawn another one SplitDistance
 * further along. Spawns are capped at EnemiesLimit, parented under an object named __Enemies__
 * that is found or created, and tracked until RemoveEnemy destroys them. Update also shows real
 * time since startup in TimerLabel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utils.Splines;

public class LevelController : MonoBehaviour
{

  public Vector2[] KeyPoints;
  public int KeyPointsCount = 20;
  public float ActiveZoneRadius = 8.0f;
  public float SpawnTimeout = 15.0f;

  [Range(0, 1)]
  public float SplitDistance = 0.1f;
  public Vector2 SpawnRange = new Vector2(0.25f, 0.5f);
  public int EnemiesLimit = 20;
  public GameObject[] Enemies;

  List<EnemyController> _enemies = new List<EnemyController>();

  public SplineWidget SplineWidget;

  public Text TimerLabel;

  private float _lastSpawnTime = 0;
  private int _counter = 0;

  GameObject _base = null;
  public GameObject Base
  {
    get
    {
      if (_base == null)
      {
        var name = "__Enemies__";
        _base = GameObject.Find(name);
        if (_base == null)
        {
          _base = new GameObject(name);
        }
      }

      return _base;
    }
  }


  public Spline Spline { get { return SplineWidget.Spline; } }

  void Update()
  {

    if (_enemies.Count == 0 && Time.realtimeSinceStartup > _lastSpawnTime + SpawnTimeout)
    {
      // A null parent means a fresh spawn. At EnemiesLimit the call returns null and spawns
      // nothing.
      Instantiate(null);
      _lastSpawnTime = Time.realtimeSinceStartup;
    }

    if (TimerLabel != null)
    {
      var time = Time.realtimeSinceStartup;
      // Minutes, seconds and hundredths, for example 75.5 s gives 01:15:50.
      TimerLabel.text = string.Format("{0:00}:{1:00}:{2:00}", Mathf.FloorToInt(time / 60.0f), Mathf.FloorToInt(time % 60.0f), (int)((time - (int)time) * 100));
    }
  }

  EnemyController Instantiate(EnemyController parent)
  {

    if (_enemies.Count >= EnemiesLimit)
    {
      return null;
    }


    var spawnPos = Vector3.zero;
    var spawnRot = Quaternion.identity;
    float t = 0;
    if (parent == null)
    {
      // A random parameter between the two SpawnRange values in either order, for example (0.25,
      // 0.5) gives 0.25 to 0.5.
      t = Mathf.Min(SpawnRange.x, SpawnRange.y) + Random.value * Mathf.Abs(SpawnRange.x - SpawnRange.y);
    }
    else
    {
      t = parent.T + SplitDistance;
    }

    var center = Spline.GetPositionAt(t);
    var norm = Spline.GetNormalAt(t, Vector3.up).normalized;

    var rot = Quaternion.AngleAxis(360.0f * Random.value, Spline.GetTangentAt(t).normalized);
    // The spline normal is turned by a random angle around the tangent, so spawns lie on a circle
    // of ActiveZoneRadius around the spline point and face away from it.
    spawnPos = center + ActiveZoneRadius * (rot * norm);

    spawnRot = Quaternion.LookRotation(spawnPos - center);

    // Prefabs are used in rotation, so with 3 prefabs the fourth spawn reuses the first.
    var enemyPrefab = Enemies[_counter % Enemies.Length];
    _counter++;
    var go = GameObject.Instantiate(enemyPrefab, spawnPos, spawnRot);
    go.transform.parent = Base.transform;

    var e = go.GetComponent<EnemyController>();

    if (e == null)
    {
      Unity.Components.Logs.Log.Debug("Unable to get EnemyController from '{0}', creating blank.", go.name);
      e = go.AddComponent<EnemyController>();
    }

    e.Init(Time.realtimeSinceStartup, t, this, parent);

    _enemies.Add(e);

    return e;
  }

  public EnemyController CreateEnemy(EnemyController parent)
  {
    return Instantiate(parent);
  }

  public void RemoveEnemy(EnemyController sender)
  {
    _enemies.Remove(sender);
    Destroy(sender.gameObject);
  }

  void OnDestroy()
  {
    // Destroying the controller also destroys the shared parent along with the enemies under it.
    Destroy(_base);
  }

}
