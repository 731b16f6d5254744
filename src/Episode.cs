using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;

/// <summary>
/// A chained level segment. When something enters its trigger, which is created on this object if
/// none is assigned, it raises NextTriggered. If AutoSpawn is set, it then instantiates the next
/// Episode prefab at SpawnPoint's pose, or else the prefab's own pose, and optionally destroys
/// itself. SpawnNextEpisode can also be called directly; it returns the new instance or null when
/// there is no next episode.
/// </summary>
public class Episode : MonoBehaviour
{

    public BBTrigger LoadNextTrigger;
    public Transform SpawnPoint;
    public Episode NextEpisode;
    public bool AutoDestroy;
    public bool AutoSpawn = true;

    public event System.Action NextTriggered;

    private void Start()
    {
        if (LoadNextTrigger == null)
            LoadNextTrigger = Trigger.CreateTrigger<BBTrigger>(gameObject);
        // If no trigger could be made, no listeners are added and the episode never advances by
        // itself.
        if (LoadNextTrigger != null)
        {
            LoadNextTrigger.OnEnter.AddListener(OnLoadNextEnter);
            LoadNextTrigger.OnExit.AddListener(OnLoadNextExit);
        }
    }

    private void OnLoadNextEnter(Trigger t)
    {
        Log.Debug("load next triggered at '{0}'", name);
        if (NextTriggered != null)
            NextTriggered();
        if (AutoSpawn)
            SpawnNextEpisode();
    }

    protected void Init()
    { }

    public Episode SpawnNextEpisode()
    {
        if (NextEpisode != null)
        {
            Quaternion rot = NextEpisode.transform.rotation;
            Vector3 pos = NextEpisode.transform.position;

            if (SpawnPoint != null)
            {
                rot = SpawnPoint.transform.rotation;
                pos = SpawnPoint.transform.position;
            }

            // The new episode has no parent, so destroying this object below leaves it in place.
            Episode node = Instantiate(NextEpisode, pos, rot);
            node.Init();
            if (AutoDestroy)
                Destroy(gameObject);
            return node;
        }
        return null;
    }

    private void OnLoadNextExit(Trigger t)
    { }

    private void Update()
    { }

    private void OnDrawGizmos()
    {
        if (LoadNextTrigger != null)
        {
            Gizmos.color = Color.green;
            // Shows the trigger's world bounds in the editor.
            Gizmos.DrawWireCube(LoadNextTrigger.WorldCenter, LoadNextTrigger.WorldSize);
        }
    }
}
