/*
 * Data shapes for web hook events: WebHookData carries the event name, UTC trigger time, entity
 * key and test flag, with event-specific details in Data. MatterWebHookData adds a matter id,
 * which the activity and intervenor classes extend with an activity id and status or with added,
 * updated and removed actor ids.
 */
using System;

namespace OBVATO.Core
{
  public class ActivityWebHookData : MatterWebHookData
  {
    public int ActivityId { get; set; }
    public int ChangeStatus { get; set; }
  }

  public class IntervenorWebHookData : MatterWebHookData
  {
    public int[] AddedIntervenorActorIds { get; set; }
    public int[] UpdatedIntervenorActorIds { get; set; }
    public int[] RemovedIntervenorActorIds { get; set; }
  }

  public class MatterWebHookData
  {
    public int MatterId { get; set; }
  }

  public class WebHookData
  {
    public string EventName { get; set; }
    public DateTime EventTimestampUTC { get; set; }   // timestamp when event was triggered
    public string EntityKey { get; set; }
    public bool IsTest { get; set; }                  // is this a test request?

    public object Data { get; set; }                  // additional event specific data
  }
}
