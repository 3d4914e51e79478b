/*
 * Keeps a searchable index row in step with a BCCall. SyncFrom copies the call's identifiers and
 * call-log fields into attributes, adds the From and To numbers as search parts, then saves; when
 * the call is marked deleted it deletes the row instead. DoSave and DoDelete queue a
 * DataObjectNotifier change event through Context.Storage.AddOnCommit, but only in Regular context
 * mode. Every property reads from and writes to the inherited Attributes collection.
 */
using Newtonsoft.Json;
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.BusinessConnect.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.BusinessConnect
{
    public class IndexedBCCall : IndexedObject<BCCall>
    {
        /// <summary>
        /// Count passed to the IndexedObject base by every constructor here; IndexedBCMessage
        /// passes 3 in the same slot.
        /// </summary>
        private const int c_NumberOfPredeterminesColumns = 2;
        private Logger m_logger;

        /// <summary>
        /// Chains to the id constructor with 0, which IndexedBCCallCreator treats as an unstored
        /// record that needs no Load.
        /// </summary>
        public IndexedBCCall(Context context = null)
            : this(0, context)
        {
        }

        public IndexedBCCall(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminesColumns, context)
        {
        }

        /// <summary>
        /// Builds the record straight from attribute values that have already been read, as
        /// IndexedBCCallCreator does, with no Load call.
        /// </summary>
        public IndexedBCCall(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminesColumns, context)
        {
        }

        /// <summary>
        /// Order matters: all attributes are set first, then search parts are built from the new
        /// From and To values and finalized, and only then is the row saved, so the stored row
        /// carries the refreshed search data.
        /// </summary>
        public override void SyncFrom(BCCall call)
        {
            if(call.IsDeleted)
            {
                // A deleted call with Id 0 has no index row, so nothing is deleted; in both cases
                // the method returns without saving.
                if(call.Id != 0)
                    Delete();

                return;
            }

            Id = call.Id;
            BusinessConnectId = call.BusinessConnectId;
            BusinessConnectAccountId = call.BusinessConnectAccountId;
            BusinessConnectExtensionIds = call.BusinessConnectExtensionIds;
            SessionId = call.SessionId;
            MatterId = call.MatterId;
            // When the call has no call-log data, direction, numbers, type, action, result, start
            // time, duration and recording flag keep whatever values the row already had.
            CallLogRecord callData = call.BusinessConnectData;

            if(callData != null)
            {
                Direction = callData.Direction;
                
                // From and To are checked separately; a missing party leaves that number's column
                // as it was rather than clearing it.
                if(callData.From != null)
                {
                    From = callData.From.PhoneNumber;
                }
                if(callData.To != null)
                {
                    To = callData.To.PhoneNumber;
                }

                Type = callData.Type;
                Action = callData.Action;
                Result = callData.Result;
                StartTime = callData.StartTime;
                Duration = callData.Duration;
                // True only when the call-log record carries a recording object.
                WithRecording = callData.Recording != null;
            }

            AddSearchParts();
            FinalizeSearchParts();
            Save();
        }

        /// <summary>
        /// wasNew is captured before base.DoSave runs, so the queued event reports whether the row
        /// was new at save time rather than when the callback fires. Other context modes queue no
        /// event.
        /// </summary>
        public override Status DoSave()
        {
            if(Context.Mode == ContextMode.Regular)
            {
                bool wasNew = IsNew;

                Context.Storage.AddOnCommit(() =>
                {
                    DataObjectNotifier.RaiseDataObjectChanged(null, new DataObjectChangedEventArgs(this, wasNew));
                });
            }

            return base.DoSave();
        }

        /// <summary>
        /// The event is queued only when base.DoDelete returned Ok in Regular mode; unlike DoSave,
        /// IsNew is read inside the callback when it runs.
        /// </summary>
        public override Status DoDelete()
        {
            Status result = base.DoDelete();

            if(Context.Mode == ContextMode.Regular && result == Status.Ok)
            {
                Context.Storage.AddOnCommit(() =>
                {
                    DataObjectNotifier.RaiseDataObjectChanged(null, new DataObjectChangedEventArgs(this, IsNew));
                });
            }

            return result;
        }

        private Logger Log
        {
            get
            {
                if(m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.BusinessConnect.IndexedBCCall");

                return m_logger;
            }
        }
        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedBCCall(Context.Storage);
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Gives the IndexedObject base the BCCallCreator singleton as the creator of source BCCall
        /// objects.
        /// </summary>
        protected override IBusinessObjectCreator<BCCall> InstanceCreator
        {
            get { return Singleton<BCCallCreator>.Instance; }
        }

        #region BusinessConnect attributes

        /// <summary>
        /// Getters cast the stored attribute with CastTo, and setters pass the property name as the
        /// third argument; nullable and array values go through SetNullableAttribute. The three
        /// BusinessConnect ids use the shared BusinessConnectAttributes keys, and the rest use
        /// IndexedBCCallAttributes.
        /// </summary>
        public string BusinessConnectId
        {
            get { return Attributes[BusinessConnectAttributes.BusinessConnectId].CastTo<string>(); }
            set { SetAttribute(BusinessConnectAttributes.BusinessConnectId, value, "BusinessConnectId"); }
        }

        public string BusinessConnectAccountId
        {
            get { return Attributes[BusinessConnectAttributes.BusinessConnectAccountId].CastTo<string>(); }
            set { SetAttribute(BusinessConnectAttributes.BusinessConnectAccountId, value, "BusinessConnectAccountId"); }
        }

        public string[] BusinessConnectExtensionIds
        {
            get { return Attributes[BusinessConnectAttributes.BusinessConnectExtensionIds].CastTo<string[]>(); }
            set { SetNullableAttribute(BusinessConnectAttributes.BusinessConnectExtensionIds, value, "BusinessConnectExtensionIds"); }
        }

        public string SessionId
        {
            get { return Attributes[IndexedBCCallAttributes.SessionId].CastTo<string>(); }
            set { SetAttribute(IndexedBCCallAttributes.SessionId, value, "SessionId"); }
        }

        public int? MatterId
        {
            get { return Attributes[IndexedBCCallAttributes.MatterId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedBCCallAttributes.MatterId, value, "MatterId"); }
        }

        public int? ActivityId
        {
            get { return Attributes[IndexedBCCallAttributes.ActivityId].CastTo<int?>(); }
            set { SetNullableAttribute(IndexedBCCallAttributes.ActivityId, value, "ActivityId"); }
        }

        public Direction? Direction
        {
            get { return Attributes[IndexedBCCallAttributes.Direction].CastTo<Direction?>(); }
            set { SetNullableAttribute(IndexedBCCallAttributes.Direction, value, "Direction"); }
        }

        public string From
        {
            get { return Attributes[IndexedBCCallAttributes.From].CastTo<string>(); }
            set { SetAttribute(IndexedBCCallAttributes.From, value, "From"); }
        }

        public string To
        {
            get { return Attributes[IndexedBCCallAttributes.To].CastTo<string>(); }
            set { SetAttribute(IndexedBCCallAttributes.To, value, "To"); }
        }

        public CallType? Type
        {
            get { return Attributes[IndexedBCCallAttributes.Type].CastTo<CallType?>(); }
            set { SetNullableAttribute(IndexedBCCallAttributes.Type, value, "Type"); }
        }

        public string Action
        {
            get { return Attributes[IndexedBCCallAttributes.Action].CastTo<string>(); }
            set { SetAttribute(IndexedBCCallAttributes.Action, value, "Action"); }
        }

        public string Result
        {
            get { return Attributes[IndexedBCCallAttributes.Result].CastTo<string>(); }
            set { SetAttribute(IndexedBCCallAttributes.Result, value, "Result"); }
        }

        public DateTime? StartTime
        {
            get { return Attributes[IndexedBCCallAttributes.StartTime].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedBCCallAttributes.StartTime, value, "StartTime"); }
        }

        /// <summary>
        /// Duration and WithRecording are non-nullable and stored with SetAttribute, so their
        /// getters cast to a plain int and bool.
        /// </summary>
        public int Duration
        {
            get { return Attributes[IndexedBCCallAttributes.Duration].CastTo<int>(); }
            set { SetAttribute(IndexedBCCallAttributes.Duration, value, "Duration"); }
        }

        public bool WithRecording
        {
            get { return Attributes[IndexedBCCallAttributes.WithRecording].CastTo<bool>(); }
            set { SetAttribute(IndexedBCCallAttributes.WithRecording, value, "WithRecording"); }
        }

        #endregion

        /// <summary>
        /// Only the From and To phone numbers feed the search parts; SyncFrom calls this before
        /// FinalizeSearchParts.
        /// </summary>
        private void AddSearchParts()
        {
            AddToSearchParts(From, true);
            AddToSearchParts(To, true);
        }
    }
}
