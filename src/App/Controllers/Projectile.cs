/*
 * Drives a projectile that explodes either when its lifetime runs out or when its trigger touches
 * a racing object. OnUpdated checks the lifetime. OnTriggerEnter finds the RacingGameObject that
 * was hit and decides whether to raise AimReached, call PipeRacer.Fire, or just explode. Each of
 * these paths ends in the Boom coroutine, which destroys the GameObject after the boom animation.
 */
using System;
using System.Collections;
using Unity.Components.SoundsManager;
using UnityEngine;
using Random = UnityEngine.Random;

namespace App.Controllers
{
    public class Projectile : SinglePipeRacer
    {
        public const string SPAWNED_PROJECTILE_NAME = "projectile_spawned";
        public const string PROJECTILE_NAME = "projectile";

        public Unity.Components.Events.WeakEvent<RacingGameObject, Projectile> AimReached =
            new Unity.Components.Events.WeakEvent<RacingGameObject, Projectile>();


        /// <summary>
        /// Number of seconds after _startTime, compared against Time.time, before the projectile
        /// explodes with the alarm animation.
        /// </summary>
        public float LifeTime;
        private bool _isDead;

        /// <summary>
        /// Compared with the GetHashCode of a hit projectile's RacingObject. When they match, that
        /// hit is ignored and no explosion starts.
        /// </summary>
        public int ParentHashCode;

        public PipeRacer PipeRacer;


        protected override void OnUpdated()
        {
            // After expiry this starts a new Boom on every update that reaches it. Only the first
            // one runs, because it sets _isDead before its first yield.
            if (Time.time > _startTime + LifeTime)
                StartCoroutine(Boom(true));
        }

        private IEnumerator Boom(bool alarm, float time = 0f)
        {
            if (time > 0f) yield return new WaitForSeconds(time);

            // Checked after the optional delay, so a delayed call that arrives after an earlier
            // explosion does nothing.
            if (_isDead)
                yield break;

            _isMoving = false;
            _isDead = true;

            var anim = GetComponentInChildren<Animator>();
            if (alarm)
            {
                yield return StartCoroutine(anim.WaitForAnimation("protoBallAlarm"));
            }

            StartCoroutine(UnityUtils.MoveTransform(transform, transform.position + transform.up * 2.5f, .2f));

            Unity.Components.SoundsManager.Sound.Play3DUISoundRandom(SoundConfig.ProjectileCollision,
                transform.position);

            yield return StartCoroutine(anim.WaitForAnimation("protoBallBoom"));

            Destroy(gameObject);
        }


        private void OnTriggerEnter(Collider other)
        {
            if (other != null && other.gameObject != null)
            {
                var racingObject = other.gameObject.GetComponent<RacingGameObject>();
                RacingGameObject parentGameObject = null;
                // A RacingGameObject on the parent wins over one on the collider itself, so a hit
                // on a child collider counts for the whole object.
                if (other.transform.parent != null)
                {
                    parentGameObject = other.transform.parent.GetComponent<RacingGameObject>();
                }

                RacingGameObject racingObjectCandidate = null;
                if (parentGameObject != null)
                {
                    racingObjectCandidate = parentGameObject;
                }
                else if (racingObject != null)
                {
                    racingObjectCandidate = racingObject;
                }

                if (racingObjectCandidate != null)
                {
                    if (racingObjectCandidate.RacingObject.Type == Data.RacingObjectType.VirusShootableGates ||
                        racingObjectCandidate.RacingObject.Type == Data.RacingObjectType.VirusGates)
                    {
                        // The own collider is turned off before AimReached is raised, so no
                        // further trigger events reach this projectile.
                        var c = GetComponent<Collider>();
                        if (c != null) c.enabled = false;

                        AimReached.Invoke(racingObjectCandidate, this);

                        // The hit gate's collider and all of its mesh renderers are switched off.
                        // A gate's type is not Projectiles, so the else branch below still
                        // explodes this projectile.
                        other.enabled = false;
                        var renderers = other.GetComponentsInChildren<MeshRenderer>();
                        foreach (var r in renderers) r.enabled = false;
                    }

                    if (racingObjectCandidate.RacingObject.Type == Data.RacingObjectType.Projectiles)
                    {
                        // When a different projectile is hit, PipeRacer.Fire gets the hit
                        // collider, its RacingObject and this transform, and this projectile
                        // explodes after a 0.1 second delay.
                        if (ParentHashCode != racingObjectCandidate.RacingObject.GetHashCode())
                        {
                            PipeRacer.Fire(other, racingObjectCandidate.RacingObject, transform);
                            StartCoroutine(Boom(false, 0.1f));
                        }
                    }
                    else
                    {
                        StartCoroutine(Boom(false));
                    }
                }
            }
        }
    }
}
