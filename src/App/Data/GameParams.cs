/*
 * Declares the tunable settings for generating a racing track, plus two MonoBehaviour holders that
 * let scene objects carry them. StaticData.LoadDataFromScene collects each holder's Params.
 * StaticData.UpdateDataFormat then indexes the parameter sets by Name so that ComplexitySets can
 * refer to them by name. The classes hold only data and no logic.
 */
using App.Data;
using App.Models;
using System;
using UnityEngine;

namespace App.Data
{
    /// <summary>
    /// Serializable so Unity can store an instance inside RacingGenerationParamsHolder and edit it
    /// in the inspector. Initializers supply defaults for new instances. Fields without one start
    /// at 0 or false, and Name starts at null.
    /// </summary>
    [System.Serializable]
    public class RacingGenerationParams
    {
        [Tooltip("Стартовая скорость - скорость, которая мгновенно прикладывается к игроку на старте движения.")]
        public float StartSpeed;

        [Tooltip("Кольцевая скорость - скорость, с которой игрок стрейфится вправо/влево по трубе. Настраивается.")]
        public float RotationSpeed = 1.25f;

        [Tooltip("Средняя скорость передвижения - дефалтовая скорость, с которой едет игрок, если он не собирает ништяков и не встречает препятствий. Настраивается.")]
        public float AverageSpeed = 14; // м/с

        [Tooltip("Максимальная скорость передвижения - максимальная скорость, быстрее которой игрок не может передвигаться, даже если собирает ништяки.")]
        public float MaxSpeed = 30; // м/с

        /// <summary>
        /// The averaging rate is split by direction, so rising back to the average speed and
        /// falling back to it can be tuned separately.
        /// </summary>
        [Tooltip("На сколько в секунду меняется скорость при увеличении к средней (состояние Averaging).")]
        public float AveragingChangePerSecondOnIncrease = 4;

        [Tooltip("На сколько в секунду меняется скорость при уменьшении к средней (состояние Averaging).")]
        public float AveragingChangePerSecondOnDecrease = 1.5f;

        /// <summary>
        /// Stored with its sign: the default is negative, unlike SpeedBonusDelta, which is
        /// positive.
        /// </summary>
        [Tooltip("Изменение скорости при столконовении с препятствием.")]
        public float ObstacleSpeedDelta = -12; // м/с

        [Tooltip("Изменение скорости при получении спид бонуса.")]
        public float SpeedBonusDelta = 7.5f;

        [Tooltip("Время удержания постоянной скорости в секундах после увеличения (состояние HoldOnValue).")]
        public float HoldOnTimeOnIncrease = 4;

        [Tooltip("Время удержания постоянной скорости в секундах после уменьшения (состояние HoldOnValue).")]
        public float HoldOnTimeOnDecrease = 1;

        [Tooltip("Время удержания постоянной скорости в секундах после увеличения скорости на белке (!не на спидпаде) (состояние HoldOnValue).")]
        public float HoldOnTimeOnIncreaseByPointsBonus = 0.5f;
        
        [Tooltip("Скорость движения фейл объект.")]
        public float FailObjectSpeed = 22.5f; // м/с

        [Tooltip("На сколько (+) меняется скорость фейл объекта в зависимости от этапа {Скорость = FailObjectSpeed + НомерЭтапа * FailObjectSpeedIncreasePerStep}")]
        public float FailObjectSpeedIncreasePerStep;
        
        [Tooltip("X секунд через которые начнет отсчитываться фейл-объект (т.е. влиять на OutRunTime).")]
        public float FailObjectOffsetTime = 4; // с

        [Tooltip("При этом перед объектом разрушения едет \"объект предупреждения\". Их скорость одинакова, объект предупреждения обгоняет объект разрушения на M (=5) секунд.")]
        public float FailAlertOffsetTime = 15; // с

        /// <summary>
        /// One end of a min/max pair with MaxGatesRotationSpeed. The class does not check that the
        /// minimum stays at or below the maximum.
        /// </summary>
        [Tooltip("Минимальная скорость варщения вирусных ворот (градусы в секунду).")]
        public float MinGatesRotationSpeed = 20; // градус в секунду

        [Tooltip("Максимальная скорость варщения вирусных ворот (градусы в секунду).")]
        public float MaxGatesRotationSpeed = 30; // градус в секунду

        [Tooltip("Допустимое кол-во ошибок на трассе, совершая которые нельзя проиграть.")]
        public int SafeFailuresCount = 2;

        [Tooltip("На каком расстоянии(время Outrun) находится объект-гейм-овер если игрок еще не совершил критическое кол-во ошибок на трассе.")]
        public float SafeDistance = 3; // с

        [Tooltip("Максимальное количество препятствий подряд.")]
        public int MaxObstacleInRow = 2;

        [Tooltip("Первое препятствие на трассе должно появиться не раньше N объекта. N зависит от уровня сложности.")]
        public int MaxObjectsBeforeObstacle = 3; 

        /// <summary>
        /// Unity's Range attribute only limits the inspector slider. Values assigned in code or
        /// loaded from other sources are not clamped to 0..360.
        /// </summary>
        [Tooltip("Итервал из которого берется случайный угол поворота объекта на трубе.")]
        [Range(0, 360)]
        public float AngleRange = 45;

        /// <summary>
        /// Another min/max pair, with MaxLinearPointsAngleRange. Neither bound is restricted by a
        /// Range attribute.
        /// </summary>
        [Tooltip("Минимальный диапазон угла для цепочки белков (цепочка будет вытянута от 0 до значения этого параметра равномерно).")]
        public float MinLinearPointsAngleRange = 70;

        [Tooltip("Максимальный диапазон угла для цепочки белков (цепочка будет вытянута от 0 до значения этого параметра равномерно).")]
        public float MaxLinearPointsAngleRange = 90;

        [Tooltip("Фиксированное количество белка за рейсинг (константа)")]
        public int PointsPerSession;

        [Tooltip("Количество белка в пикап-объекте (цепочка белка)")]
        public int PointsPerObjectLinear;

        [Tooltip("Количество белка в пикап-объекте (кольцо белка)")]
        public int PointsPerObjectRadial;

        [Tooltip("Потеря белка от попадания в ворота.")]
        public int PointsDecreasePerCollision;

        [Tooltip("Засчитывается ли фейл если игрок успешно оплатил его с использованием итема FinalShield")]
        public bool IncreaseFailsPaidByFinalShield = false;

        [Tooltip("Сколько прибавить к скорости вращения ворот на финальном рейсинге (градусы в секунду).")]
        public float GatesRotationSpeedBonusOnFinal;

        [Tooltip("Спаунятся ли на трассе шарики - снаряды для подрыва ворот")]
        public bool SpawnProjectiles = false;

        /// <summary>
        /// The next four fields form two min/max pairs, each limited to 0..360 in the inspector. No
        /// check orders a minimum against its maximum.
        /// </summary>
        [Tooltip("Если объект был таким же то поворот второго объект находится в пределах +25 (min)...+45 (max) градусов относительно предыдущего объекта.")]
        [Range(0, 360)]
        public float AngleMinForSecondObject = 25;

        [Tooltip("Если объект был таким же то поворот второго объект находится в пределах +25 (min)...+45 (max) градусов относительно предыдущего объекта.")]
        [Range(0, 360)]
        public float AngleMaxForSecondObject = 45;

        [Tooltip("Если же объект был другим (препятствие+белок или белок+препятствие или препятствие+спидпад и т.п.), то поворот изменяется в пределах +5(min)...+25(max) градусов. ")]
        [Range(0, 360)]
        public float AngleMinForFirstObject = 5;

        [Tooltip("Если же объект был другим (препятствие+белок или белок+препятствие или препятствие+спидпад и т.п.), то поворот изменяется в пределах +5(min)...+25(max) градусов. ")]
        [Range(0, 360)]
        public float AngleMaxForFirstObject = 25;

        /// <summary>
        /// DistanceMin and DistanceMax form a pair limited to 0..1000 in the inspector, the same
        /// limit used by the start and end zone lengths below.
        /// </summary>
        [Tooltip("Минимальное расстояние между объектами. В метрах.")]
        [Range(0, 1000)]
        public float DistanceMin = 55;

        [Tooltip("Максимальное расстояние между объектами. В метрах.")]
        [Range(0, 1000)]
        public float DistanceMax = 75;

        [Tooltip("После старта есть задаваемое расстояние, на котором ничего не спавнится (для комфортного разгона и привыкания к ситуации). В метрах.")]
        [Range(0, 1000)]
        public float StartZoneLength = 65;

        [Tooltip("Зона в конце трассы, на которой ничего нет. В метрах.")]
        [Range(0, 1000)]
        public float EndZoneLength = 65;

        [Tooltip("Средняя трасса меняет N рандомных белков (кольцевых или цепочечных) и N пустот на ворота. (N = 1)")]
        public int BonusesPermutationsMedium = 1;

        [Tooltip("Сложная трасса меняет M рандомных белков (кольцевых или цепочечных) и M пустот на ворота. (M = 2)")]
        public int BonusesPermutationsHard = 2;
        
        [Tooltip("Сколько сегментов убирать из спидпада (по умолчанию у него столько, сколько в префабе, сейчас это 4) для Hard дороги.")]
        public int SpeedBonusRemovedSegmentsCountHard = 2;

        [Tooltip("Сколько сегментов убирать из спидпада (по умолчанию у него столько, сколько в префабе, сейчас это 4) для Medium дороги.")]
        public int SpeedBonusRemovedSegmentsCountMedium = 1;

        [Tooltip("K множитель для количества фейлов при рассчете скора на трассе")]
        public float RacingScoreFailsK = 10f;

        [Tooltip("S1 для рассчета скора на трассе")]
        public float RacingScoreS1 = 30f;

        [Tooltip("S2 для рассчета скора на трассе")]
        public float RacingScoreS2 = 60f;

        /// <summary>
        /// Stored as a fraction of 1 (default 0.75), not as a percentage from 0 to 100.
        /// GatesToShootableGatesPercent below uses the same form.
        /// </summary>
        [Tooltip("Какой процент кольцевых и линейных белков меняем на ворота в финальном рейсинге (=знач*(кол-во кольцевых + кол-во линейных)). Остальное меняем на спидпады.")]
        public float FinalBonuses2VirusGatesPercent = 0.75f;

        [Tooltip("Кол-во объектов предупреждений перед вирусом в рейсинге")]
        public int FailAlertsCount = 3;

        /// <summary>
        /// Lower end of a pair with MaxOutrunForRetardZone (defaults 40 and 60); no check here
        /// keeps the two in order.
        /// </summary>
        [Tooltip("Нижняя граница диапазона Retard. Когда наш Outrun больше чем MaxOutrunForRetardZone то скорость fail объекта меняется на SpeedDecreaseInRetardZone. Скорость fail объекта восстаналивается когда наш Outrun достигнет MinOutrunForRetardZone")]
        public float MinOutrunForRetardZone = 40f;

        [Tooltip("Нижняя граница диапазона Retard. Когда наш Outrun больше чем MaxOutrunForRetardZone то скорость fail объекта меняется на SpeedDecreaseInRetardZone. Скорость fail объекта восстаналивается когда наш Outrun достигнет MinOutrunForRetardZone")]
        public float MaxOutrunForRetardZone = 60f;

        [Tooltip("Насколько вирус изменяет скорость в Retard зоне (если указать -2 = замедлится на 2, если указать 4 = ускорится на 4)")]
        public float SpeedDecreaseInRetardZone = 20f;

        [Tooltip("Какой процент ворот в рейсинге без кольцевых белков сделать Shootable")]
        public float GatesToShootableGatesPercent = 0.2f;

        [Tooltip("Время жизни (в секундах) шарика - снаряда")]
        public float ProjectileLifetime = 7f;

        [Tooltip("Скорость шарика - снаряда. Рассчитывается как скорость игрока + ProjectileSpeedAdd")]
        public float ProjectileSpeedAdd = 10f;

        [Tooltip("Сглаживание вращения по трубе шарика по сравнению с честным физическим рассчетом. Если 2, то угол будет в 2 раза меньше чем при честном рассчете.")]
        public float ProjectileAngleDecrease = 1f; 
        /// <summary>
        /// Lookup key for this set. UpdateDataFormat keys racing params by Name, and a later set
        /// with the same Name replaces an earlier one. A ComplexitySet finds both this set and its
        /// RacingObjectDistribution through RacingParamsName, so a distribution must use the same
        /// Name to be linked.
        /// </summary>
        public string Name;

        /// <summary>
        /// The constants are compile-time values shared by all instances. Unity does not serialize
        /// them, so they cannot be changed per asset in the inspector.
        /// </summary>
        public const float LENGTH_SCALE = 1000f;

        public const int GATES_SAFETY_OBJECTS = 2;
    }

    /// <summary>
    /// Scene carrier for one parameter set. RacingGenerationParams is a class, so the object
    /// LoadDataFromScene appends to StaticData.RacingParams is the same one this component holds.
    /// Edits made through either reference are seen by both.
    /// </summary>
    public class RacingGenerationParamsHolder : MonoBehaviour
    {
        public RacingGenerationParams Params;
        public RacingParams DynamicParams;
    }

    /// <summary>
    /// Scene carrier for one object distribution. LoadDataFromScene appends its Params to
    /// StaticData.RacingDistributions, where UpdateDataFormat calls Fill on it.
    /// </summary>
    public class RacingObjectDistributionHolder : MonoBehaviour
    {
        public RacingObjectDistribution Params;
    }
}
