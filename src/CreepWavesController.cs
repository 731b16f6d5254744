/*
 * Spawns waves of creeps along the spline of the assigned SplineWidget. Each time Timeout seconds
 * of real time pass, FixedUpdate instantiates CreepsPerWave copies of one prefab, parents them
 * under a shared root object and starts each with a CreepController. The prefab advances through
 * Creeps one entry per wave. Start removes the component when no spline is available.
 */
using UnityEngine;
using Utils.Splines;

public class CreepWavesController : MonoBehaviour {
    public float Timeout = 15;
    public int CreepsPerWave = 10;
    [Range(0, 100)]
    public float Speed = 10;
    [Range(0, 100)]
    public float Deviations = 3;
    public GameObject[] Creeps;

    public SplineWidget SplineWidget;
    private Spline _spline;
    private float _lastWaveTime;
    private int _counter;
    private GameObject _base;
    /// <summary>
    /// Lazily finds the scene object named __Creeps__ or creates it, so controllers can share one
    /// root.
    /// </summary>
    public GameObject Base
    {
        get
        {
            if(_base == null)
            {
                var name = "__Creeps__";
                _base = GameObject.Find(name);
                if(_base == null) _base = new GameObject(name);
            }
            return _base;
        }
    }

    private void Start()
    {
        if (SplineWidget != null) _spline = SplineWidget.Spline;
        if (_spline == null)
        {
            Unity.Components.Logs.Log.DataAssert("Unable to init creeps without sprite");
            Destroy(this);
        }
    }

    private void FixedUpdate()
    {
        // _lastWaveTime starts at 0, so the first wave appears once real time passes Timeout, e.g.
        // 15 s.
        if(Time.realtimeSinceStartup > _lastWaveTime + Timeout)
        {
            for (int i = 0; i < CreepsPerWave; i++)
            {
                // With 3 prefabs, wave 3 reuses Creeps[0]; an empty Creeps array makes the modulo
                // throw DivideByZeroException.
                var go = Object.Instantiate(Creeps[_counter % Creeps.Length]);
                var ctrl = go.AddComponent<CreepController>();
                go.transform.parent = Base.transform;
                ctrl.Init(_spline, Deviations, Speed);
            }
            _counter++;
            _lastWaveTime = Time.realtimeSinceStartup;
        }
    }

    private void OnDestroy()
    {
        // Destroying the controller also destroys the shared root and every creep under it.
        Destroy(_base);
    }
}
