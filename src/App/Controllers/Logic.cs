using App.Controllers.Meta;
using App.Data;
using App.Models;
using Localization;
using Unity.Components.Logs;
using UnityEngine;

namespace App.Controllers
{
    /// <summary>
    /// The game rules: difficulty and tutorial tests, the map's final node, purchases, item
    /// effects, scores and the end of the game. Items act through ItemData.Value: lasting effects
    /// add up the values of every owned item of their type; one-time effects use an item once and
    /// mark it WasApplied.
    /// </summary>
    public static class Logic
    {
        /// <summary>
        /// The level that plays as the tutorial: the first one, always open.
        /// </summary>
        private const Complexity TUTORIAL_COMPLEXITY = Complexity.Easy;

        /// <summary>
        /// The row that FillRow2 fills from GetMetaGameTutorialRow in the tutorial.
        /// </summary>
        private const int META_GAME_TUTORIAL_ROW_INDEX = 2;

        /// <summary>
        /// Trees with fewer rows are drawn without the shift of the first row.
        /// </summary>
        private const int SMALL_TREE_ROWS = 4;

        private const int MEDIUM_PATH_VALUE = 30;
        private const int HARD_PATH_VALUE = 60;

        //
        // Start of a game
        //

        /// <summary>
        /// Gives the model its first tree: the root row and one node.
        /// </summary>
        public static void FillModelWithInitialData(Model m)
        {
            m.MetaModel.Tree = MetaTreeGenerator.Generate();
        }

        /// <summary>
        /// Sets the level's data and starting resources, then fires ComplexitySelectedEvent.
        /// </summary>
        public static void SelectComplexity(Model m, StaticData sd, Complexity c)
        {
            m.ComplexitySet = sd.GetSet(c);
            Log.Debug("logic: complexity {0} selected", c);
            m.Resources.Add(m.ComplexitySet.StartPoints, m.ComplexitySet.StartTime, "start of the game");
            m.ComplexitySelectedEvent.Invoke();
        }

        /// <summary>
        /// A level needs its data; Easy is always open, every other level once the one before it
        /// was won with at least one star.
        /// </summary>
        public static bool IsComplexityAvailable(Model m, Complexity c, StaticData sd)
        {
            if (sd.GetSet(c) == null)
            {
                return false;
            }

            if (c == Complexity.Easy)
            {
                return true;
            }

            return m.PersistentModel.StarsHistory[c - 1] > 0;
        }

        /// <summary>
        /// True after a relaunch within the same run of the app.
        /// </summary>
        public static bool IsRestarted(Model m)
        {
            return m.InstanceModel.LaunchNumber > 1;
        }

        public static bool IsFirstLaunchEver(Model m)
        {
            return m.IsFirstLaunch;
        }

        //
        // Tutorial
        //

        /// <summary>
        /// False while no level is chosen.
        /// </summary>
        public static bool IsTutorial(Model m)
        {
            return m.ComplexitySet != null && m.ComplexitySet.Complexity == TUTORIAL_COMPLEXITY;
        }

        public static bool IsMedium(Model m)
        {
            return m.ComplexitySet != null && m.ComplexitySet.Complexity == Complexity.Medium;
        }

        public static bool IsMetaGameTutorial(Model m)
        {
            return IsTutorial(m);
        }

        public static bool IsMetaGameTutorialRow(Model m, int row)
        {
            return IsTutorial(m) && row == META_GAME_TUTORIAL_ROW_INDEX;
        }

        /// <summary>
        /// The objects of the tutorial row, one per node from the left; further nodes get standard
        /// objects.
        /// </summary>
        public static MetaObjectType[] GetMetaGameTutorialRow()
        {
            return new[] { MetaObjectType.Mitochondrion, MetaObjectType.Ribosome, MetaObjectType.Golgi };
        }

        /// <summary>
        /// The first racing of the tutorial (its step is pushed before the racing starts).
        /// </summary>
        public static bool IsRacingTutorial(Model m)
        {
            return IsTutorial(m) && m.GameplaySteps.Count == 1;
        }

        public static bool IsRacingControlTutorial(Model m)
        {
            return IsTutorial(m) && m.GameplaySteps.Count == 2;
        }

        /// <summary>
        /// The first racing of a level whose racings spawn projectiles.
        /// </summary>
        public static bool IsShootingTutorial(Model m)
        {
            return m.ComplexitySet.RacingParams.SpawnProjectiles && m.GameplaySteps.Count == 1;
        }

        /// <summary>
        /// No shop in the tutorial before its first racing.
        /// </summary>
        public static bool IsShopHidden(Model m)
        {
            return IsTutorial(m) && m.GameplaySteps.Count == 0;
        }

        public static bool IsFogGenerationDisabled(Model m)
        {
            return IsTutorial(m);
        }

        public static bool IsVirusGenerationDisabled(Model m, StaticData sd)
        {
            return IsTutorial(m);
        }

        //
        // Map
        //

        public static bool IsFinalRacing(Model m)
        {
            return m.GameplaySteps.Count > 0 && m.GameplaySteps.Peek().RacingParams.IsFinal;
        }

        /// <summary>
        /// A branch is final when it leads to the nucleus; null is not final.
        /// </summary>
        public static bool IsFinal(Branch b)
        {
            return b != null && IsFinal(b.Destination.MetaObject);
        }

        /// <summary>
        /// The nucleus fills the last row of the map.
        /// </summary>
        public static bool IsFinal(MetaObject mo)
        {
            return mo.Data.Type == MetaObjectType.Nucleus;
        }

        /// <summary>
        /// The first nucleus node of the map, or null while the last row is not built.
        /// </summary>
        public static Node GetFinalNode(MetaTree tree)
        {
            foreach (var row in tree.Rows)
            {
                foreach (var node in row)
                {
                    if (node.MetaObject != null && IsFinal(node.MetaObject))
                    {
                        return node;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when the nucleus is one step from the root.
        /// </summary>
        public static bool IsOnLastStep(MetaTree tree)
        {
            foreach (var node in tree.NextFromRootNodes)
            {
                if (IsFinal(node.MetaObject))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsSmallTree(MetaTree tree)
        {
            return tree.Data.TotalRows < SMALL_TREE_ROWS;
        }

        /// <summary>
        /// Size of the row to add when the tree has rowCount rows: 3 to 5 nodes, then the single
        /// nucleus node as row TotalRows - 1, then no more rows.
        /// </summary>
        public static int GetRowSize(Model m, MetaTree tree, int rowCount)
        {
            var maxRows = tree.Data.TotalRows;
            if (rowCount < maxRows - 1)
            {
                return Random.Range(3, 6);
            }
            if (rowCount == maxRows - 1)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Path weight of a map object: its K1 plus the values of IncreaseObjectWeight items.
        /// </summary>
        public static float GetK1(Model m, StaticData sd, MetaObject mo)
        {
            return mo.K1 + GetItemsValue(m, ItemType.IncreaseObjectWeight);
        }

        /// <summary>
        /// P1 of the roads into the nucleus: the params' FinalPathValue less the EasyFinalRoads
        /// values, as one of the road grades 0, 30 and 60 that racing knows.
        /// </summary>
        public static int GetFinalPathValue(Model m, TreeGenerationParams p)
        {
            var value = p.FinalPathValue - GetItemsValue(m, ItemType.EasyFinalRoads);
            if (value >= HARD_PATH_VALUE)
            {
                return HARD_PATH_VALUE;
            }
            if (value >= MEDIUM_PATH_VALUE)
            {
                return MEDIUM_PATH_VALUE;
            }
            return 0;
        }

        /// <summary>
        /// True when fog hides the node; a RevealFog item lets the player see into fog.
        /// </summary>
        public static bool IsFogVisible(Model m, Node node)
        {
            return node.MetaObject.WithFog && !HasItem(m, ItemType.RevealFog);
        }

        //
        // Resources and shop
        //

        /// <summary>
        /// Amounts come signed (a withdrawal is negative); the totals stop at 0.
        /// </summary>
        public static void Withdraw(App.Models.Resources r, float points, float time, string reason)
        {
            r.Add(points, time, reason);
        }

        /// <summary>
        /// The price is TimeCost when above 0, else PointsCost. Time must stay above 0 after paying,
        /// since the game ends with no outrun time left.
        /// </summary>
        public static bool IsPurchasePossible(App.Models.Resources r, ItemData d)
        {
            if (d.TimeCost > 0)
            {
                return r.Time > d.TimeCost;
            }
            return r.Points >= d.PointsCost;
        }

        /// <summary>
        /// Pays for the item when possible.
        /// </summary>
        public static bool Purchase(App.Models.Resources r, ItemData d, string reason)
        {
            if (!IsPurchasePossible(r, d))
            {
                return false;
            }

            if (d.TimeCost > 0)
            {
                r.Add(0, -d.TimeCost, reason);
            }
            else
            {
                r.Add(-d.PointsCost, 0, reason);
            }
            return true;
        }

        public static void AddItem(Model m, Item item)
        {
            m.Items.Add(item);
            int count;
            m.ItemsCount.TryGetValue(item.Data.Type, out count);
            m.ItemsCount[item.Data.Type] = count + 1;
        }

        /// <summary>
        /// Applies the immediate effect of a bought item: RevealFog clears the fog of the map,
        /// EasyFinalRoads lowers the roads into the nucleus. Other items act later through the
        /// rules below.
        /// </summary>
        public static void ApplyItem(Model m, ViewModel vm, Item item, StaticData sd)
        {
            switch (item.Data.Type)
            {
                case ItemType.RevealFog:
                    MetaDataGenerator.ClearMetaObjects(m, m.ComplexitySet.TreeParams, true, false);
                    item.WasApplied = true;
                    vm.FogCleared.Invoke();
                    vm.RedrawMetaObjectRequest.Invoke();
                    break;

                case ItemType.EasyFinalRoads:
                    MetaDataGenerator.SetFinalRoads(m, m.ComplexitySet.TreeParams);
                    item.WasApplied = true;
                    vm.RedrawFinalRoadsRequest.Invoke();
                    break;
            }
            Log.Debug("logic: item {0} applied", item.Data.Type);
        }

        /// <summary>
        /// The item's DescriptionGame text with {0} replaced by its Value.
        /// </summary>
        public static string GetFormattedDescriptionGame(ItemData d, Model m)
        {
            return string.Format(TextResources.GetString(d.DescriptionGame), d.Value);
        }

        //
        // Racing
        //

        /// <summary>
        /// The chasing virus wave runs unless an unused DisableVirusWave item is owned (used up by
        /// ApplyRacingResults).
        /// </summary>
        public static bool IsVirusActiveInRacing(Model m)
        {
            return FindUnusedItem(m, ItemType.DisableVirusWave) == null;
        }

        /// <summary>
        /// Added to the average speed: the values of IncreaseAverageSpeed items, 0 without.
        /// </summary>
        public static float GetAverageSpeedBonus(Model m)
        {
            return GetItemsValue(m, ItemType.IncreaseAverageSpeed);
        }

        /// <summary>
        /// On the final racing an unused FinalShield absorbs the gate hit and is used up.
        /// </summary>
        public static bool TryToHandleCollisionWithShield(Model m, RacingParams p)
        {
            if (!p.IsFinal)
            {
                return false;
            }

            var shield = FindUnusedItem(m, ItemType.FinalShield);
            if (shield == null)
            {
                return false;
            }

            shield.WasApplied = true;
            Log.Debug("logic: gate hit absorbed by the final shield");
            return true;
        }

        /// <summary>
        /// Added to the negative ObstacleSpeedDelta: the values of DecreaseObstacleSlowdown items.
        /// </summary>
        public static float GetObstacleDecreaseDiscount(Model m)
        {
            return GetItemsValue(m, ItemType.DecreaseObstacleSlowdown);
        }

        /// <summary>
        /// Speed gained per protein bonus: the values of IncreaseSpeedOnPoints items.
        /// </summary>
        public static float GetSpeedIncreaseOnPoints(Model m)
        {
            return GetItemsValue(m, ItemType.IncreaseSpeedOnPoints);
        }

        /// <summary>
        /// FailObjectSpeed + StepNumber * FailObjectSpeedIncreasePerStep (the params' tooltip).
        /// </summary>
        public static float GetFailObjectSpeed(RacingParams p, RacingGenerationParams gp)
        {
            return gp.FailObjectSpeed + p.StepNumber * gp.FailObjectSpeedIncreasePerStep;
        }

        /// <summary>
        /// 1 to 3 stars from v = percent of bonuses gathered (100 on a track without bonuses) less
        /// RacingScoreFailsK per fail: 3 from RacingScoreS2, 2 from RacingScoreS1, else 1.
        /// </summary>
        public static int CalculateRacingScore(int fails, int gathered, int total, RacingGenerationParams p)
        {
            var percent = total > 0 ? 100f * gathered / total : 100f;
            var v = percent - p.RacingScoreFailsK * fails;
            if (v >= p.RacingScoreS2)
            {
                return 3;
            }
            if (v >= p.RacingScoreS1)
            {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// Commits a finished racing and uses up one DisableVirusWave item.
        /// </summary>
        public static void ApplyRacingResults(Model m, RacingResult result)
        {
            result.WasApplied = true;
            var item = FindUnusedItem(m, ItemType.DisableVirusWave);
            if (item != null)
            {
                item.WasApplied = true;
            }
        }

        //
        // End of the game
        //

        /// <summary>
        /// Won: the racing to the nucleus is done, whatever outrun time is left (MetaGameController
        /// checks the win before the failure).
        /// </summary>
        public static bool IsGameEnded(Model m)
        {
            if (m.GameplaySteps.Count == 0)
            {
                return false;
            }

            var step = m.GameplaySteps.Peek();
            return step.RacingParams.IsFinal && step.RacingResult != null && step.RacingResult.WasApplied;
        }

        public static bool IsGameFailed(App.Models.Resources r)
        {
            return r.Time <= 0;
        }

        /// <summary>
        /// Stars of a won game: the rounded mean of its racing scores, 1 to 3.
        /// </summary>
        public static int CalculateFinalScore(Model m)
        {
            var sum = 0;
            var count = 0;
            foreach (var step in m.GameplaySteps)
            {
                if (step.RacingResult != null)
                {
                    sum += step.RacingResult.Score;
                    count++;
                }
            }

            var mean = count > 0 ? (float)sum / count : 0f;
            return Mathf.Clamp(Mathf.RoundToInt(mean), 1, 3);
        }

        //
        // Carousels
        //

        /// <summary>
        /// An item with a start button; it ends only by that button.
        /// </summary>
        public static bool IsCarouselItemInteractible(CarouselItem item)
        {
            return item != null && !string.IsNullOrEmpty(item.ButtonText);
        }

        //
        // Items
        //

        private static bool HasItem(Model m, ItemType t)
        {
            return m.ItemsCount.ContainsKey(t);
        }

        private static float GetItemsValue(Model m, ItemType t)
        {
            var value = 0f;
            foreach (var item in m.Items)
            {
                if (item.Data.Type == t)
                {
                    value += item.Data.Value;
                }
            }
            return value;
        }

        private static Item FindUnusedItem(Model m, ItemType t)
        {
            foreach (var item in m.Items)
            {
                if (item.Data.Type == t && !item.WasApplied)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
