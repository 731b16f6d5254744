/*
 * Declares an ActiveComponent subclass whose body consists only of seven private string constants,
 * with no methods, fields or event wiring of its own.
 */
using App.Models;
using App.Stats;
using App.Views.Meta;
using Unity.Components.Scene;


namespace App.Controllers
{
    public class AchievementsController : ActiveComponent
    {
        private const string VISION = "vision";
        private const string TRACK = "track";
        private const string TUTORIAL = "tutorial";
        private const string LEVEL1 = "level1";
        private const string LEVEL2 = "level2";
        private const string LEVEL3 = "level3";
        private const string LEVEL3_2 = "level3_2";
    }
}
