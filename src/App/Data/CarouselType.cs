namespace App.Data
{
    /// <summary>
    /// The carousels of the static data, one CarouselItem each.
    /// </summary>
    public enum CarouselType
    {
        Start,
        Intro,
        MetaGameHowTo,
        OutroNormal,
        OutroGood,
        RacingHowTo,
        RacingControlHowTo,
        ShootingHowTo
    }
}
