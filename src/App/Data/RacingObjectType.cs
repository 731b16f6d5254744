namespace App.Data
{
    /// <summary>
    /// Kinds of racing track objects; None marks an unset slot or prototype.
    /// </summary>
    public enum RacingObjectType
    {
        None,
        EmptySpace,
        LinearBonus,
        RadialBonus,
        SpeedBonus,
        VirusGates,
        VirusShootableGates,
        Projectiles
    }
}
