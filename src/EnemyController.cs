/*
 * Asks its LevelController to create another enemy every SplitTimeout seconds of real time. It
 * asks the level to remove it when hit by an object whose name contains "Bullet", and destroys
 * that object. Init must supply the level before Update runs.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{

    public float SplitTimeout = 5f;
    public float T;
    public EnemyController Parent;

    private LevelController Level;
    private float _creationTime;

    public void Init(float creationTime, float t, LevelController level, EnemyController parent)
    {
        _creationTime = creationTime;
        Parent = parent;
        Level = level;
        T = t;

    }

    private void Update()
    {
        if (Time.realtimeSinceStartup > _creationTime + SplitTimeout)
        {
            Level.CreateEnemy(this);
            // Restarting the timer from now makes splits repeat every SplitTimeout seconds.
            _creationTime = Time.realtimeSinceStartup;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        foreach (ContactPoint contact in collision.contacts)
        {
            Debug.DrawRay(contact.point, contact.normal, Color.white);
            // Matching is by name substring; each matching contact calls RemoveEnemy, so one
            // collision with several contacts can call it more than once.
            if (contact.otherCollider.gameObject.name.Contains("Bullet"))
            {
                Level.RemoveEnemy(this);
                Destroy(contact.otherCollider.gameObject);
            }
        }
    }
}
