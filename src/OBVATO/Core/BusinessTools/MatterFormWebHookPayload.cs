/*
 * Carries an event name and matter id for a webhook.
 */
namespace OBVATO.Core.BusinessTools
{
    public class MatterFormWebHookPayload
    {
        public string EventName { get; set; }
        public int MatterId { get; set; }
    }
}
