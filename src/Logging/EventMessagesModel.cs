using System.Collections.Generic;

namespace LandeRen.Foundation.Logging
{
    /// <summary>
    /// A batch of log events, posted in one SaveLog call.
    /// </summary>
    public class EventMessagesModel
    {
        public List<EventMessageModel> logs { get; set; }
    }
}
