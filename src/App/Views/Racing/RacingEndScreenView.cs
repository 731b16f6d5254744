/*
 * Fills the race result screen. A localized stats template gets colored rich-text values for
 * obstacle hits, speed-pad misses and the bonus percentage. Then come the point and time changes
 * since the race began, the object's name and the animated stars for the score.
 */
using App.Models;
using Localization;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace App.Views.Racing
{
    public class RacingEndScreenView : BasicView
    {
        [SceneBind("OrganelleName")] private Text _organelleName;
        [SceneBind("ProteinCounter")] private Text _proteinText;
        [SceneBind("TimeCounter")] private Text _timeText;
        [SceneBind("RacingStatsText")] private Text _statsText;
        [SceneBind("HelmetUI/Stars", true, true)] private StarsView _stars;

        private string _originalStatsText;
        private const string COLOR_GOOD = "#32FF00FF";
        private const string COLOR_BAD = "#ff0000ff";

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this, this.transform);
            _stars.Init();
            // Literal backslash-n pairs in the resource text become real newlines, and the
            // template is kept so each UpdateData starts from unsubstituted text.
            _originalStatsText = TextResources.GetString("RacingStats").Replace(@"\n", "\n");
        }

        protected override void OnACEnabled()
        {
            _stars.Enable();
        }

        protected override void OnACDisabled()
        {
            _stars.Disable();
        }

        public void UpdateData(RacingResult result)
        {
            string newStats = _originalStatsText;

            // 7 of 9 bonuses gives 77.8, rounded to 78; with zero total bonuses the value is still
            // computed but not used, as the placeholder gets a dash.
            int bonusPercent = Mathf.RoundToInt(100f*result.BonusesGathered/result.TotalBonuses);

            int i = result.ObstacleHitCount;
            string color = string.Empty;
            // Any hit count above zero shows red; zero shows green.
            color = i > 0 ? COLOR_BAD : COLOR_GOOD;
            newStats = newStats.Replace("%OBSTACLES%", string.Format("<color={0}>{1}</color>", color, i));

            i = result.SpeedMissCount;
            color = i > 0 ? COLOR_BAD : COLOR_GOOD;
            newStats = newStats.Replace("%SPEEDPADS%", string.Format("<color={0}>{1}</color>", color, i));

            i = bonusPercent;
            // The bonus percentage is always shown in green.
            color = COLOR_GOOD;
            if (result.TotalBonuses != 0)
                newStats = newStats.Replace("%BONUSES%", string.Format("<color={0}>{1}%</color>", color, i));
            else
                newStats = newStats.Replace("%BONUSES%", "–");

            _statsText.text = newStats;

            // Differences from the values at race start, passed through ResourcesView's
            // formatting.
            float points = result.Resources.Points - result.StartPoints;
            float time = result.Resources.Time - result.StartOutrunTime;
            points = ResourcesView.GetFormattedPoints(points);
            time = ResourcesView.GetFormattedTime(time);

            // The sign is built by hand from the absolute value, so a change of -3 shows "-3" and
            // 0 shows "+0".
            _proteinText.text = (points >= 0 ? "+" : "-") + Mathf.Abs(points);
            _timeText.text = (time >= 0 ? "+" : "-") + Mathf.Abs(time);
            _organelleName.text = result.MetaObject.Data.Name.ToString();
            _stars.ShowStarsWithAnimation(result.Score);
            
        }
    }
}
