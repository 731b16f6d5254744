/*
 * Drives a player object along a spline pipe. Each frame it reads steering (keyboard axes, touch,
 * or head roll), advances the normalized position T by the current speed, and places the transform
 * at T and Angle around the pipe. Speed is AverageSpeed plus a bonus plus a delta, and a small
 * state machine manages the delta: it decays back to zero, holds after a pickup, or slows to a
 * stop near the end or on game over. Trigger hits at the front and misses at BackTrigger feed
 * ProcessObject and the RacingResult given to Init. When the virus is active, a chasing
 * SinglePipeRacer and its alert followers trail behind, and the time gap to the chaser becomes
 * Resources.Time; Init must run before Update, and Done fires once when the race ends.
 */
using System;
using UnityEngine;
using App.Models;
using App.Data;
using Unity.Components.Logs;
using Unity.Components.Scene;
using Utils.Splines.Pipes;
using System.Collections.Generic;
using Unity.Components.Events;
using Unity.Components.SoundsManager;
using Unity.Components.SoundsManager.Tools;
using App.Controllers.Racing;

namespace App.Controllers
{
    public class PipeRacer : ActiveComponent
    {
        /// <summary>
        /// None keeps the delta at zero, Averaging moves it toward zero, HoldOnValue freezes it
        /// until a hold time passes, and SlowDown moves it toward the value that makes GetSpeed
        /// zero; StartAveraging never leaves SlowDown.
        /// </summary>
        private enum SpeedState
        {
            None = 0,
            Averaging = 1,
            HoldOnValue = 2,
            SlowDown = 3
        }

        private const string FINISH_OBJECT = "Racing/finish";
        private const string PIPE_END_OBJECT = "Racing/pipeEnd";

        /// <summary>
        /// Speed at or below this counts as stopped, which ends the race once a slowdown is
        /// running.
        /// </summary>
        private float STOP_SPEED = 0.00001f;

        [NonSerialized, HideInInspector]
        public RacingGenerationParams GenerationParams;
        [NonSerialized, HideInInspector]
        public RacingParams DynamicParams;
        public RemoteTrigger BackTrigger;
        public Pipe Pipe;
        public Transform Head;

        [Tooltip("Кривая (от 0 до 1 по горизонтальной оси) контролирующая силу поворота")]
        public AnimationCurve ViewControlImpact;
        [Tooltip("Диапазоны углов x и н (от -значение до +значение) в которых можно поворачивать головой")]
        public Vector2 ViewControlActiveZone = Vector2.zero;
        [Tooltip("Минимальный угол поворота при котором начинается осуществляться поворот. Не может быть меньше 0")]
        [Range(0f, 180f)]
        public float ViewControlMinAngle = 12f;
        [Tooltip("Максимальный угол поворота при котором перестается увеличиваться скорость поворота. Не может быть больше 180")]
        [Range(0f, 180f)]
        public float ViewControlMaxAngle = 70f;

        public float InputControlSense = 0.25f;
        public float Angle;
        /// <summary>
        /// Distance from the pipe axis used to place the racer and any projectiles it fires;
        /// GetRadius returns it unchanged.
        /// </summary>
        public float Radius = 2f;

        [Tooltip("Кривая скейла времени (1 - время идет нормально, 0 - время стоит) для режима стрельбы (SlowMotion)")]
        public AnimationCurve TimeScaleForShootTime;
        private float _shootTime;
        private bool _isShootTime;

        public CachedSpline CachedSpline { get { return Pipe.Spline; } }
        public WeakEvent Done = new WeakEvent();
        /// <summary>
        /// Returns 0 when no chaser was created, that is, when the virus is inactive.
        /// </summary>
        public float FailT { get { return _fail != null ? _fail.T : 0f; } }
        public bool IsPaused { get; set; }
        /// <summary>
        /// Stays 1 here; the finish marker sits at EndT minus half the end zone.
        /// </summary>
        public float EndT { get { return _endT; } }

        /// <summary>
        /// Normalized progress along the spline, from 0 at the start to 1 at the end; Update
        /// advances it by distance divided by spline length.
        /// </summary>
        [Range(0f, 1f)]
        public float T;

        /// <summary>
        /// One frame at 60 fps. Rotation deltas are scaled by frameTime / ETHALON_TIME, so
        /// RotationSpeed means degrees per 60 fps frame; at 30 fps (dt ≈ 0.0333) the factor is 2.
        /// </summary>
        private const float ETHALON_TIME = 0.016666668f;

        private Quaternion _rotation;
        private Vector3 _position;

        private bool _criticalZoneTouched;
        private SinglePipeRacer _fail;

        private IAudioSourceController _engineSound;
        public float AngleChangeForSound = 50f;
        public float TimeAngleChangeForSound = 3f;
        /// <summary>
        /// Total absolute steering and the steering time since steering last stopped; both drive
        /// the slide sound in Update.
        /// </summary>
        private float _angleChange;
        private float _angleChangeTime;

        private bool _isMoving;
        private bool _isGameOver;

        /// <summary>
        /// Set by OnRaceDone so Done is raised only once and UpdateTime stops overwriting the final
        /// time.
        /// </summary>
        private bool _wasDone;
        private SpeedState _state;
        private float _speedBonus;
        /// <summary>
        /// Chaser base speed, fixed in SetupFailObjects. It is also the divisor in GetOutrun, so
        /// every gap is measured in seconds at this speed.
        /// </summary>
        private float _normalFailSpeed;
        /// <summary>
        /// Extra chaser speed while in the retard zone, zero otherwise; the safe-zone branch reads
        /// the value left from the previous frame.
        /// </summary>
        private float _normalFailSpeedBonus;
        private bool _alertsStarted;
        private float _endT = 1f;
        /// <summary>
        /// Offset added to AverageSpeed + _speedBonus. ClampSpeedDelta keeps the resulting speed
        /// between 0 and MaxSpeed.
        /// </summary>
        private float _speedDelta;
        private float _holdOnStartTime;
        private float _holdOnLength;
        private bool _failIsInRetardZone;

        /// <summary>
        /// Slowdown parameters: the total amount of delta to remove, the seconds over which to
        /// remove it, and the delta value to reach.
        /// </summary>
        private float _slowDownPDistance;
        private float _slowDownTime;
        private float _slowDownTarget;

        private RacingResult _result;
        private int _initialFailsCount;

        /// <summary>
        /// Alert followers that move in lockstep with the chaser at fixed time offsets ahead of it.
        /// </summary>
        private List<SinglePipeRacer> _failAlerts = new List<SinglePipeRacer>();
        private bool _failIsActive = true;
        /// <summary>
        /// Objects already hit or already missed, so the back trigger never counts a miss for an
        /// object handled before.
        /// </summary>
        private HashSet<RacingGameObject> _colliders = new HashSet<RacingGameObject>();

        public bool IsMoving { get { return _isMoving; } }

        private RacingContainer _container;
        /// <summary>
        /// Streaming window over the T-sorted container objects: the index of the last one passed,
        /// the T that triggers the next shift, and how many objects stay active at once.
        /// </summary>
        private int _lastPassedObject = -1;
        private float _nextPipeObjectT;
        private List<PipeObject> _pipeObjects;
        private int _openObjectsCount = 4;

        [Range(-360f, 360f)]
        public float DebugViewControlAngle;

        public bool DebugInfo = true;

        private bool IsViewControlEnabled { get { return _model.PersistentModel.IsViewControlEnabled; } }

        /// <summary>
        /// Index 0 is the prefab for the main chaser. Alert i uses index i + 1, and any index past
        /// the end falls back to the last entry.
        /// </summary>
        private string[] FAIL_OBJECTS = new string[]
        {
            "Racing/virusWaveFull",
            "Racing/virusWaveFull",
            "Racing/virusWaveMid",
            "Racing/virusWaveLight"
        };

        public int _radiusState;
        private float _failTBonus = 0f;
        private float _failTBonusAveragingTimeScale = 0.5f;
        /// <summary>
        /// Launch sounds play at most once every 0.5 s, whatever the number of projectiles.
        /// </summary>
        private float _lastProjectileSoundTime;

        /// <summary>
        /// Self-boot path when nothing external has initialized the component. It takes the params
        /// and Pipe from the scene, builds a fresh Model and ViewModel, and passes a result with
        /// 1000 s of time and a 1000 s starting outrun and no container, so no object streaming
        /// happens.
        /// </summary>
        public void Start()
        {
            if (!IsGeneralInited)
            {
                if (GenerationParams == null)
                {
                    GenerationParams = Scene.Find<RacingGenerationParamsHolder>().Params;
                }
                if (DynamicParams == null)
                {
                    DynamicParams = Scene.Find<RacingGenerationParamsHolder>().DynamicParams;
                }
                if(Pipe == null)
                {
                    Pipe = Scene.Find<Pipe>();
                }
                var result = new RacingResult() { Resources = new App.Models.Resources() { Time = 1000f }, StartOutrunTime = 1000f };
                _model = new Model();
                if (_viewModel == null)
                {                    
                    _viewModel = new ViewModel();
                }

                Init(Pipe, GenerationParams, DynamicParams, ref result, null);
                StartMoving();
            }
        }

        /// <summary>
        /// Order matters: the container is streamed first; _result, the virus flag and the speed
        /// bonus are set next, because the chaser setup reads them; the racer is then placed at T =
        /// 0 before the finish markers and engine sound are created.
        /// </summary>
        public void Init(Pipe pipe, RacingGenerationParams p, RacingParams dynParams, ref RacingResult result, RacingContainer container)
        {
            Pipe = pipe;
            DynamicParams = dynParams;
            GenerationParams = p;
            Head = OVRSwitcher.GetHead();
            _container = container;

            InitContainer();

            _result = result;

            _failIsActive = Logic.IsVirusActiveInRacing(_model);
            // A critical previous race starts this one with one fail already counted, which brings
            // the end of the safe zone (SafeFailuresCount) one fail closer.
            _initialFailsCount = (dynParams.LastRacingWasCritical ? 1 : 0);
            _result.FailsCount = _initialFailsCount;
            _speedBonus = Logic.GetAverageSpeedBonus(_model);

            // Objects that pass the back trigger without being hit arrive here and are counted as
            // misses.
            BackTrigger.OnTriggerEntered += OnBackTriggerEnter;

            T = 0f;

            // Without the virus, _fail stays null; UpdateFailObjects and UpdateTime then skip it,
            // and Resources.Time keeps its incoming value.
            if (_failIsActive)
            {
                SetupFailObjects();
            }

            PipeObject.CalculateTransform(
                CachedSpline,
                T,
                Angle,
                GetRadius(),
                out _position,
                out _rotation
            );

            SetupFinishObject();

            transform.position = _position;
            transform.rotation = _rotation;

            // Starts the engine loop and sets its pitch to the zero-speed value of 0.5.
            _engineSound = Sound.PlayUILoop("UI/InCell_Engine");
            UpdateEngineSound(0f);

            base.Init();
        }

        /// <summary>
        /// k is speed divided by MaxSpeed, and pitch is 0.5 + 1.5k: 0.5 at rest, 1.25 at half
        /// speed, 2.0 at maximum. After 6 s of race time the loop fades out over 3 s and is
        /// dropped, so later calls return at once.
        /// </summary>
        private void UpdateEngineSound(float k)
        {
            if (_engineSound == null || _engineSound.Player == null)
                return;

            if (_result.Realtime > 6f)
            {
                _engineSound.Stop(false, 3f);
                _engineSound = null;
            }
            else
            {
                _engineSound.Player.pitch = 0.5f + 1.5f * k;
            }
        }

        /// <summary>
        /// Sets the delta so the initial speed is StartSpeed + _speedBonus, and averaging then
        /// eases it back. Example: StartSpeed 30 and AverageSpeed 20 give a delta of 10, which
        /// decays toward a speed of 20 + bonus.
        /// </summary>
        public void StartMoving()
        {
            _speedDelta = GenerationParams.StartSpeed - GenerationParams.AverageSpeed;

            T = 0f;
            _isMoving = true;

            StartAveraging();
        }

        private float GetRadius()
        {
            return Radius;
        }

        /// <summary>
        /// Maps Unity's 0..360 Euler angles to signed ones. FloorToInt(v / 180) is 0 below 180 and
        /// 1 from 180 up, and Clamp01 caps 360 at 1. So 350 becomes -10, 30 stays 30, and 360
        /// becomes 0.
        /// </summary>
        private Vector3 GetZeroBasedEuler(Vector3 original)
        {
            float x = original.x - 360 * Mathf.Clamp01(Mathf.FloorToInt(original.x / 180));
            float y = original.y - 360 * Mathf.Clamp01(Mathf.FloorToInt(original.y / 180));
            float z = original.z - 360 * Mathf.Clamp01(Mathf.FloorToInt(original.z / 180));

            return new Vector3(x, y, z);
        }

        /// <summary>
        /// Takes the first non-zero source in order: Horizontal axis, numpad axis, touch. Example:
        /// a = 1, sense 0.25, RotationSpeed 4 at 60 fps adds 1 to Angle.
        /// </summary>
        private void ReadInput(float time)
        {
            var a = Input.GetAxis("Horizontal");
            if(a == 0f)
            {
                a = Input.GetAxis("Horizontal_Numpad");
            }
            if (a == 0f)
            {
                a = InputController.GetTouchInput();
            }

            float deltaAngle = a * InputControlSense * GenerationParams.RotationSpeed * (time / ETHALON_TIME);

            Angle += deltaAngle;

            // Head roll steers only when the view control setting is on, no manual input moved the
            // angle this frame, and a head transform exists.
            if (IsViewControlEnabled && deltaAngle == 0 && Head != null)
            {
                var euler = Head.transform.localRotation.eulerAngles;

                euler = GetZeroBasedEuler(euler);

                // A zero zone means no limit. Otherwise the head's pitch (x) and yaw (y) must both
                // be within the zone for roll to count.
                var inZone = ViewControlActiveZone == Vector2.zero
                    || (Mathf.Abs(euler.x) <= ViewControlActiveZone.x && Mathf.Abs(euler.y) <= ViewControlActiveZone.y);

                float zAngle = Mathf.Abs(euler.z);

                // Roll below MinAngle is a dead zone, and roll above MaxAngle is capped. Example:
                // min 12, max 70 and roll 41 give k = 29 / 58 = 0.5 before the curve. Positive
                // roll decreases Angle.
                if (inZone == true && zAngle >= ViewControlMinAngle)
                {
                    zAngle = Mathf.Min(zAngle, ViewControlMaxAngle);
                    int sign = euler.z > 0 ? 1 : -1;
                    float k = (zAngle - ViewControlMinAngle) / (ViewControlMaxAngle - ViewControlMinAngle);
                    k = InputControlSense * ViewControlImpact.Evaluate(k);

                    Angle -= sign * k * GenerationParams.RotationSpeed * (time / ETHALON_TIME);
                }
            }
        }

        #region EVENTS

        /// <summary>
        /// Called when the racer touches a Projectiles object. It hides that object's collider and
        /// meshes and launches a self-driven projectile on the same pipe, at the object's own angle
        /// when it has a PipeObject and at the racer's angle otherwise.
        /// </summary>
        public void Fire(Collider collider, RacingObject robj, Transform trigger)
        {
            collider.enabled = false;

            foreach (var mesh in collider.GetComponentsInChildren<MeshRenderer>())
            {
                mesh.enabled = false;
            }

            var projectileGo = SceneFactory.InstantiateOrPrimitive("Racing/projectile");
            projectileGo.name = Projectile.SPAWNED_PROJECTILE_NAME;
            var projectile = Scene.GetOrCreate<Projectile>(projectileGo);
            projectile.ParentHashCode = robj.GetHashCode();
            projectile.Pipe = this.Pipe;
            projectile.Radius = Radius;
            projectile.Angle = Angle;
            var pipeObject = collider.GetComponent<PipeObject>();
            if (pipeObject != null)
            {
                projectile.Angle = pipeObject.Angle;
            }
            if ((Time.time - _lastProjectileSoundTime) > 0.5f)
            {
                Sound.Play3DUISoundRandom(SoundConfig.ProjectileLaunch, trigger.position);
                _lastProjectileSoundTime = Time.time;
            }

            //rotation
            var dir = (collider.bounds.center - trigger.position);
            dir = Vector3.ProjectOnPlane(dir, trigger.up).normalized;

            var angle = Vector3.Angle(trigger.forward, dir);
            var cross = Vector3.Cross(trigger.forward, dir);
            var sign = cross.y > 0 ? 1 : -1;

            projectile.RotationSpeed = sign * angle / GenerationParams.ProjectileAngleDecrease;

            projectile.Speed = GetSpeed() + GenerationParams.ProjectileSpeedAdd;
            // Starts the projectile ahead of the object by the distance it covers in 0.1 s, in
            // normalized units. Example: speed 50 on a 1000-long spline adds 0.005.
            projectile.T = robj.T + 0.1f * projectile.Speed / Pipe.Spline.Length;
            projectile.LifeTime = GenerationParams.ProjectileLifetime;
            projectile.IsSelfDriven = true;
            projectile.PipeRacer = this;
            projectile.StartMoving();
        }
        #endregion

        /// <summary>
        /// Per-frame order: input and slide sound, race time, chaser, speed, advance T and stream
        /// objects, end checks, transform, time resource, game over. Motion uses smoothDeltaTime,
        /// while Realtime uses deltaTime.
        /// </summary>
        private void Update()
        {
            if (IsPaused == true)
            {
                return;
            }

            if (_isMoving)
            {
                float dtime = Time.smoothDeltaTime;
                float oldAngle = Angle;
                ReadInput(dtime);

                if (Angle != oldAngle)
                {
                    _angleChange += Mathf.Abs(oldAngle - Angle);
                    _angleChangeTime += dtime;

                    // After the sound plays, the time is pushed past the window. It keeps growing
                    // while steering continues, so the slide sound cannot replay until a frame
                    // without steering resets both counters.
                    if (_angleChange >= AngleChangeForSound && _angleChangeTime <= TimeAngleChangeForSound)
                    {
                        Sound.PlayUIRandom(SoundConfig.RacingSlide);
                        _angleChangeTime = TimeAngleChangeForSound + 1;
                        _angleChange = 0f;
                    }
                }
                else
                {
                    _angleChangeTime = 0f;
                    _angleChange = 0f;
                }

                _result.Realtime += Time.deltaTime;

                UpdateFailObjects(dtime);
                UpdateSpeed(dtime);

                var speed = GetSpeed();
                if (speed != 0f)
                {
                    // Example: speed 20 on a 2000-long spline with dt 0.02 advances T by 0.0002.
                    T += dtime * speed / CachedSpline.Length;
                    TryShiftPipeObject();
                }

                if (T >= 1f)
                {
                    OnRaceDone();
                }

                // T has entered the end zone, which is the last half of EndZoneLength. The
                // slowdown is timed to reach zero over that remaining distance, and the race ends
                // once speed reaches STOP_SPEED.
                if (1f - T < GetEndT())
                {
                    StartSlowDown(0f);

                    if (speed <= STOP_SPEED)
                    {
                        OnRaceDone();
                    }
                }

                PipeObject.CalculateTransform(
                    CachedSpline,
                    T,
                    Angle,
                    GetRadius(),
                    out _position,
                    out _rotation
                );

                transform.position = _position;
                transform.rotation = _rotation;

                // Refreshes Resources.Time from the current gap before it is tested against zero
                // below.
                UpdateTime();

                // Once set, game over persists. The racer slows to a stop over 3 s and then
                // finishes; if an end-zone slowdown is already running, that slowdown continues
                // instead.
                if (_result.Resources.Time <= 0f || _isGameOver)
                {
                    _isGameOver = true;
                    StartSlowDown(3f);

                    if (speed <= STOP_SPEED)
                    {
                        OnRaceDone();
                    }
                }
            }
        }

        /// <summary>
        /// UpdateTime runs before _wasDone is set, so the final gap is recorded; afterwards the
        /// time is frozen.
        /// </summary>
        private void OnRaceDone()
        {
            if (_wasDone) return;
            UpdateTime();
            _wasDone = true;
            Done.Invoke();
        }

        private void OnDestroy()
        {
            if (_engineSound != null && _engineSound.Player != null)
            {
                _engineSound.Stop(true, 0.8f);
            }
        }

        /// <summary>
        /// Half the end-zone length in normalized units. Example: EndZoneLength 100 on a 2000-long
        /// spline gives 0.025.
        /// </summary>
        public float GetEndT()
        {
            return GenerationParams.EndZoneLength / 2f / CachedSpline.Length;
        }

        /// <summary>
        /// Runs only when not already in SlowDown. The target is -(AverageSpeed + bonus), which
        /// makes GetSpeed zero, and the distance is the current speed, so UpdateSpeed decelerates
        /// linearly. Example: speed 25 over 3 s loses about 8.33 per second. With time &lt;= 0, the
        /// duration is the end-zone distance divided by the current speed.
        /// </summary>
        private void StartSlowDown(float time)
        {
            if (_state != SpeedState.SlowDown)
            {
                Sound.PlayUI(SoundConfig.ArrivingToOrgannelle);

                if (time <= 0)
                {
                    time = GetEndT();
                    _slowDownTime = time * CachedSpline.Length / GetSpeed();
                }
                else
                {
                    _slowDownTime = time;
                }

                float target = (GetSpeed() - _speedDelta) * -1f;

                _slowDownPDistance = Mathf.Abs(_speedDelta - target);

                _slowDownTarget = target;

                _state = SpeedState.SlowDown;
            }
        }

        private void StartAveraging()
        {
            if (_state != SpeedState.SlowDown)
            {
                _state = SpeedState.Averaging;
            }
        }

        /// <summary>
        /// Gate contact first asks TryToHandleCollisionWithShield. When that returns true, the gate
        /// has no speed effect, and fails are counted only if IncreaseFailsPaidByFinalShield is
        /// set. Otherwise the speed change is capped at zero, so the discount cannot turn a penalty
        /// into a gain.
        /// </summary>
        private void ProcessObject(RacingObjectType type)
        {
            var changedType = RacingObjectType.None;
            var speedD = 0f;

            if (type == RacingObjectType.VirusGates || type == RacingObjectType.VirusShootableGates)
            { 
                bool isHit = Logic.TryToHandleCollisionWithShield(_model, DynamicParams);

                if (!isHit)
                {
                    changedType = type;
                    speedD = Mathf.Min(0, GenerationParams.ObstacleSpeedDelta + Logic.GetObstacleDecreaseDiscount(_model));
                    Sound.PlayUIRandom(SoundConfig.Obstacle);
                }

                if (!isHit || (isHit && GenerationParams.IncreaseFailsPaidByFinalShield))
                {
                    ++_result.FailsCount;
                    ++_result.ObstacleHitCount;
                }

                _viewModel.AssistantEvent.Invoke(AssistantEvent.Obstacle);
            }
            else if (type == RacingObjectType.SpeedBonus)
            {
                changedType = type;
                speedD = GenerationParams.SpeedBonusDelta;
                Sound.PlayUIRandom(SoundConfig.Speed);
            }
            else if (type == RacingObjectType.LinearBonus || type == RacingObjectType.RadialBonus)
            {
                // A point bonus changes speed only when the model grants a positive increase, but
                // it always gives feedback, counts toward BonusesGathered and plays its sound.
                float d = Logic.GetSpeedIncreaseOnPoints(_model);
                if (d > 0f)
                {
                    changedType = type;
                    speedD = d;
                }
                _viewModel.FeedbackRequest.Invoke(ScreenFeedback.Neutral);
                ++_result.BonusesGathered;
                Sound.PlayUIRandom(SoundConfig.Bonus);
            }

            // Any accepted change restarts a hold. The hold length depends on the sign of the
            // total delta after the change, not on this change alone: below zero uses
            // HoldOnTimeOnDecrease, a positive delta from a point bonus uses its own time, and all
            // other cases use HoldOnTimeOnIncrease.
            if (changedType != RacingObjectType.None)
            {
                if (speedD != 0f)
                {
                    _viewModel.FeedbackRequest.Invoke(speedD > 0f ? ScreenFeedback.Good : ScreenFeedback.Bad);
                }

                _speedDelta += speedD;
                ClampSpeedDelta();

                if (Mathf.Abs(GetSpeed() - GenerationParams.MaxSpeed) < 1f)
                {
                    _viewModel.AssistantEvent.Invoke(AssistantEvent.MaximumSpeed);
                }

                _holdOnStartTime = _result.Realtime;
                _holdOnLength = GenerationParams.HoldOnTimeOnIncrease;

                if (_speedDelta < 0f)
                {
                    _holdOnLength = GenerationParams.HoldOnTimeOnDecrease;
                }
                else if (_speedDelta > 0f)
                {
                    if (type == RacingObjectType.LinearBonus || type == RacingObjectType.RadialBonus)
                    {
                        _holdOnLength = GenerationParams.HoldOnTimeOnIncreaseByPointsBonus;
                    }
                }

                // This sets HoldOnValue directly, without the SlowDown guard that StartAveraging
                // has.
                _state = SpeedState.HoldOnValue;
            }
        }

        private float GetSpeed()
        {
            return GenerationParams.AverageSpeed + _speedBonus + _speedDelta;
        }

        /// <summary>
        /// Keeps GetSpeed within [0, MaxSpeed]. Example: average 20, bonus 2 and max 40 give a
        /// delta range of [-22, 18].
        /// </summary>
        private void ClampSpeedDelta()
        {
            _speedDelta = Mathf.Clamp(
                _speedDelta,
                -(GenerationParams.AverageSpeed + _speedBonus),
                GenerationParams.MaxSpeed - (GenerationParams.AverageSpeed + _speedBonus));
        }

        private void UpdateSpeed(float time)
        {
            if (_state == SpeedState.None)
            {
                _speedDelta = 0f;
            }
            else if (_state == SpeedState.Averaging)
            {
                ClampSpeedDelta();

                // The increase rate applies when the delta is at or below zero, so speed is rising
                // back to normal; the decrease rate applies when the delta is positive. Example:
                // delta 10 at 5 per second with dt 0.1 becomes 9.5.
                var averagingSpeed = GenerationParams.AveragingChangePerSecondOnIncrease;
                if (_speedDelta > 0f)
                {
                    averagingSpeed = GenerationParams.AveragingChangePerSecondOnDecrease;
                }

                _speedDelta = Mathf.MoveTowards(_speedDelta, 0f, time * averagingSpeed);

                // MoveTowards lands exactly on 0, so this equality test does fire, and the state
                // then becomes None.
                if (_speedDelta == 0f)
                {
                    _state = SpeedState.None;
                }
            }
            else if (_state == SpeedState.HoldOnValue)
            {
                // Hold time is measured on the race clock, which is set in ProcessObject from
                // _result.Realtime.
                if (_result.Realtime - _holdOnStartTime >= _holdOnLength)
                {
                    StartAveraging();
                }
            }
            else if (_state == SpeedState.SlowDown)
            {
                _speedDelta = Mathf.MoveTowards(_speedDelta, _slowDownTarget, _slowDownPDistance * time / _slowDownTime);
            }

            UpdateEngineSound(GetSpeed() / GenerationParams.MaxSpeed);
        }

        /// <summary>
        /// Handles objects reaching the back trigger. The parent's RacingGameObject takes
        /// precedence over the collider's own. The collider is disabled, and objects already in
        /// _colliders, whether hit or missed earlier, are not counted again.
        /// </summary>
        private void OnBackTriggerEnter(Collider other)
        {
            if (other != null && other.gameObject != null)
            {
                RacingGameObject controller = other.gameObject.GetComponent<RacingGameObject>();
                RacingGameObject parentController = null;
                if (other.transform.parent != null)
                {
                    parentController = other.transform.parent.GetComponent<RacingGameObject>();
                }

                if (parentController != null || controller != null)
                {
                    other.enabled = false;
                }

                if (parentController != null && !_colliders.Contains(parentController))
                {
                    HandleMiss(parentController);
                    _colliders.TryAdd(parentController);
                }
                else if (controller != null && !_colliders.Contains(controller))
                {
                    HandleMiss(controller);
                    _colliders.TryAdd(controller);
                }
            }
        }

        /// <summary>
        /// Handles front contact with the same parent-first lookup. Projectile pickups fire and are
        /// not added to _colliders; every other object is processed as a collision.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other != null && other.gameObject != null)
            {
                RacingGameObject controller = other.gameObject.GetComponent<RacingGameObject>();
                RacingGameObject parentController = null;
                if (other.transform.parent != null)
                {
                    parentController = other.transform.parent.GetComponent<RacingGameObject>();
                }

                RacingGameObject activeController = parentController;
                if (activeController == null)
                    activeController = controller;

                if (activeController != null)
                {
                    other.enabled = false;

                    if (activeController.RacingObject.Type == RacingObjectType.Projectiles)
                    {
                        Fire(other, activeController.RacingObject, transform);
                    }
                    else
                    {
                        HandleCollision(activeController);
                        _colliders.TryAdd(activeController);
                    }
                }
            }
        }

        /// <summary>
        /// Ignored after game over or for inactive objects. Only a missed SpeedBonus counts a fail;
        /// a missed gate only plays a sound, because gates are penalized on contact.
        /// </summary>
        private void HandleMiss(RacingGameObject other)
        {
            if (_isGameOver)
            {
                return;
            }

            if (!other.Active)
            {
                return;
            }
            else
            {
                // A LinearBonus stays Active, so later colliders that belong to it still score.
                if (other.RacingObject.Type != RacingObjectType.LinearBonus)
                {
                    other.Active = false;
                }
            }

            if (other.RacingObject.Type == RacingObjectType.SpeedBonus)
            {
                _result.FailsCount++;
                ++_result.SpeedMissCount;

                Sound.PlayUI(SoundConfig.SpeedBack);
            }
            else if (other.RacingObject.Type == RacingObjectType.VirusGates
                || other.RacingObject.Type == RacingObjectType.VirusShootableGates)
            {
                Sound.PlayUI(SoundConfig.ObstacleBack);
            }
        }

        /// <summary>
        /// Applies the same game-over and Active guards as HandleMiss, then changes speed and adds
        /// points.
        /// </summary>
        private void HandleCollision(RacingGameObject other)
        {
            if (_isGameOver)
            {
                return;
            }

            if (!other.Active)
            {
                return;
            }
            else
            {
                if (other.RacingObject.Type != RacingObjectType.LinearBonus)
                {
                    other.Active = false;
                }
            }

            ProcessObject(other.RacingObject.Type);
            AddPoints(other);
        }

        private void AddPoints(RacingGameObject obj)
        {
            var type = obj.RacingObject.Type;

            if (type == RacingObjectType.RadialBonus)
            {
                _result.Resources.Points += GenerationParams.PointsPerObjectRadial;
            }
            else if (type == RacingObjectType.LinearBonus)
            {
                _result.Resources.Points += GenerationParams.PointsPerObjectLinear;
            }
        }

        private float GetScore()
        {
            float normalTime = CachedSpline.Length / GenerationParams.AverageSpeed;
            return _result.Realtime / normalTime;
        }

        private float GetInitialOutrunTime()
        {
            return _result.StartOutrunTime;
        }

        /// <summary>
        /// Game over forces Resources.Time to zero. Otherwise, with a chaser and before the race is
        /// done, the time becomes the current gap in seconds; with no chaser it is left as passed
        /// in.
        /// </summary>
        private float UpdateTime()
        {
            if (_isGameOver)
            {
                _result.Resources.Time = 0f;
            }
            else
            {
                if (_failIsActive && !_wasDone)
                {
                    _result.Resources.Time = GetOutrun(T, _fail.T);
                }
            }

            return _result.Resources.Time;
        }

        /// <summary>
        /// The seconds the chaser needs at normal speed to close the gap. Example: T 0.5, chaser T
        /// 0.4, length 2000 and speed 20 give 200 / 20 = 10 s.
        /// </summary>
        private float GetOutrun(float T1, float T2)
        {
            return (T1 - T2) * CachedSpline.Length / _normalFailSpeed;
        }

        private void SetupFinishObject()
        {
            var go = SceneFactory.InstantiateOrPrimitive(FINISH_OBJECT);
            var obj = Scene.GetOrCreate<PipeObject>(go);
            obj.Pipe = Pipe;
            // The finish marker sits exactly where the end-zone slowdown begins (T = 1 - GetEndT).
            obj.T = _endT - GetEndT();
            obj.UpdateTransform();
            go.transform.parent = Pipe.transform;

            var go2 = SceneFactory.InstantiateOrPrimitive(PIPE_END_OBJECT);
            var obj2 = Scene.GetOrCreate<PipeObject>(go2);
            obj2.Pipe = Pipe;
            // The pipe-end marker sits on the axis at T = 1. Both markers are parented to the
            // pipe.
            obj2.RadiusMultiplier = 0;
            obj2.T = 1f;
            obj2.UpdateTransform();
            go2.transform.parent = Pipe.transform;
        }

        private void SetupFailObjects()
        {
            var camTransform = Camera.main.transform;
            var failGo = SceneFactory.InstantiateOrPrimitive(FAIL_OBJECTS[0]);
            // Spawns the chaser 1000 units behind the camera, out of view, until it is first
            // positioned on the pipe.
            failGo.transform.position = camTransform.position + camTransform.forward * -1000f;
            _fail = Scene.GetOrCreate<SinglePipeRacer>(failGo);
            _normalFailSpeed = GetFailNormalSpeed();
            _fail.Pipe = Pipe;
            _fail.Speed = _normalFailSpeed;
            _fail.Radius = 0f;
            _fail.Angle = Angle;
            _fail.name = "fail";
            // A negative T chosen so that GetOutrun(0, T) equals StartOutrunTime. Example: speed
            // 20, outrun 10 s and length 2000 give T = -0.1.
            _fail.T = -1f * _normalFailSpeed * GetInitialOutrunTime() / CachedSpline.Length;

            _viewModel.RacingFailAlertsOutruns = new float[GenerationParams.FailAlertsCount];
            for (int i = 0; i < GenerationParams.FailAlertsCount; i++)
            {
                string failObject;
                if (i + 1 >= FAIL_OBJECTS.Length)
                {
                    failObject = FAIL_OBJECTS[FAIL_OBJECTS.Length - 1];
                }
                else
                {
                    failObject = FAIL_OBJECTS[i + 1];
                }
                failGo = SceneFactory.InstantiateOrPrimitive(failObject);
                var alert = Scene.GetOrCreate<SinglePipeRacer>(failGo);
                alert.Pipe = Pipe;
                alert.Radius = 0;
                alert.Angle = Angle;

                // Alert i sits FailAlertOffsetTime * (i + 1) seconds ahead of the chaser, and the
                // same offsets go to the view model.
                var outrunTime = GenerationParams.FailAlertOffsetTime * (i + 1);
                _viewModel.RacingFailAlertsOutruns[i] = outrunTime;
                var outrunT = _normalFailSpeed * outrunTime / CachedSpline.Length;

                alert.name = "fail_alert" + outrunTime;
                alert.Speed = _normalFailSpeed;

                alert.T = _fail.T + outrunT;
                alert.UpdateTransform();
                _failAlerts.Add(alert);
            }
        }

        private float GetFailNormalSpeed()
        {
            return Logic.GetFailObjectSpeed(DynamicParams, GenerationParams);
        }

        /// <summary>
        /// Negative speeds are raised to 0. The chaser and all alerts always share one speed, so
        /// their spacing holds.
        /// </summary>
        private void SetFailSpeed(float speed)
        {
            var s = Mathf.Max(speed, 0f);
            if (_fail.Speed != s)
            {
                _fail.Speed = s;
                foreach (var fail in _failAlerts)
                {
                    fail.Speed = s;
                }
            }
        }

        private void TryToStartAlerts()
        {
            if (!_alertsStarted)
            {
                foreach (var alert in _failAlerts)
                {
                    alert.StartMoving();
                }
                _alertsStarted = true;
            }

        }

        /// <summary>
        /// During an end-zone slowdown that is not a game over, the chaser stops and the gap cannot
        /// close while the player finishes. Before FailObjectOffsetTime, the chaser is pinned at
        /// its start T; after that, it and the alerts start moving.
        /// </summary>
        private void UpdateFailObjects(float time)
        {
            if (!_failIsActive)
            {
                return;
            }

            if (!_isGameOver && _state == SpeedState.SlowDown)
            {
                SetFailSpeed(0f);
                return;
            }

            if (!_fail.IsMoving)
            {
                if (_result.Realtime < GenerationParams.FailObjectOffsetTime)
                {
                    _fail.T = -1f * _normalFailSpeed * GetInitialOutrunTime() / CachedSpline.Length;
                }
                else
                {
                    _fail.StartMoving();
                    Log.Debug("racing: fail start at {0}", _result.Realtime);
                    TryToStartAlerts();
                }
            }
            else
            {
                float remainingOutrunTime = GetOutrun(T, _fail.T);
                bool isSafeZone = _result.FailsCount < GenerationParams.SafeFailuresCount;

                // The retard zone uses hysteresis: it is entered when the gap reaches
                // MaxOutrunForRetardZone (if that is non-zero) and left only when the gap falls to
                // MinOutrunForRetardZone.
                if (!_failIsInRetardZone)
                {
                    //Стартует если Макс аутран не 0 и текущий аутран больше макс
                    _failIsInRetardZone = GenerationParams.MaxOutrunForRetardZone != 0
                        && remainingOutrunTime >= GenerationParams.MaxOutrunForRetardZone;
                }
                else
                {
                    //Заканчивается если текущий аутран меньше или равен минимальному
                    if (remainingOutrunTime <= GenerationParams.MinOutrunForRetardZone)
                    {
                        _failIsInRetardZone = false;
                    }
                }

                var playerSpeed = GetSpeed();

                // While fails are below SafeFailuresCount and the gap is under SafeDistance, the
                // chaser is capped at the player's speed, so the gap cannot shrink.
                if (isSafeZone && remainingOutrunTime < GenerationParams.SafeDistance)
                {
                    if (!_criticalZoneTouched)
                    {
                        _result.CriticalZoneTouched = true;
                    }

                    _criticalZoneTouched = true;
                    SetFailSpeed(Mathf.Min(playerSpeed, _normalFailSpeed + _normalFailSpeedBonus));
                }
                else
                {
                    if (_failIsInRetardZone)
                    {
                        _normalFailSpeedBonus = GenerationParams.SpeedDecreaseInRetardZone;
                    }
                    else
                    {
                        _normalFailSpeedBonus = 0f;
                    }

                    SetFailSpeed(_normalFailSpeed + _normalFailSpeedBonus);
                }
            }

            float timeForSlowing = 0f;
            if (_failTBonus > 0)
            {
                timeForSlowing = time * _failTBonusAveragingTimeScale;
                if (timeForSlowing > _failTBonus)
                {
                    timeForSlowing = _failTBonus;
                }
                _failTBonus -= timeForSlowing;
            }

            // The chaser and alerts advance by the same time, so they move in lockstep.
            _fail.UpdatePosition(time + timeForSlowing);

            foreach (var alert in _failAlerts)
            {
                alert.UpdatePosition(time + timeForSlowing);
            }
        }

        /// <summary>
        /// Streaming requires ascending T. The objects are sorted with a comparator that returns
        /// -1, 0 or 1 from the T difference, and the loop below logs if the order is still wrong.
        /// With no objects the next threshold is 10, which T never reaches, so no shift ever
        /// happens.
        /// </summary>
        private void InitContainer()
        {
            if (_container != null)
            {
                _pipeObjects = new List<PipeObject>();
                for (int i = 0; i < _container.Items.Count; i++)
                {
                    var item = _container.Items[i];
                    _pipeObjects.Add(item.PipeObject);
                }
                _pipeObjects.Sort(delegate (PipeObject a, PipeObject b) {
                    var diff = a.T - b.T;
                    if (diff > 0)
                    {
                        return 1;
                    }
                    else if (diff < 0)
                    {
                        return -1;
                    }
                    return 0;
                });

                // Only the first _openObjectsCount objects in track order start active; the rest
                // are turned on as the player advances.
                for (int i = _openObjectsCount; i < _pipeObjects.Count; i++)
                {
                    _pipeObjects[i].gameObject.SetActive(false);
                }

                if (_pipeObjects.Count > 0)
                {
                    _nextPipeObjectT = _pipeObjects[0].T;
                }
                else
                {
                    _nextPipeObjectT = 10f;
                }
                _lastPassedObject = -1;

                //Проверка
                float prevT = -1f;
                bool failed = false;
                foreach (var pipeObject in _pipeObjects)
                {
                    if (pipeObject.T < prevT)
                    {
                        Log.Error("sort accident current={0} prev={1}", pipeObject.T, prevT);
                        failed = true;
                    }
                    prevT = pipeObject.T;
                }
                if (failed)
                {
                    Log.Error("sort failed");
                }

                // Handles objects placed at or below the starting T.
                TryShiftPipeObject();
            }
        }

        /// <summary>
        /// Each pass over a threshold advances one step: the object before the one just passed is
        /// hidden, and the object _openObjectsCount - 1 ahead is shown. With 4 open, passing object
        /// 1 hides object 0 and shows object 4. Only one step happens per call, so several
        /// thresholds crossed in one frame are worked off over the following frames.
        /// </summary>
        private void TryShiftPipeObject()
        {
            if (T >= _nextPipeObjectT)
            {
                if (_pipeObjects != null)
                {
                    ++_lastPassedObject;
                    _lastPassedObject = Mathf.Clamp(_lastPassedObject, 0, _pipeObjects.Count - 1);
                    if (_lastPassedObject > 0)
                    {
                        _pipeObjects[_lastPassedObject - 1].gameObject.SetActive(false);
                    }

                    int nextIndex = _lastPassedObject + 1;
                    // After the last object, a threshold of 10 stops all further shifts, and the
                    // last object stays visible.
                    if (nextIndex > _pipeObjects.Count - 1)
                    {
                        _nextPipeObjectT = 10f;
                        return;
                    }

                    int trueNextIndex = Mathf.Max(nextIndex, 0);
                    _nextPipeObjectT = _pipeObjects[trueNextIndex].T;

                    int realStableIndex = Mathf.Clamp(_lastPassedObject + _openObjectsCount - 1, 0, _pipeObjects.Count - 1);
                    var stableObject = _pipeObjects[realStableIndex];
                    stableObject.gameObject.SetActive(true);

                    Log.Debug("pipe objects shift {0}- {1}+ [{2} {3}] ", (_lastPassedObject - 1), realStableIndex, stableObject.name, stableObject.T);
                }
            }
        }
    }
}
