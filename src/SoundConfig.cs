/*
 * Holds the sound resource paths and audio constants used by gameplay and menus. A single path
 * names one clip, while an array lists interchangeable variants of the same effect, from two to
 * four entries. Fade times, engine pitch limits and music keys are constants, so code using them
 * takes the values at compile time. The static path fields, by contrast, can be reassigned at
 * runtime.
 */
using UnityEngine;

public class SoundConfig
{ 
    /// <summary>
    /// Four variants; which one plays is left to the caller.
    /// </summary>
    public static string[] Stars = new string[] {
        "UI/InCell_Star",
        "UI/InCell_Star_1",
        "UI/InCell_Star_2",
        "UI/InCell_Star_3"
    };

    ////Racing

    public static string ObstacleBack = "UI/InCell_RedMiss";

    /// <summary>
    /// hit
    /// </summary>
    public static string[] Obstacle = new string[] {
        "UI/InCell_RedAttack_1",
        "UI/InCell_RedAttack_2"
    };

    public static string[] Bonus = new string[] {
        "UI/InCell_Resources_1",
        "UI/InCell_Resources_2",
        "UI/InCell_Resources_3"
    };

    public static string[] Speed = new string[] {
        "UI/InCell_GreenOK",
        "UI/InCell_GreenOK_1",
        "UI/InCell_GreenOK_2",
        "UI/InCell_GreenOK_3"
    };
    public static string SpeedBack = "UI/InCell_GreenMiss";

    public static string[] Countdown = new string[] {
        "UI/InCell_Count1",
        "UI/InCell_Count1_1",
        "UI/InCell_Count1_2",
        "UI/InCell_Count1_3"
    };
    /// <summary>
    /// Kept apart from the Countdown variants, which all share the Count1 clip name.
    /// </summary>
    public static string CountdownGo = "UI/InCell_CountGo";

    public static string Click = "UI/InCell_Click";

    public static string ShopWindowOpen = "UI/InCell_WindowPopup";
    public static string TooltipWindowOpen = "UI/InCell_Place";

    public static string Purchase = "UI/InCell_BuyButton";

    public static string ArrivingOnVirusOrgannelle = "UI/InCell_VirusOnObject";
    public static string FogDissapear = "UI/InCell_Fog";

    public static string MovingToOrgannelle = "UI/InCell_EngineMissionStart";
    public static string ArrivingToOrgannelle = "UI/InCell_EngineMissionEnd";

    public static string StatusProgress = "UI/InCell_CellProgress";


    /// <summary>
    /// Fade-in and fade-out are equal, and LongFadeOut is 3.75 times as long.
    /// </summary>
    public const float FadeIn = 0.8f;
    public const float FadeOut = 0.8f;
    public const float LongFadeOut = 3f;

    /// <summary>
    /// Ends with a slash so that a dialog name can be appended directly.
    /// </summary>
    public const string DialogsFolder = "Dialogs/";

    public static string StartMenu = "UI/InCell_IntroAtmosphere";
    public static string MetaGame1 = "UI/InCell_MetagameAmbient";
    public static string MetaGame2 = "UI/InCell_MetagameHeart";
    public static string[] RacingSlide = new string[] {
        "UI/InCell_Slide",
        "UI/InCell_Slide_1",
        "UI/InCell_Slide_2",
        "UI/InCell_Slide_3"
    };
    public static string OrganelleHover = "UI/InCell_OrganellPoint";
    public static string Message = "UI/InCell_Message";

    /// <summary>
    /// Plain keys rather than UI/ resource paths.
    /// </summary>
    public const string MetagameMusic = "menu";
    public const string RacingMusic = "racing";

    /// <summary>
    /// Engine pitch is bounded between 0.5 and 2, that is, half to double playback speed.
    /// </summary>
    public const float EngineMinPitch = 0.5f;
    public const float EngineMaxPitch = 2f;
    public const float EngineWorkTime = 6f;
    public const string EngineSound = "UI/InCell_Engine";

    public static string[] ProjectileLaunch = new string[] {
        "UI/InCell_Ball_Launch",
        "UI/InCell_Ball_Launch_1",
        "UI/InCell_Ball_Launch_2"
    };

    public static string[] ProjectileCollision = new string[] {
        "UI/InCell_Ball_Impact",
        "UI/InCell_Ball_Impact_1",
        "UI/InCell_Ball_Impact_2"
    };


    public static string CutSceneDefeat = "UI/InCell_Cutscene_Defeat";
    public static string CutSceneWin = "UI/InCell_Cutscene_Win";
    public static string CutSceneAttack = "UI/InCell_Cutscene_Virus_Attack";
}
