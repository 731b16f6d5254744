/*
 * Builds a racing layout on a pipe spline in two stages: first a list of RacingObject slots, then
 * scene objects made from them. GenerateObjects places slots at random spacing on flat parts of
 * the spline, and Distribute gives them types from a percentage distribution (speed pads, then
 * gates, then the remaining types). Optional passes then turn bonuses or empty space into gates
 * and add shootable gates with projectiles, after which angles and speeds are set. FindPrototypes
 * and BuildRacing turn each slot into a prototype copy under a new root that carries a
 * RacingContainer. GenerateCopy reuses the _pipe and _spline stored by the last Generate call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Controllers.Racing;
using App.Data;
using App.Models;
using UnityEngine;
using Unity.Components.Logs;
using Unity.Components.Scene;
using Utils.Splines.Pipes;
using Random = UnityEngine.Random;

namespace App.Controllers
{
    public class RacingGenerator : MonoBehaviour
    {
        /// <summary>
        /// Groups used by GetAngle. Consecutive objects in the same group get the second-object
        /// angle range, and the rest get the first-object range. GetAngle looks up both types here,
        /// so a type missing from this map throws KeyNotFoundException.
        /// </summary>
        private Dictionary<RacingObjectType, int> _groups =
            new Dictionary<RacingObjectType, int>
            {
                {RacingObjectType.LinearBonus, 0},
                {RacingObjectType.RadialBonus, 0},
                {RacingObjectType.SpeedBonus, 0},
                {RacingObjectType.VirusGates, 1},
                {RacingObjectType.VirusShootableGates, 1},
                {RacingObjectType.None, 2},
                {RacingObjectType.EmptySpace, 3},
                {RacingObjectType.Projectiles, 4}
            };

        private RacingGenerationParams _params;
        private RacingParams _dynParams;

        private RacingObjectDistribution _distr;
        /// <summary>
        /// Slot list filled by GenerateObjects. PlaceShootableElements appends to this field and
        /// sorts it directly.
        /// </summary>
        private List<RacingObject> _objects = new List<RacingObject>();
        private CachedSpline _spline;
        private Pipe _pipe;

        /// <summary>
        /// One prototype per type, rebuilt by FindPrototypes from the RacingObjectPrototype
        /// components on this GameObject.
        /// </summary>
        private Dictionary<RacingObjectType, PipeObject> _prototypes =
            new Dictionary<RacingObjectType, PipeObject>();

        public RacingContainer Generate(RacingGenerationParams p, RacingParams dynP,
            RacingObjectDistribution distr, Pipe pipe)
        {
            _params = p;
            _dynParams = dynP;
            _distr = distr;
            _pipe = pipe;
            _spline = _pipe.Spline;

            // A missing params or distribution gives null instead of a container.
            if (_params == null || _distr == null)
            {
                Log.Warning("unable to generate racing with empty params or distr");
                return null;
            }

            Log.Debug("generating with params {0} and distr {1} on {2}", _params.Name, _distr.Name, _spline.name);
            // Order matters: slots must exist and prototypes must be collected before BuildRacing
            // instantiates them.
            GenerateObjects();
            FindPrototypes();
            var result = BuildRacing(_objects);
            Log.Debug("racing container generated with {0} objects", result.Items.Count);

            return result;
        }

        public void GenerateCopy(RacingContainer c)
        {
            FindPrototypes();
            // BuildRacing adds one item per logic item, in order, so result.Items[i] pairs with
            // c.Items[i] as long as c keeps Items and LogicItems in the same order. The new
            // container is not returned; it stays in the scene under its own root.
            var result = BuildRacing(c.LogicItems);


            for (var i = 0; i < result.Items.Count; i++)
            {
                var p = result.Items[i].GetComponent<PipeObject>();
                if (p != null)
                {
                    var cp = c.Items[i].GetComponent<PipeObject>();
                    p.CopySettings(cp);
                }
            }
        }


        private void FindPrototypes()
        {
            var protos = GetComponents<RacingObjectPrototype>();
            _prototypes.Clear();
            // Invalid prototypes are skipped. Two valid prototypes with the same Type make
            // Dictionary.Add throw ArgumentException.
            foreach (var p in protos)
                if (p.IsValid())
                    _prototypes.Add(p.Type, p.Object);
        }

        private RacingContainer BuildRacing(List<RacingObject> obj)
        {
            var pipeRootObject =
                new GameObject("Racing_" + DateTime.UtcNow + "_" + _spline.name);
            var racingContainer = pipeRootObject.AddComponent<RacingContainer>();

            racingContainer.TotalBonuses = 0;

            foreach (var o in obj)
            {
                var p = CreateObject(o);
                p.transform.parent = pipeRootObject.transform;
                p.PipeObject.UpdateTransform();

                racingContainer.Items.Add(p);
                // A radial bonus counts as one bonus. A linear bonus counts once per child object,
                // so a linear group with 5 children adds 5 to TotalBonuses.
                if (o.Type == RacingObjectType.RadialBonus)
                {
                    racingContainer.TotalBonuses++;
                }
                else if (o.Type == RacingObjectType.LinearBonus)
                {
                    racingContainer.TotalBonuses += PipeObject.GetChildObjects(p.PipeObject).Count;
                }
            }

            return racingContainer;
        }

        private RacingGameObject CreateObject(RacingObject obj)
        {
            PipeObject proto = null;

            if (_prototypes.TryGetValue(obj.Type, out var prototype))
            {
                proto = Instantiate(prototype.gameObject).GetComponent<PipeObject>();
            }

            // Types without a prototype get a primitive cube named after the object, with a
            // PipeObject added, so the later steps always have a PipeObject to work on.
            if (proto == null)
            {
                var p = GameObject.CreatePrimitive(PrimitiveType.Cube);
                p.name = obj.ToString();
                proto = p.AddComponent<PipeObject>();
            }

            proto.Pipe = _pipe;
            proto.T = obj.T;
            proto.RotationSpeed = obj.RotationSpeed;
            proto.Angle = obj.Angle;

            var linearGroup = proto as PipeLinearGroup;
            if (linearGroup != null)
            {
                linearGroup.AngleRange = obj.LinearAngleRange;
            }

            // Removes up to SegmentsToDelete children from the end of the child list. With 5
            // children and 3 to delete, 2 remain; with 2 children, both go and the loop stops.
            // DestroyImmediate removes each child right away rather than at the end of the frame.
            if (obj.SegmentsToDelete > 0)
            {
                var childrenObjects = PipeObject.GetChildObjects(proto);
                var objectsToRemove = obj.SegmentsToDelete;
                while (childrenObjects.Count > 0 && objectsToRemove > 0)
                {
                    var child1 = childrenObjects.LastItem();
                    childrenObjects.Remove(child1);
                    DestroyImmediate(child1.gameObject);
                    objectsToRemove--;
                }
            }

            var racingGameObject = proto.gameObject.GetOrCreate<RacingGameObject>();
            racingGameObject.RacingObject = obj;
            racingGameObject.PipeObject = proto;

            return racingGameObject;
        }

        /// <summary>
        /// Walks the spline by distance, from StartZoneLength up to Length minus EndZoneLength.
        /// Example: length 1000, start 50, end 100, DistanceMin 10, DistanceMax 20 gives a slot at
        /// 50 (T 0.05) if that point is flat, the next one 10 to 20 further on, and none at or past
        /// 900. If the range is reversed, min is lowered to max, so every gap becomes DistanceMax.
        /// </summary>
        private void GenerateObjects()
        {
            _objects = new List<RacingObject>();
            var splineLen = _spline.Length;
            var min = _params.DistanceMin;
            var max = _params.DistanceMax;
            min = Mathf.Min(min, max);

            var startZone = _params.StartZoneLength;
            var endZone = _params.EndZoneLength;

            var currentSplineLen = startZone;
            // Step for the flat-part search: a tenth of the spacing range, for example (20 - 10) /
            // 10 = 1. A zero range falls back to the spline's Step so the search still moves
            // forward.
            var delta = (max - min) / 10;
            if (delta == 0) delta = _spline.Step;
            var times = 0;

            while (currentSplineLen < splineLen - endZone)
            {
                var t = currentSplineLen / splineLen;

                var p = _spline.GetPointFromCache(t);
                // Slots go only on flat parts: the position advances by delta until the point is
                // flat, and no slot is placed if that reaches the end zone. times counts these
                // skips for the log.
                while (!_spline.IsFlatPart(p.Angle) && currentSplineLen < splineLen - endZone)
                {
                    times++;
                    currentSplineLen += delta;
                    t = currentSplineLen / splineLen;
                    p = _spline.GetPointFromCache(t);
                }

                if (currentSplineLen >= splineLen - endZone) break;


                var obj = new RacingObject {Type = RacingObjectType.None, T = t};
                _objects.Add(obj);

                var shift = min + UnityEngine.Random.value * (max - min);
                currentSplineLen += shift;
            }

            // PlaceShootableElements inserts projectiles and sorts the list again. Angles chain
            // from each object to the next, so they are set only once the final order is known.
            var distr = Distribute(ref _objects, _distr);
            if (_dynParams != null) ApplyPermutations(ref _objects, _dynParams, _params, distr);
            if (_params.SpawnProjectiles)
                PlaceShootableElements(ref _objects, _dynParams, _params, distr);

            RacingObject prevObj = null;
            for (var i = 0; i < _objects.Count; i++)
            {
                var obj = _objects[i];
                UpdateObjectsParams(ref obj, prevObj);
                prevObj = obj;
            }

            Log.Debug("racing generator: done {0} objects added, skip ticks {1}", _objects.Count, times);
        }


        /// <summary>
        /// Turns some VirusGates into VirusShootableGates and adds projectile slots in front of
        /// each one. The target count comes from the planned gate count in distr, not from the
        /// gates now in the list: 10 planned gates with GatesToShootableGatesPercent 0.3 give 3.
        /// </summary>
        private void PlaceShootableElements(
            ref List<RacingObject> objects,
            RacingParams p,
            RacingGenerationParams genP,
            Dictionary<RacingObjectType, int> distr)
        {
            distr.TryGetValue(RacingObjectType.VirusGates, out var gatesCount);
            var shootableGatesCount = Mathf.RoundToInt(gatesCount * genP.GatesToShootableGatesPercent);

            if (shootableGatesCount <= 0)
                return;

            var gatesIndicies = new List<int>();
            // Candidates start at index 2. After a gate is taken, the next two indices are
            // skipped, so with gates at 4, 5 and 9 only 4 and 9 become candidates.
            for (var i = 2; i < objects.Count; i++)
            {
                if (objects[i].Type == RacingObjectType.VirusGates)
                {
                    gatesIndicies.Add(i);
                    i += 2;
                }
            }

            var shootableGatesIndicies = new List<int>();
            shootableGatesCount = Mathf.Min(shootableGatesCount, gatesIndicies.Count);
            for (var i = shootableGatesCount; i > 0; i--)
            {
                var rIndex = gatesIndicies.GetRandomItem();
                gatesIndicies.Remove(rIndex);
                shootableGatesIndicies.Add(rIndex);
                objects[rIndex].Type = RacingObjectType.VirusShootableGates;
            }

            var projectiles = new List<RacingObject>();
            foreach (var index in shootableGatesIndicies)
            {
                // For a gate at index 5, projectiles go at the T midpoints of slots 4 and 3 and of
                // slots 3 and 2. At index 2 the third index clamps to 0, the same as the second,
                // so only the midpoint of slots 1 and 0 is used.
                var prevObjIndex = Mathf.Max(index - 1, 0);
                var prevPrevObjIndex = Mathf.Max(index - 2, 0);
                var prevPrevPrevObjIndex = Mathf.Max(index - 3, 0);

                var tList = new List<float>();
                if (prevPrevObjIndex >= 0 && prevObjIndex > prevPrevObjIndex)
                {
                    tList.Add((objects[prevObjIndex].T + objects[prevPrevObjIndex].T) * .5f);
                }

                if (prevPrevPrevObjIndex >= 0 && prevPrevObjIndex > prevPrevPrevObjIndex)
                {
                    tList.Add((objects[prevPrevObjIndex].T + objects[prevPrevPrevObjIndex].T) * .5f);
                }

                foreach (var t in tList)
                {
                    var projectileObj = new RacingObject
                    {
                        Type = RacingObjectType.Projectiles
                    };
                    projectiles.Add(projectileObj);
                    projectileObj.T = t;
                }
            }

            foreach (var p1 in projectiles)
            {
                _objects.Add(p1);
            }

            // Sorting by T puts each projectile between the two slots it was averaged from. The
            // indices found above are no longer valid after this.
            _objects.Sort((a, b) => a.T > b.T ? 1 : -1);
        }

        public static void ApplyPermutations(ref List<RacingObject> objects,
            RacingParams p, RacingGenerationParams genP,
            Dictionary<RacingObjectType, int> distr)
        {
            // In final races every linear or radial bonus gets a new type. The planned linear plus
            // radial count, times FinalBonuses2VirusGatesPercent and capped by how many were
            // found, is kept aside to become gates; the rest become speed bonuses at random.
            // Example: 8 found, 8 planned and percent 0.5 give 4 random SpeedBonus and 4
            // VirusGates.
            if (p.IsFinal)
            {
                distr.TryGetValue(RacingObjectType.LinearBonus, out var linearCount);
                distr.TryGetValue(RacingObjectType.RadialBonus, out var radialCount);
                var bonusesCount = linearCount + radialCount;
                bonusesCount = Mathf.RoundToInt(genP.FinalBonuses2VirusGatesPercent * bonusesCount);

                var bonusesToRemove = new List<int>();
                for (var i = 0; i < objects.Count; i++)
                {
                    var o = objects[i];
                    if (o.Type == RacingObjectType.LinearBonus ||
                        o.Type == RacingObjectType.RadialBonus)
                        bonusesToRemove.Add(i);
                }

                bonusesCount = Mathf.Min(bonusesToRemove.Count, bonusesCount);
                var maxSpeedBonusesCount = bonusesToRemove.Count - bonusesCount;

                while (maxSpeedBonusesCount > 0)
                {
                    var index = bonusesToRemove.GetRandomItem();
                    objects[index].Type = RacingObjectType.SpeedBonus;
                    bonusesToRemove.Remove(index);

                    maxSpeedBonusesCount--;
                }

                for (var i = 0; i < bonusesToRemove.Count; i++)
                {
                    var objIndex = bonusesToRemove[i];
                    // Slots 0 and 1 never become gates here; they get a speed bonus instead. This
                    // matches the other passes, which start their gate search at index 2.
                    if (objIndex < 2)
                    {
                        objects[objIndex].Type = RacingObjectType.SpeedBonus;
                    }
                    else
                    {
                        objects[objIndex].Type = RacingObjectType.VirusGates;
                    }
                }
            }


            // Complexity 30 uses BonusesPermutationsMedium and 60 uses BonusesPermutationsHard. Up
            // to that many bonuses from index 2 onward become gates, and up to the same number of
            // empty spaces do too. In final races only speed bonuses are candidates, because the
            // block above already changed every linear and radial bonus.
            if (p.PathComplexity == 30 || p.PathComplexity == 60)
            {
                var bonusIndicies = new List<int>();
                var emptySpaceIndicies = new List<int>();

                for (var i = 2; i < objects.Count; i++)
                {
                    var o = objects[i];
                    if (p.IsFinal)
                    {
                        if (o.Type == RacingObjectType.SpeedBonus)
                            bonusIndicies.Add(i);
                    }
                    else if (o.Type == RacingObjectType.LinearBonus ||
                             o.Type == RacingObjectType.RadialBonus)
                        bonusIndicies.Add(i);

                    if (o.Type == RacingObjectType.EmptySpace)
                        emptySpaceIndicies.Add(i);
                }

                var permutationsCount = 0;
                if (p.PathComplexity == 30)
                    permutationsCount = genP.BonusesPermutationsMedium;
                else if (p.PathComplexity == 60)
                    permutationsCount = genP.BonusesPermutationsHard;

                var maxGates = permutationsCount;
                while (maxGates > 0 && bonusIndicies.Count > 0)
                {
                    var index = bonusIndicies.GetRandomItem();
                    objects[index].Type = RacingObjectType.VirusGates;
                    bonusIndicies.Remove(index);
                    maxGates--;
                }

                maxGates = permutationsCount;
                while (maxGates > 0 && emptySpaceIndicies.Count > 0)
                {
                    var index = emptySpaceIndicies.GetRandomItem();
                    objects[index].Type = RacingObjectType.VirusGates;
                    emptySpaceIndicies.Remove(index);
                    maxGates--;
                }
            }
        }

        /// <summary>
        /// Returns the planned count per type from GetFactDistribution, which later passes use as
        /// targets. The types written into objects follow the placement rules, and later passes may
        /// change them.
        /// </summary>
        public static Dictionary<RacingObjectType, int> Distribute(ref List<RacingObject> objects, RacingObjectDistribution distr)
        {
            var objectsCount = objects.Count;
            var factDistribution = GetFactDistribution(objectsCount, distr);
            var result = GetDistributionByTypeRules(objectsCount, factDistribution);
            for (var i = 0; i < objects.Count; i++)
            {
                objects[i].Type = result[i];
            }

            return factDistribution;
        }

        /// <summary>
        /// Each type gets the ceiling of its share, capped by the space still free, in the order
        /// distr.Values yields them, so later types are the ones cut short. Example: size 10 with
        /// SpeedBonus 0.25, VirusGates 0.35 and LinearBonus 0.5 gives 3, 4 and 3 instead of 5.
        /// </summary>
        public static Dictionary<RacingObjectType, int> GetFactDistribution(int size, RacingObjectDistribution distr)
        {
            var result = new Dictionary<RacingObjectType, int>();
            var allocatedSpace = 0;
            foreach (var kvp in distr.Values)
            {
                var type = kvp.Key;
                var typePercent = kvp.Value;
                var count = Mathf.CeilToInt(size * typePercent);
                count = Mathf.Min(size - allocatedSpace, count);
                result.Add(type, count);
                allocatedSpace += count;
            }

            return result;
        }

        /// <summary>
        /// Speed pads are placed first, gates then fill free slots from index 2, and the other
        /// types fill whatever is still None. The distribution must contain SpeedBonus and
        /// VirusGates keys, or the indexers in SetSpeedPads and SetGates throw
        /// KeyNotFoundException.
        /// </summary>
        public static RacingObjectType[] GetDistributionByTypeRules(int size,
            Dictionary<RacingObjectType, int> distribution)
        {
            var result = new RacingObjectType[size];

            SetSpeedPads(ref result, distribution);
            SetGates(ref result, distribution);
            SetOtherObjects(ref result, distribution);

            return result;
        }

        /// <summary>
        /// Debug helper that logs, for each planned type, how many slots in result hold it compared
        /// with the plan.
        /// </summary>
        private static void Print(ref RacingObjectType[] result,
            Dictionary<RacingObjectType, int> distribution, string s)
        {
            Log.Debug(s);
            var current = new Dictionary<RacingObjectType, int>();
            foreach (var type in result)
            {
                current.TryAdd(type, 0);
                current[type]++;
            }

            foreach (var kvp in distribution)
            {
                var c = 0;
                current.TryGetValue(kvp.Key, out c);
                Log.Debug("{0}: fact={1} plan={2}", kvp.Key, c, kvp.Value);
            }
        }

        /// <summary>
        /// Fills each slot still set to None from the remaining types (every type except VirusGates
        /// and SpeedBonus that has a positive count). It draws a random type each time and lowers
        /// that type's budget until the type is removed.
        /// </summary>
        private static void SetOtherObjects(ref RacingObjectType[] result,
            Dictionary<RacingObjectType, int> distribution)
        {
            var size = 0;
            var distr = new Dictionary<RacingObjectType, int>();
            foreach (var kvp in distribution)
            {
                if (kvp.Key != RacingObjectType.VirusGates && kvp.Key != RacingObjectType.SpeedBonus)
                {
                    size += kvp.Value;
                    if (kvp.Value > 0)
                        distr.Add(kvp.Key, kvp.Value);
                }
            }

            var indices = new List<int>();
            for (var i = 0; i < result.Length; i++)
            {
                if (result[i] == RacingObjectType.None)
                    indices.Add(i);
            }

            var others = new RacingObjectType[indices.Count];
            var prevSelectedGroup = RacingObjectType.None;
            for (var i = 0; i < others.Length; i++)
            {
                var types = distr.Keys.ToList();
                var t = types.GetRandomItem();

                // Draws again to avoid two EmptySpace picks in a row, unless EmptySpace is the
                // only type left. "Previous" means the previous free slot, which may be separated
                // from this one by a gate or a pad.
                if (t == RacingObjectType.EmptySpace && prevSelectedGroup == RacingObjectType.EmptySpace)
                {
                    while (types.Count > 1 && t == RacingObjectType.EmptySpace)
                    {
                        t = types.GetRandomItem();
                    }
                }

                others[i] = t;
                prevSelectedGroup = t;

                if (distr[t] <= 1)
                {
                    distr.Remove(t);
                }
                else
                {
                    distr[t]--;
                }
            }

            for (var i = 0; i < others.Length; i++)
                result[indices[i]] = others[i];
        }

        private static void SetGates(ref RacingObjectType[] result,
            Dictionary<RacingObjectType, int> distribution)
        {
            // randomGates gets a third of the gates, rounded down, and singleGates gets the rest.
            // singleGates is kept even because each two of them become an anchor plus a neighbour.
            // Example: 10 gates give 3 and 7, adjusted to 4 and 6.
            var gatesCount = distribution[RacingObjectType.VirusGates];
            var randomGates = Mathf.FloorToInt(gatesCount * 0.33f);
            var singleGates = gatesCount - randomGates;

            if (singleGates % 2 != 0)
            {
                randomGates += 1;
                singleGates -= 1;
            }

            var availableIndices = new List<int>();
            var availableIndicesKeyHash = new List<int>();
            for (var i = 2; i < result.Length; i++)
            {
                if (result[i] == RacingObjectType.None)
                {
                    // The list holds positions into availableIndices, not slot indices. Neighbours
                    // are adjacent positions, which may be separated in result by a speed pad.
                    availableIndicesKeyHash.Add(availableIndices.Count);
                    availableIndices.Add(i);
                }
            }

            var gates = new RacingObjectType[availableIndices.Count];
            // Anchors are spaced evenly over positions in availableIndices. Example: 10 gates give
            // 4 + 6/2 = 7 anchors; with 20 free slots, step is 20/7 ≈ 2.86 and the anchors land at
            // positions 0, 3, 6, 9, 11, 14 and 17.
            var doubleGatesCount = randomGates + singleGates / 2;

            var step = ((float) gates.Length / doubleGatesCount);
            if (step < 1) step = 1;

            var doubleGatesIndices = new List<int>();
            for (var i = 0; i < doubleGatesCount; i++)
            {
                var x = Mathf.RoundToInt(step * i);

                doubleGatesIndices.Add(x);
                availableIndicesKeyHash.Remove(x);
            }

            var singleGatesIndices = new List<int>();
            var tmpArray = new List<int>(doubleGatesIndices);

            // For up to singleGates/2 random anchors, the next position is added if it is still
            // free, otherwise the previous one, which makes the anchor a pair. An anchor with both
            // neighbours taken stays single, and the loop below makes up the shortfall.
            var count1 = Mathf.Min(singleGates / 2, tmpArray.Count);
            for (var i = 0; i < count1; i++)
            {
                var index = tmpArray.GetRandomItem();
                tmpArray.Remove(index);
                var index2 = index + 1;
                var ok = availableIndicesKeyHash.Contains(index2);
                if (!ok)
                {
                    index2 = index - 1;
                    ok = availableIndicesKeyHash.Contains(index2);
                }

                if (ok)
                {
                    singleGatesIndices.Add(index2);
                    availableIndicesKeyHash.Remove(index2);
                }
            }


            var indicesCountToPlace = singleGatesIndices.Count + doubleGatesIndices.Count;
            // Throws if the positions left cannot cover the missing gates, or if anchors and pairs
            // already exceed the plan.
            if (availableIndicesKeyHash.Count < gatesCount - indicesCountToPlace || indicesCountToPlace > gatesCount)
            {
                throw new InvalidOperationException("distribution failed after second check");
            }

            // The remaining gates go to random free positions. With 7 anchors and 3 pairs for 10
            // gates, none are added.
            while (indicesCountToPlace < gatesCount && availableIndicesKeyHash.Count > 0)
            {
                var indexToPlace = availableIndicesKeyHash.GetRandomItem();
                availableIndicesKeyHash.Remove(indexToPlace);
                singleGatesIndices.Add(indexToPlace);
                indicesCountToPlace++;
            }

            foreach (var indexToPlace in doubleGatesIndices)
            {
                gates[indexToPlace] = RacingObjectType.VirusGates;
            }

            foreach (var indexToPlace in singleGatesIndices)
            {
                gates[indexToPlace] = RacingObjectType.VirusGates;
            }

            var factGatesCount = 0;
            for (var i = 0; i < gates.Length; i++)
            {
                result[availableIndices[i]] = gates[i];
                if (gates[i] == RacingObjectType.VirusGates) factGatesCount++;
            }

            // The gate count written back must equal the plan; any mismatch throws instead of
            // returning a different layout.
            if (gatesCount != factGatesCount)
            {
                throw new InvalidOperationException($"plan {gatesCount} fact {factGatesCount}");
            }
        }

        private static void SetSpeedPads(ref RacingObjectType[] result,
            Dictionary<RacingObjectType, int> distribution)
        {
            // Uses the same split as SetGates: randomPadsCount for single pads, and
            // singlePadsCount kept even for pairs. Example: 5 pads give 1 and 4, so 1 + 4/2 = 3
            // placements.
            var totalPadsCount = distribution[RacingObjectType.SpeedBonus];
            var randomPadsCount = Mathf.FloorToInt(totalPadsCount * 0.33f);
            var singlePadsCount = totalPadsCount - randomPadsCount;

            if (singlePadsCount % 2 != 0)
            {
                randomPadsCount += 1;
                singlePadsCount -= 1;
            }

            var createPairsCount = randomPadsCount + singlePadsCount / 2;
            // Placements are step slots apart from a random start of 0 or 1. With 12 slots and 3
            // placements, step is 4, so placements start at slot 0 or 1, then 4 or 5, then 8 or 9.
            // With zero pads the loop does not run.
            var step = ((float) result.Length / createPairsCount);

            float lastIndex = Random.value < 0.5 ? 0 : 1;
            for (var i = 0; i < createPairsCount; i++)
            {
                var shift = Mathf.RoundToInt(lastIndex);
                shift = Mathf.Min(shift, result.Length - 1);
                var isDouble = false;

                // While both budgets remain, a coin flip picks a pair or a single. Once one budget
                // runs out the other is used for the rest, so the placements use up both budgets
                // exactly.
                if (randomPadsCount > 0 && singlePadsCount > 0)
                {
                    isDouble = Random.value < 0.5;
                }
                else if (randomPadsCount > 0)
                {
                    isDouble = false;
                }
                else if (singlePadsCount > 0)
                {
                    isDouble = true;
                }

                if (isDouble == true)
                {
                    // A pair that starts at the last slot moves back one so both halves fit.
                    if (shift + 1 >= result.Length)
                    {
                        shift -= 1;
                    }

                    result[shift] = RacingObjectType.SpeedBonus;
                    result[shift + 1] = RacingObjectType.SpeedBonus;
                    singlePadsCount -= 2;
                }
                else
                {
                    result[shift] = RacingObjectType.SpeedBonus;
                    randomPadsCount -= 1;
                }

                lastIndex += step;
            }
        }

        /// <summary>
        /// Sets Angle from the previous object, plus values that depend on the type. A linear bonus
        /// gets a LinearAngleRange between the min and max params, with a random sign. Both kinds
        /// of gate get a rotation speed within range; in final races GatesRotationSpeedBonusOnFinal
        /// is added before the random sign flip, so the bonus increases the speed in either
        /// direction.
        /// </summary>
        private void UpdateObjectsParams(ref RacingObject obj, RacingObject prevObj)
        {
            var type = obj.Type;
            var prevType = prevObj == null ? RacingObjectType.None : prevObj.Type;
            var prevAngle = prevObj == null ? 0f : prevObj.Angle;

            obj.Angle = GetAngle(type, prevType, prevAngle);

            if (type == RacingObjectType.LinearBonus)
            {
                obj.LinearAngleRange = _params.MinLinearPointsAngleRange + UnityEngine.Random.value
                    * (_params.MaxLinearPointsAngleRange - _params.MinLinearPointsAngleRange);
                if (UnityEngine.Random.value > 0.5f)
                {
                    obj.LinearAngleRange *= -1;
                }
            }

            if (type == RacingObjectType.VirusGates || type == RacingObjectType.VirusShootableGates)
            {
                obj.RotationSpeed = _params.MinGatesRotationSpeed + UnityEngine.Random.value
                    * (_params.MaxGatesRotationSpeed - _params.MinGatesRotationSpeed);
                if (_dynParams.IsFinal)
                {
                    obj.RotationSpeed += _params.GatesRotationSpeedBonusOnFinal;
                }

                if (UnityEngine.Random.value > 0.5f)
                {
                    obj.RotationSpeed *= -1;
                }
            }

            if (type == RacingObjectType.SpeedBonus)
            {
                // Only complexities 60 and 30 set segments to delete; any other value leaves
                // SegmentsToDelete unchanged.
                if (_dynParams.PathComplexity == 60)
                {
                    obj.SegmentsToDelete = _params.SpeedBonusRemovedSegmentsCountHard;
                }
                else if (_dynParams.PathComplexity == 30)
                {
                    obj.SegmentsToDelete = _params.SpeedBonusRemovedSegmentsCountMedium;
                }
            }
        }

        private float GetAngle(RacingObjectType type, RacingObjectType prevType, float lastAngle)
        {
            var result = 0f;

            // The first object, and any object that follows a None slot, gets an absolute angle in
            // a band centred on 0. Example: AngleRange 90 gives -45 to 45.
            if (prevType == RacingObjectType.None)
            {
                result = _params.AngleRange * UnityEngine.Random.value - _params.AngleRange / 2f;
            }
            else
            {
                // Otherwise the angle is relative: the previous angle plus or minus a random
                // offset. The offset comes from the second-object range when both types share a
                // group in _groups, and from the first-object range otherwise. Example: previous
                // angle 30 with offset 15 gives 45 or 15; angles are not wrapped.
                var group = _groups[type];
                var prevGroup = _groups[prevType];
                var isTheSameGroup = group == prevGroup;

                var angle = 0f;
                if (isTheSameGroup)
                {
                    angle = UnityEngine.Random.Range(_params.AngleMinForSecondObject,
                        _params.AngleMaxForSecondObject);
                }
                else
                {
                    angle = UnityEngine.Random.Range(_params.AngleMinForFirstObject, _params.AngleMaxForFirstObject);
                }

                var dir = UnityEngine.Random.value >= 0.5 ? 1 : -1;
                result = lastAngle + dir * angle;
            }

            return result;
        }
    }
}
