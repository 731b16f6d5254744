/*
 * Reports gameplay and device facts as Unity Analytics custom events, each sent through
 * CustomEvent with its number stored under a "value" parameter. OnInit subscribes to complexity
 * selection and sends the launch number, gamepad presence, and the device and graphics names;
 * quitting sends the real time since startup. RegisterGameResult is static: it flattens a stack of
 * game steps into GameStats, serializes that to JSON and puts the JSON inside the event name.
 */
using System;
using System.Collections.Generic;
using App.Controllers;
using App.Data;
using App.Models;
using Newtonsoft.Json;
using Unity.Components.Logs;
using UnityEngine;
using UnityEngine.Analytics;

namespace App.Stats
{
    public class AnalyticsController : ActiveComponent
    {
        private void OnComplexitySelected()
        {
            // The complexity goes into the event name, so each level is counted as a separate
            // event with value 1.
            CustomEvent(string.Format("Design:Complexity:{0}", _model.ComplexitySet.Complexity), 1f);
        }

        [Serializable]
        private class StepStats
        {
            public string target;
            public bool virus;
            public bool fog;

            public int roadP1;

            public List<string> items = new List<string>();

            public int number;
            public int score;

            public float starttime;
            public float startprotein;

            public float endtime;
            public float endprotein;

            /// <summary>
            /// i is the step's position in the game. roadP1 stays -1 when the step has no branch,
            /// and target, score, times, protein and items keep their defaults when there is no
            /// racing result or it has no meta object.
            /// </summary>
            public StepStats(int i, GameStep step)
            {
                virus = step.NodeWithVirus;
                fog = step.NodeWithFog;
                roadP1 = -1;

                if (step.Branch != null)
                {
                    roadP1 = step.Branch.Data.P1;
                }

                number = i;

                RacingResult racingResult = step.RacingResult;
                if (racingResult != null && racingResult.MetaObject != null)
                {
                    target = racingResult.MetaObject.Data.Type.ToString();
                    score = racingResult.Score;
                    starttime = racingResult.StartOutrunTime;
                    endtime = racingResult.EndOutrunTime;
                    startprotein = racingResult.StartPoints;
                    endprotein = racingResult.EndPoints;
                    foreach (ItemType it in racingResult.Items)
                    {
                        items.Add(it.ToString());
                    }
                }
            }
        }

        [Serializable]
        private class GameStats
        {
            public GameResults result;
            public List<StepStats> steps = new List<StepStats>();

            public GameStats(GameResults gr, Stack<GameStep> stepsStack)
            {
                result = gr;

                // A Stack enumerates from the most recently pushed step, so numbering counts down
                // from Count, and Reverse then puts the oldest step first. Example: steps pushed
                // A, B, C enumerate as C3, B2, A1 and end as A1, B2, C3.
                var number = stepsStack.Count;
                foreach (GameStep step in stepsStack)
                {
                    steps.Add(new StepStats(number, step));
                    number--;
                }

                steps.Reverse();
            }
        }

        public static void RegisterGameResult(GameResults gr, Stack<GameStep> steps)
        {
            var statsJson = string.Empty;

            // If building or serializing the stats throws, the error is logged and the event is
            // still sent with an empty JSON part.
            try
            {
                statsJson =
                    JsonConvert.SerializeObject(new GameStats(gr, steps), Formatting.None,
                        GlobalSettings.SerializerSettings);
            }
            catch (Exception e)
            {
                Log.Error("while gathering stats {0} {1}", e.Message, e.StackTrace);
            }

            var win = gr.IsWin;
            // Example: a win yields a name like "GameResult:win:{...}" with value 1; any other
            // result uses "def" and value 0.
            var evname = string.Format("GameResult:{0}:{1}", win ? "win" : "def", statsJson);

            Log.Debug(evname);
            CustomEvent(evname, win ? 1 : 0);
        }

        private static void CustomEvent(string name, float value)
        {
            Analytics.CustomEvent(name, new Dictionary<string, object>
            {
                { "value", value }
            });
        }

        protected override void OnInit()
        {
            _model.ComplexitySelectedEvent.AddListener(OnComplexitySelected);

            CustomEvent("Start:LNumber", _model.PersistentModel.LaunchNumber);

            CustomEvent("Gamepad:Present", InputController.IsGamepad() ? 1 : 0);
            CustomEvent("Device:" + SystemInfo.deviceModel, 1f);
            CustomEvent("GraphicsDeviceName:" + SystemInfo.graphicsDeviceName, 1f);
            CustomEvent("GraphicsDeviceVendor:" + SystemInfo.graphicsDeviceVendor, 1f);
        }

        private void OnApplicationQuit()
        {
            CustomEvent("Quit:Time", Time.realtimeSinceStartup);
        }
    }
}
