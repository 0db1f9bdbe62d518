namespace LandeRen.Foundation.Logging
{
    /// <summary>
    /// One log line: its level and message.
    /// </summary>
    public class EventMessageModel
    {
        public string level { get; set; }

        public string message { get; set; }
    }
}
