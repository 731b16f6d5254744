namespace App.Data
{
    /// <summary>
    /// What the assistant does on an event: plays the dialogs from StartId to EndId, in the games
    /// ExecType allows and as often as PlayFreq allows (Value is the cooldown in seconds, the
    /// chance for Probably, or the time threshold of LowTime).
    /// </summary>
    public class AssistantAction
    {
        public AssistantEvent Event;
        public AssistantExecutionType ExecType;
        public DialogSequenceFreq PlayFreq;
        public float Value;
        public string StartId;
        public string EndId;
        public DialogSequenceType PlayType;
    }
}
