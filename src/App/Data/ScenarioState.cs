namespace App.Data
{
    /// <summary>
    /// The game's top-level states; Loading is the default, where the state cycle starts.
    /// </summary>
    public enum ScenarioState
    {
        Loading,
        StartMenu,
        MetaStrategy,
        Racing
    }
}
