/*
 * Fills a generated meta tree with game data: the meta object each node holds, fog and virus flags
 * on those objects, and the P1 value on branches. Setup first picks random rows for special
 * objects, double fog and double virus, and stores them in the tree's shared data. Each row is
 * then filled according to its index: rows 0 to 3 and the final row have their own fillers, and
 * every other row is a standard row. The index of the last filled row is kept between calls, so
 * the incremental FillMetaData(int) carries on where the previous fill stopped. Once deeper rows
 * exist, every root-to-leaf path is scored, and the last branch of each path gets a P1 offset
 * picked to even the scores out.
 */
using System;
using System.Collections.Generic;
using App.Data;
using App.Models;
using Unity.Components.Logs;

namespace App.Controllers.Meta
{
    public class MetaDataGenerator : ActiveComponent
    {
        /// <summary>
        /// Set by FillMetaData(tree, param); the row fillers and the incremental FillMetaData(int)
        /// read them, so that call has to come first.
        /// </summary>
        TreeGenerationParams _p;
        MetaTree _tree;
        /// <summary>
        /// Row last passed to FillRowData; the incremental fill resumes at the row after it.
        /// </summary>
        int _currentRowIndex;

        /// <summary>
        /// Binds each special type, in list order, to one row in the range
        /// [SpecialObjectsStartIndex, MaxRows - 2); the row is the dictionary key, so a repeated
        /// roll is dropped and rolled again. Each loop is capped at _availableRows, the number of
        /// rows Range can return, so it ends even when fewer rows exist than were asked for.
        /// Example: FogStartIndex 4 and MaxRows 10 allow rows 4 to 7, so at most 4 double-fog rows.
        /// </summary>
        public void FillMetaTreeData(TreeGenerationParams p, MetaTreeData m)
        {
            m.TotalRows = p.MaxRows;

            UpdateIndices(p.SpecialObjectsStartIndex, p.MaxRows);
            while(m.SpecialObjects.Count < p.SpecialTypes.Count && m.SpecialObjects.Count < _availableRows)
            {
                // The next type to place sits at the position equal to the number already placed.
                var type = p.SpecialTypes[m.SpecialObjects.Count];
                m.SpecialObjects.TryAdd(UnityEngine.Random.Range(_startIndex, _endIndex), type);                    
            }

            foreach(var item in m.SpecialObjects)
            {
                Log.DebugS("special objects: {0} {1}", item.Key, item.Value);
            }

            UpdateIndices(p.FogStartIndex, p.MaxRows);
            // Double-fog rows are only chosen here; GenerateFog reads them when it reaches each
            // row.
            while(m.RowsWithDoubleFog.Count < p.RowsWithDoubleFog && m.RowsWithDoubleFog.Count < _availableRows)
            {
                m.RowsWithDoubleFog.TryAdd(UnityEngine.Random.Range(_startIndex, _endIndex));                
            }

            foreach(var item in m.RowsWithDoubleFog)
            {
                Log.DebugS("double fog: {0}", item);
            }

            UpdateIndices(p.VirusStartIndex, p.MaxRows);
            while(m.RowsWithDoubleVirus.Count < p.RowsWithDoubleVirus && m.RowsWithDoubleVirus.Count < _availableRows)
            {
                m.RowsWithDoubleVirus.TryAdd(UnityEngine.Random.Range(_startIndex, _endIndex));
            }

            foreach(var item in m.RowsWithDoubleVirus)
            {
                Log.DebugS("double virus: {0}", item);
            }
        }

        /// <summary>
        /// Runs the base component setup before anything is generated, then fills the whole tree.
        /// </summary>
        public void Init(MetaTree tree, TreeGenerationParams param)
        {
            base.Init();
            FillMetaData(tree, param);
        }
        
        /// <summary>
        /// Full fill: stores the inputs, rolls the tree-wide rows, then fills every row present now
        /// in order, which leaves _currentRowIndex on the last row.
        /// </summary>
        public void FillMetaData(MetaTree tree, TreeGenerationParams param)
        {
            _p = param;
            _tree = tree;
            Log.Debug("meta data generator: params {0} maxrows {1}", _p.Name, _p.MaxRows);
            FillMetaTreeData(_p, _tree.Data);

            for(int i = 0; i < _tree.Rows.Count; i++)
            {                
                FillRowData(i);
            }
        }

        /// <summary>
        /// Builds a branch with no source that leads to zeroNode, with P1 set to zero.
        /// </summary>
        public static Branch CreateZeroBranch(Node zeroNode)
        {
            var branch = new Branch(null, zeroNode);
            branch.Data = new BranchData();
            branch.Data.P1 = 0;
            return branch;
        }

        /// <summary>
        /// Sends one row to its filler by index. The final check comes first, so with MaxRows 3 row
        /// 2 gets nuclei instead of FillRow2, and with MaxRows 1 even row 0 does. An index outside
        /// the tree's rows throws.
        /// </summary>
        void FillRowData(int index)
        {
            _currentRowIndex = index;
            List<Node> row = null;
            if(_currentRowIndex >= 0 && _currentRowIndex < _tree.Rows.Count)
            {
                row = _tree.Rows[_currentRowIndex];
            }else
            {
                throw new Exception("invalid row index in tree");
            }

            if(IsFinal(_currentRowIndex, _p.MaxRows))
            {
                FillFinal(row);
                return;
            }

            if(_currentRowIndex == 0)            
            {
                FillRow0(row);
                return;
            }

            if(_currentRowIndex == 1)            
            {
                FillRow1(row);
                return;
            }

            if(_currentRowIndex == 2)
            {
                FillRow2(row);
                return;
            }

            if(_currentRowIndex == 3)
            {
                FillRow3(row);
                return;
            }
            FillRow(row);
         
        }

        /// <summary>
        /// The last row counts as final; with MaxRows 10 that is index 9 or higher.
        /// </summary>
        static bool IsFinal(int index, int maxRows)
        {
            return index >= maxRows - 1;
        }

        /// <summary>
        /// Paths are rescored only for non-final rows past the fixed opening rows. With MaxRows 10
        /// this holds for indices 3 to 8; when MaxRows is 3 or less it holds for any non-final row.
        /// </summary>
        bool IsPathsAutoGenerationRequired(int index, int maxRows)
        {
            if(IsFinal(index, maxRows)) return false;
            return maxRows <= 3 || (maxRows > 3 && index > 2);
        }

        /// <summary>
        /// Used after rows are appended: fills each row after the last filled one up to rowIndex,
        /// then rescores paths if needed. If rowIndex is not past _currentRowIndex, no row is
        /// filled.
        /// </summary>
        public void FillMetaData(int rowIndex)
        {
            for(int i = _currentRowIndex + 1; i <= rowIndex; i++)
            {                
                FillRowData(i);
            }
            if(IsPathsAutoGenerationRequired(rowIndex, _p.MaxRows))
                FillPaths(_tree);
        }

        /// <summary>
        /// Every node in row 1 gets FirstObjectType, and every branch entering row 1 gets P1 zero.
        /// </summary>
        void FillRow1(List<Node> nodes)
        {
            foreach(var node in nodes)
            {           
                node.MetaObject = CreateMetaObject(_p.FirstObjectType);
                
                foreach(var fb in node.FromOthers)
                {
                    fb.Data.P1 = 0;
                }
            }
        }

        /// <summary>
        /// The root row draws from the pool but avoids FirstObjectType, so it differs from row 1
        /// unless all three draws return that type.
        /// </summary>
        void FillRow0(List<Node> nodes) {
            foreach(var node in nodes)
            {                
                node.MetaObject = CreateMetaObject(NextMetaObjectType(_p.FirstObjectType));
            }
        }

        /// <summary>
        /// The object's own K1 starts from the K1 in the static data for its type.
        /// </summary>
        MetaObject CreateMetaObject(MetaObjectType type)
        {
            var m = new MetaObject();
            m.Data = _staticData.GetMetaObjectData(type);
            m.K1 = m.Data.K1;
            return m;
        }

        /// <summary>
        /// In both cases every branch entering row 2 gets P1 equal to FirstLineBranches.
        /// </summary>
        void FillRow2(List<Node> nodes)
        {
            if(Logic.IsMetaGameTutorialRow(_model, _currentRowIndex))
            {
                FillMetaGameTutorialRow(nodes);
            }else
            {
                FillWithStandart(nodes);
            }

            foreach(var node in nodes)
            {
                foreach(var fb in node.FromOthers)
                {
                    fb.Data.P1 = _p.FirstLineBranches;
                }
            }
        }

        void FillMetaGameTutorialRow(List<Node> nodes)
        {
            var rowObjects = Logic.GetMetaGameTutorialRow();
            for(int i = 0; i < nodes.Count; i++)
            {
                // пока хватает объектов tutorial, присваиваем их
                // остальным узлам присваиваем стандартные объекты
                if(i < rowObjects.Length)
                {
                    nodes[i].MetaObject = CreateMetaObject(rowObjects[i]);  
                }else
                {
                    nodes[i].MetaObject = CreateMetaObject(NextMetaObjectType());
                }

            }
        }

        /// <summary>
        /// Draws up to three times to get a type other than except. Each draw uses up a pool entry,
        /// and if all three draws match, except is returned anyway.
        /// </summary>
        MetaObjectType NextMetaObjectType(MetaObjectType except)
        {
            var type = except;
            for(int j = 0; j < 3; j++)
            {
                type = NextMetaObjectType();
                if(type != except)
                {
                    break;
                }
            }
            return type;
        }

        /// <summary>
        /// Draws without replacement from a bag kept in the model. An empty bag is refilled with
        /// the whole static roll pool, then one random entry is taken out. Because the bag lives in
        /// the model, it carries over between rows and calls, so every pool entry is drawn once
        /// before the next refill.
        /// </summary>
        MetaObjectType NextMetaObjectType()
        {
            var indecies = _model.MetaModel.MetaObjectsRollPoolIndecies;
            if(indecies.Count == 0)
            {
                foreach(var poolItem in _staticData.MetaObjectsRollPool)
                {
                    indecies.Add(poolItem);
                }
            }

            var item = indecies.GetRandomItem();
            indecies.Remove(item);
            
            return item.Type;
        }

        /// <summary>
        /// Final row: every node becomes a Nucleus, then the final node's incoming branches get
        /// their end value.
        /// </summary>
        void FillFinal(List<Node> nodes)
        {
            foreach(var node in nodes)
            {
                node.MetaObject = CreateMetaObject(MetaObjectType.Nucleus);
            }
            SetFinalRoads(_model, _p);
        }

        /// <summary>
        /// Fills row 3 like a standard row, then picks half of its incoming branches, rounded down
        /// (5 branches give 2). Each picked branch gets P1 30 with chance ChanceFor2ndLineMedPaths,
        /// and 0 otherwise; the other branches keep their P1.
        /// </summary>
        void FillRow3(List<Node> nodes)
        {
            FillRow(nodes);
            var branches = GetBranches(nodes);
            var twoPaths = branches.Count / 2;

            var set = new List<int>();
            while(set.Count < twoPaths)
            {
                set.TryAdd(UnityEngine.Random.Range(0, branches.Count));
            }

            foreach(var index in set)
            {
                if(UnityEngine.Random.value < _p.ChanceFor2ndLineMedPaths)
                {// med
                    branches[index].P1 = 30;
                }else
                {//low
                    branches[index].P1 = 0;
                }
            }
        }

        /// <summary>
        /// Fills every node of the row from the pool.
        /// </summary>
        public void FillWithStandart(List<Node> nodes)
        {
            var standartIndexSet = new List<int>();
            for(int i = 0; i < nodes.Count; i++)
            {
                standartIndexSet.Add(i);
            }

            FillWithStandart(nodes, standartIndexSet);
        }

        /// <summary>
        /// Only the listed node positions get new objects; the others keep theirs.
        /// </summary>
        public void FillWithStandart(List<Node> nodes, List<int> objectIndexes)
        {
            foreach(var index in objectIndexes)
            {
                nodes[index].MetaObject = CreateMetaObject(NextMetaObjectType());
            }
        }    

        /// <summary>
        /// Standard row: if a special type was rolled for this row, one random node gets it and the
        /// rest draw from the pool. Fog is applied before virus because the first virus chance
        /// depends on WithFog. Fog's own first chance depends on the special type placed just
        /// before.
        /// </summary>
        public void FillRow(List<Node> nodes)
        {
            var standartIndexSet = new List<int>();
            
            for(int i = 0; i < nodes.Count; i++)
            {
			    standartIndexSet.Add(i);
            }

            if(_tree.Data.SpecialObjects.TryGetValue(_currentRowIndex, out var type))
            {
                var r = standartIndexSet.GetRandomItem();
                standartIndexSet.Remove(r);
                nodes[r].MetaObject = CreateMetaObject(type);                
            }

            FillWithStandart(nodes, standartIndexSet);

            if(!Logic.IsFogGenerationDisabled(_model))
            {
                GenerateFog(nodes);
            }

            if(!Logic.IsVirusGenerationDisabled(_model, _staticData))
            {
                GenerateVirus(nodes);
            }
        }

        /// <summary>
        /// Sets viruses node by node in row order. A normal row gets one pass that stops at the
        /// first hit, so one call adds at most one virus. A double-virus row repeats passes until
        /// two hits. Until the first hit, the chance is VirusWithFogChance or VirusNoFogChance
        /// depending on the node's fog; after it, SecondVirusChance applies.
        /// </summary>
        void GenerateVirus(List<Node> nodes)
        {
            if(_currentRowIndex < _p.VirusStartIndex) return;

            var hasSpecial = false;
            var times = 1;

            if(_tree.Data.RowsWithDoubleVirus.Contains(_currentRowIndex))
            {
                times = 2;
                hasSpecial = true;
            }

            var k = 0;
            do{
                foreach(var node in nodes)
                {
                    var chance = _p.SecondVirusChance;
                    if(k == 0)
                    {
                        if(node.MetaObject.WithFog)
                        {
                            chance = _p.VirusWithFogChance;
                        }else
                        {
                            chance = _p.VirusNoFogChance;
                        }
                    }

                    if(UnityEngine.Random.value < chance)
                    {
                        node.MetaObject.WithVirus = true;
                        k++;

                        if(times == k) return;
                    }
                }
            }while(hasSpecial);

        }

        /// <summary>
        /// Same scheme as GenerateVirus, applied to fog. Before the first hit, the chance depends
        /// on whether the node's type is in SpecialTypes; after it, SecondFogChance applies.
        /// </summary>
        void GenerateFog(List<Node> nodes)
        {
            if(_currentRowIndex < _p.FogStartIndex) return;

            var hasSpecial = false;
            var times = 1;

            if(_tree.Data.RowsWithDoubleFog.Contains(_currentRowIndex))
            {
                times = 2;
                hasSpecial = true;
            }

            var k = 0;
            do{
                foreach(var node in nodes)
                {
                    var chance = _p.SecondFogChance;
                    if(k == 0)
                    {
                        if(_p.SpecialTypes.Contains(node.MetaObject.Data.Type))
                        {
                            chance = _p.FogChanceOnSpecialObject;
                        }else
                        {
                            chance = _p.FogChanceOnStandardObject;
                        }
                    }
                    if(UnityEngine.Random.value < chance)
                    {
                        node.MetaObject.WithFog = true;                        
                        k++;

                        if(times == k) return;
                    }
                }
            }while(hasSpecial);
        }

        /// <summary>
        /// Counts nodes that have fog, a virus or both; a node with both counts once.
        /// </summary>
        int CalculateSpecialCases(List<Node> nodes)
        {
            var count = 0;
            foreach(var el in nodes)
            {
                if(el.MetaObject.WithFog || el.MetaObject.WithVirus)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// One route from the root to a leaf. Nodes starts with the root and gains one node per
        /// added branch, so as GetPaths builds them Nodes has one more entry than Branches.
        /// </summary>
        private class Path
        {
            public List<Node> Nodes = new List<Node>();
            public List<Branch> Branches = new List<Branch>();
            public PathStats Stats = new PathStats();            

            /// <summary>
            /// Copies the two lists but shares the nodes and branches they hold; the copy's Stats
            /// starts fresh, so each path is scored on its own.
            /// </summary>
            public Path CreateCopy()
            {
                var p2 = new Path();
                p2.Nodes.AddRange(Nodes);
                p2.Branches.AddRange(Branches);
                return p2;
            }

            public void AddBranch(Branch b)
            {
                Branches.Add(b);
                Nodes.Add(b.Destination);
            }

            /// <summary>
            /// Scores the first two steps after the root; a path with fewer than three nodes gets X
            /// of -1. A step's Y is 70 with fog, otherwise cost times K1 plus 30 for a virus. W is
            /// 20 or 10 when node 1 has one or two outgoing branches, and 0 otherwise. Example:
            /// node 1 has cost 2, K1 3, a virus and no fog, so Y1 is 36; node 2 has fog, so Y2 is
            /// 70. With P1 30, W 10 and RND 5, X is 36 + 70 + 30 + 10 + 5 = 151.
            /// </summary>
            public void FillStats()
            {
                
                if(Nodes.Count < 3)
                {
                    Stats.X = -1;
                    return;
                }

                var node1 = Nodes[1];
                var next1Count = node1.Next.Count;
                var obj1 = node1.MetaObject;
                Stats.C1 = obj1.Data.Cost;
                Stats.K1_1 = Logic.GetK1(_model, _staticData, obj1);
                if(obj1.WithVirus) Stats.K2_1 = 30;
                if(obj1.WithFog) Stats.K3_1 = 70;

                var node2 = Nodes[2];
                var obj2    = node2.MetaObject;
                Stats.C2 = obj2.Data.Cost;
                Stats.K1_2 = Logic.GetK1(_model, _staticData, obj2);
                if(obj2.WithVirus) Stats.K2_2 = 30;
                if(obj2.WithFog) Stats.K3_2 = 70;  

                // P1 comes from the root's outgoing branch on this path.
                Stats.P1 = Branches[0].Data.P1;

                switch(next1Count)
                {
                    case 1:
                        Stats.W = 20;
                        break;
                    case 2:
                        Stats.W = 10;
                        break;
                    default:
                        Stats.W = 0;
                        break;
                }
                if(obj1.WithFog)
                {
                    Stats.Y1 = Stats.K3_1;
                }else
                {
                    Stats.Y1 = Stats.C1 * Stats.K1_1 + Stats.K2_1;
                }
                if(obj2.WithFog)
                {
                    Stats.Y2 = Stats.K3_2;
                }else
                {
                    Stats.Y2 = Stats.C2 * Stats.K1_2 + Stats.K2_2;
                }

                // The integer Range leaves out its upper bound, so RND is 0 to 20.
                Stats.RND = UnityEngine.Random.Range(0, 21);
                
                Stats.X = Stats.Y1 + Stats.Y2 + Stats.P1 + Stats.W + Stats.RND;
            }

            public override string ToString()
            {
                string n = "";
                for(int i = 0; i < Nodes.Count; i++)
                {
                    n += $"->{Nodes[i].MetaObject.Data.Type}.{Nodes[i].Id}";
                }
                return n;
            }
        }

        /// <summary>
        /// Scores every root-to-leaf path and asks AverageValues for per-path offsets from
        /// P2_VALUES that pull the X scores toward a shared mean. Each offset is written as P1 of
        /// its path's last branch. When paths share a last branch, the later path in the list sets
        /// it.
        /// </summary>
        List<Path> FillPaths(MetaTree tree)
        {
            List<Path> paths = GetPaths(tree.RootNode);
            
            // This also keeps AverageValues from reading the first element of an empty array.
            if(paths.Count == 0) return paths;
            
            var averageX = 0f;
            foreach(var path in paths)
            {                
                path.FillStats();
                averageX += path.Stats.X;
            }
            averageX /= paths.Count;
            
            var xValues = new float[paths.Count];
            for(int i = 0; i < paths.Count; i++)
            {
                var path = paths[i];
                xValues[i] = path.Stats.X;
            }

            var deltas = AverageValues(xValues, _p.P2_VALUES);

            for(int i = 0; i < paths.Count; i++)
            {
                paths[i].Stats.P2 = deltas[i];
            }

            foreach(var path in paths)
            {
                // Each listed path has at least one branch, because GetPaths only starts a path
                // when the root has a next branch.
                var b = path.Branches.LastItem();
                b.Data.P1 = path.Stats.P2;
            }

            return paths;
        }        

        /// <summary>
        /// Clears the virus flag, the fog flag or both on every node of the model's tree, as chosen
        /// by the two flags.
        /// </summary>
        public static void ClearMetaObjects(Model m, TreeGenerationParams p, bool removeFog, bool removeVirus)
        {
            foreach(var row in m.MetaModel.Tree.Rows)
            {
                foreach(var obj in row)
                {
                    if(removeVirus)
                        obj.MetaObject.WithVirus = false;
                    if(removeFog)
                        obj.MetaObject.WithFog = false;
                }
            }            
        }

        /// <summary>
        /// If Logic finds no final node, no branch changes.
        /// </summary>
        public static void SetFinalRoads(Model m, TreeGenerationParams p)
        {
            var finalNode = Logic.GetFinalNode(m.MetaModel.Tree);
            if(finalNode != null)
            {
                foreach(var branch in finalNode.FromOthers)
                {
                    branch.Data.P1 = Logic.GetFinalPathValue(m, p);
                }
            }
        }


        /// <summary>
        /// Gives how far value must rise to end equal to the average after the rise; raising one of
        /// count values lifts the average by the rise divided by count. Example: average 10, count
        /// 4, value 7 gives 4 × 3 / 3 = 4, and 7 + 4 = 11 equals the new average 10 + 4/4. A
        /// negative result means value is already above the average.
        /// </summary>
        public static float GetSafeAveragingZone(float value, float average, int count)
        {
            var delta = average - value;
            return (count * delta) / (count - 1);
        }

        /// <summary>
        /// Picks an offset from possibleChanges for each value so the adjusted values cluster
        /// around their mean. Each candidate is tried as the first value's offset, and the others
        /// are then set in two passes. The trial with the smallest total absolute distance from its
        /// mean wins, the earlier one on ties. Example: values [10, 4] with changes [0, 5]. Offset
        /// 0 aims value 4 at 10, the closest step is 5, the mean is 9.5 and the sum is 1. Offset 5
        /// gives 15 and 9, mean 12, sum 6. So [0, 5] is returned. values must not be empty.
        /// </summary>
        public static int[] AverageValues(float[] values, int[] possibleChanges)
        {
            var length = values.Length;

            var bestDeltas = new int[length];           
            float bestSum = float.MaxValue;

            float newAverage;

            foreach(var ch1 in possibleChanges)
            {
                var changes = new int[values.Length];
                changes[0] = ch1;                
                
                // The first value's adjusted level is the target the first pass pulls the others
                // toward; newAverage1 tracks the mean of all adjusted values.
                var average1 = values[0] + changes[0];
                var newAverage1 = 0f;
                for(int i = 0; i < length; i++)
                {
                    newAverage1 += values[i] + changes[i];
                }
                newAverage1 /= length;

                // check other options
                for(int i = 1; i < length; i++)
                {
                    var v = changes[i];
                    var value = values[i];

                    // A value already above the target keeps its offset. Otherwise it takes the
                    // step closest to the gap, the earliest one on ties. The running mean is then
                    // patched by swapping the old term for the new one.
                    var delta = average1 - (value + v);
                    
                    //result is less than zero, nothing to do here
                    if(delta < 0) continue;                                        
                                        
                    var bestDelta = float.MaxValue;
                    for(int j = 0; j < possibleChanges.Length; j++)
                    {
                        var newDelta = Math.Abs(delta - possibleChanges[j]);
                        if(newDelta < bestDelta)
                        {
                            bestDelta = newDelta;
                            changes[i] = possibleChanges[j];
                        }
                    }
                    
                    // поиск нового average
                    newAverage1 -= (value + v) / length;
                    newAverage1 += (value + changes[i]) / length;
                    
                }

                newAverage = newAverage1;

                // The second pass aims at the mean instead. Each value may only move up to a
                // larger step, picked close to the rise that would make it equal the mean. delta
                // is measured against the mean left by the first pass, while newAverage follows
                // the changes made here.
                for(int i = 1; i < values.Length; i++)
                {
                    var value = values[i];
                    var delta = GetSafeAveragingZone(value + changes[i], newAverage1, length);

                    if(delta < 0) continue;
                    
                    var bestDelta = float.MaxValue;
                    for(int j = 0; j < possibleChanges.Length; j++)
                    {
                        var newDelta = Math.Abs(delta - possibleChanges[j]);
                        if(newDelta <= bestDelta)
                        {
                            bestDelta = newDelta;
                            // Ties go to the later step here, and bestDelta moves to the candidate
                            // even when its step is not taken.
                            if(changes[i] < possibleChanges[j])
                            {
                                newAverage -= (value + changes[i]) / length;
                                changes[i] = possibleChanges[j];
                                newAverage += (value + changes[i]) / length;
                            }
                        }
                    }
                }

                newAverage1 = newAverage;
                // замеряем сумму дельт и возвращаем лучший набор
                float testSum = 0;
                // Scores the trial by total absolute distance from its final mean; bestDeltas
                // keeps this trial's changes array itself.
                for(int i = 0; i < length; i++)
                {
                    testSum += Math.Abs(newAverage1 - (values[i] + changes[i]));
                }

                if(testSum < bestSum)
                {
                    bestSum = testSum;
                    bestDeltas = changes;
                }
            }

            return bestDeltas;
        }

        /// <summary>
        /// Collects the data of every branch entering the row, by node order and then by branch
        /// order; FillRow3 sets P1 through these entries.
        /// </summary>
        List<BranchData> GetBranches(List<Node> nodes)
        {
            var list = new List<BranchData>();
            foreach(var o in nodes)
            {
                foreach(var fo in o.FromOthers)
                {
                    list.Add(fo.Data);
                }
            }
            return list;
        }

        /// <summary>
        /// Lists one path for each route from the root to a node with no next branch; a root with
        /// no next branches gives an empty list.
        /// </summary>
        static List<Path> GetPaths(Node root)
        {
            List<Path> paths = new List<Path>();
            if(root.Next.Count > 0)
            {
                var path0 = new Path();
                path0.Nodes.Add(root);
                paths.Add(path0);

                FillPathsRecursively(path0, ref paths);
            }

            return paths;
        }
      
        /// <summary>
        /// For each branch after the first, copies start, adds that branch and recurses on the
        /// copy; only then is start extended along the first branch, so every copy keeps the right
        /// prefix. Example: a root with leaves a and b yields root-&gt;b as a copy and root-&gt;a
        /// as start itself. A node that several routes reach appears once per route.
        /// </summary>
        static void FillPathsRecursively(Path start, ref List<Path> allPaths)
        {            
            var lastNode = start.Nodes.LastItem();

            for(int i = 1; i < lastNode.Next.Count; i++)
            {
                var next = lastNode.Next[i];
                var c = start.CreateCopy();
                c.AddBranch(next);
                allPaths.Add(c);

                FillPathsRecursively(c, ref allPaths);
            }

            if(lastNode.Next.Count > 0)
            {                
                start.AddBranch(lastNode.Next[0]);
                FillPathsRecursively(start, ref allPaths);
            }
        }

        #region limits update
        /// <summary>
        /// Sets the range for a tree-wide pick: from startIndex up to max - 2, exclusive, never
        /// below startIndex, so the last two rows are never chosen. If startIndex is at or past max
        /// - 2, no rows are available.
        /// </summary>
        void UpdateIndices(int startIndex, int max)
        {
            _startIndex = startIndex;
            _endIndex = max - 2;
            _endIndex = UnityEngine.Mathf.Max(_startIndex, _endIndex);
            _availableRows = UnityEngine.Mathf.Max(_endIndex - _startIndex, 0);
        }

        /// <summary>
        /// Stay at -1 until the first UpdateIndices call.
        /// </summary>
        int _startIndex = -1;
        int _endIndex = -1;
        int _availableRows = -1;
        #endregion
    
    }
}
