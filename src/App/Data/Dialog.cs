namespace App.Data
{
    /// <summary>
    /// One assistant line. Id names its subtitle text and its voice clip "Dialogs/&lt;Id&gt;"; a
    /// silent line shows for Duration seconds.
    /// </summary>
    public class Dialog
    {
        public string Id;
        public bool NoSound;
        public float Duration;
    }
}
