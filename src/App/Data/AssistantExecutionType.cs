namespace App.Data
{
    /// <summary>
    /// In which games an assistant action may play.
    /// </summary>
    public enum AssistantExecutionType
    {
        Always,
        Tutorial,
        AlwaysMediumOncePerUserOther,
        NotTutorial
    }
}
