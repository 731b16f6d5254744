namespace App.Views
{
    /// <summary>
    /// The cut scenes CutSceneView can play.
    /// </summary>
    public enum CutScene
    {
        Intro,
        Win,
        Defeat
    }
}
