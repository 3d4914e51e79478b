// Stand-in for the phone service's client library (the JSON records of its REST API): no registry serves
// it. Only the fields that OBVATO.Core.BusinessConnect reads, written from its calls; the JSON names
// are those of the fields (matched without regard to case).
using System;

namespace OBVATO.Core.BusinessConnect
{
    public enum Direction { Inbound, Outbound }

    public enum CallType { Voice, Fax }

    public enum MessageType { Fax, SMS, VoiceMail, Pager, Text }

    public enum MessageStatus { Queued, Sent, Delivered, DeliveryFailed, SendingFailed, Received }

    public enum MessageReadStatus { Read, Unread }

    public enum MessagePriority { Normal, High }

    public enum MessageAvailability { Alive, Deleted, Purged }

    /// <summary>The state of the telephone line, as the presence events of the service give it.</summary>
    public enum TelephonyStatus { NoCall, Ringing, CallConnected, On_hold, Idle, Call, Connected }

    /// <summary>The account of the signed-in user.</summary>
    public class AccountSetting
    {
        public string Id { get; set; }
        public string Status { get; set; }
    }

    /// <summary>The extension of the signed-in user.</summary>
    public class UserSetting
    {
        public string Id { get; set; }
        public string ExtensionNumber { get; set; }
        public string Name { get; set; }
    }

    /// <summary>One side of a call or a message.</summary>
    public class CallerInfo
    {
        public string PhoneNumber { get; set; }
        public string ExtensionNumber { get; set; }
        public string Name { get; set; }
    }

    public class RecordingInfo
    {
        public string Id { get; set; }
        public string ContentUri { get; set; }
    }

    public class MessageAttachment
    {
        public string Id { get; set; }
        public string Uri { get; set; }
        public string ContentType { get; set; }
    }

    /// <summary>One call of the call log.</summary>
    public class CallLogRecord
    {
        public string Id { get; set; }
        public string SessionId { get; set; }
        public DateTime? StartTime { get; set; }
        public int Duration { get; set; }
        public CallType? Type { get; set; }
        public Direction? Direction { get; set; }
        public string Action { get; set; }
        public string Result { get; set; }
        public CallerInfo From { get; set; }
        public CallerInfo To { get; set; }
        public RecordingInfo Recording { get; set; }
    }

    /// <summary>One message of the message store.</summary>
    public class GetMessageInfoResponse
    {
        public string Id { get; set; }
        public MessageAvailability? Availability { get; set; }
        public DateTime? CreationTime { get; set; }
        public Direction? Direction { get; set; }
        public CallerInfo From { get; set; }
        public CallerInfo[] To { get; set; }
        public MessageStatus? MessageStatus { get; set; }
        public MessagePriority? Priority { get; set; }
        public MessageReadStatus? ReadStatus { get; set; }
        public string Subject { get; set; }
        public MessageType? Type { get; set; }
        public MessageAttachment[] Attachments { get; set; }
    }

    /// <summary>Where a sync stopped: the token to send next time.</summary>
    public class SyncInfo
    {
        public string SyncType { get; set; }
        public string SyncToken { get; set; }
        public DateTime? SyncTime { get; set; }
    }

    public class CallLogSyncResponse
    {
        public CallLogRecord[] Records { get; set; }
        public SyncInfo SyncInfo { get; set; }
    }

    public class MessageSyncResponse
    {
        public GetMessageInfoResponse[] Records { get; set; }
        public SyncInfo SyncInfo { get; set; }
    }

    /// <summary>The body of an error answer; ParameterName names the rejected parameter.</summary>
    public class ErrorResponse
    {
        public string ErrorCode { get; set; }
        public string Message { get; set; }
        public string ParameterName { get; set; }
    }

    /// <summary>A call in progress on the extension.</summary>
    public class ActiveCallInfo
    {
        public string Id { get; set; }
        public string SessionId { get; set; }
        public Direction Direction { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public TelephonyStatus TelephonyStatus { get; set; }
    }

    /// <summary>The body of a presence event with the telephone state in detail.</summary>
    public class DetailedPresenceEvent
    {
        public TelephonyStatus TelephonyStatus { get; set; }
        public ActiveCallInfo[] ActiveCalls { get; set; }
    }
}
