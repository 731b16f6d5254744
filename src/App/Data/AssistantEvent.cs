namespace App.Data
{
    /// <summary>
    /// Events that may start an assistant action. None is what a failed parse of a carousel slide
    /// name leaves behind.
    /// </summary>
    public enum AssistantEvent
    {
        None,
        Introduction,
        MetagameStart,
        BeginRacing,
        BeginRacingToNucleus,
        ArrivingOnFog,
        ArrivingOnVirus,
        ArrivingOnCentrosome,
        ArrivingOnGolgi,
        ArrivingOnLysosome,
        ArrivingOnMitochondrion,
        ArrivingOnRibosome,
        ArrivingOnVesicle,
        ShopHowTo,
        ShopClose,
        ShopCloseNucleusReady,
        Start,
        Finish,
        FinalFinish,
        LowTime,
        VirusRingBypass,
        FinalRacingVirusAlert,
        StartFlight,
        Win,
        WinTutorial,
        Racing0,
        Racing1,
        Obstacle,
        MaximumSpeed,
        sys_meta_end_win,
        sys_meta_end_fail
    }
}
