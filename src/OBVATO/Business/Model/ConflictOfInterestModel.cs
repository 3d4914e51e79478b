/*
 * Gives a read-only view of one conflict-of-interest record. Most properties pass straight through
 * to the record. Source flags tell which kind of search produced the conflict. The related matter
 * and actor are created lazily from their ids through singleton creators, using the context given
 * at construction. OtherNames uses that actor to fetch the alternate names of a corporation.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class ConflictOfInterestModel : JCBaseModel
    {
        private ConflictOfInterest m_Conflict;
        private Matter m_MatterRef;
        private Actor m_ActorRef;
        /// <summary>
        /// This context is used for lazy matter and actor creation and for the corporate info
        /// lookup.
        /// </summary>
        private Context m_Context;

        public ConflictOfInterestModel(ConflictOfInterest conflict, Context context)
        {
            m_Conflict = conflict;
            m_Context = context;
        }

        private List<string> m_OtherNames = null;

        public string FakeId => m_Conflict.FakeId;
        public string Result => m_Conflict.Result;

        public int ActorId => m_Conflict.ActorId;

        public int MatterId => m_Conflict.MatterId;

        public string Associate => m_Conflict.Associate;

        public string Name => m_Conflict.Name;

        public string Number => m_Conflict.Number;

        public string Relations => m_Conflict.Relations;

        public int[] RelationsTypes => m_Conflict.RelationsTypes;

        public DateTime? Open => m_Conflict.Open;

        public ConflictOfInterestSource Source => m_Conflict.Source;

        public DateTime? End => m_Conflict.End;

        public string Information => m_Conflict.Information;

        public List<string> OtherNames
        {
            get
            {
                // Names are looked up only for conflicts that do not come from a matter
                // description and that have an actor. Reading ActorRef here may create the actor.
                if (m_OtherNames == null && IsMatterDescriptionConflict == false && ActorRef != null)
                {
                    CorporationInfo result = BTCorpo.GetCorpoInfoFromActorId(ActorRef.Id, m_Context);
                    // When no corporate info exists or it has no other names, the getter falls
                    // through and returns an empty list.
                    if (result != null && result.OtherNames.Count > 0)
                    {
                        return result.OtherNames.Select(x => x.Name).ToList();
                    }
                }

                return new List<string>();
            }
        }

        public bool IsMoralActor => m_Conflict.IsMoralActor;

        public bool IsPartyAdverse => m_Conflict.IsPartyAdverse;

        public bool IsClient => m_Conflict.IsClient;

        public string ClientOrPartyAdverse => m_Conflict.ClientOrPartyAdverse;

        /// <summary>
        /// Exactly one of these three source flags is true when Source is one of those three
        /// values; any other source leaves all three false.
        /// </summary>
        public bool IsMatterDescriptionConflict => m_Conflict.Source == ConflictOfInterestSource.MatterDescription;

        public bool IsMatterActorRelatedConflict => m_Conflict.Source == ConflictOfInterestSource.MatterOrActorContactRelated;

        public bool IsClientConflict => m_Conflict.Source == ConflictOfInterestSource.ClientRelated;

        public bool HasMatter => MatterRef != null;

        /// <summary>
        /// Reading ActorRef creates the actor on first use, and the type test tells a moral actor
        /// from a physical one.
        /// </summary>
        public bool HasMoralActor => ActorRef != null && ActorRef is MoralActor;

        public bool HasPhysicalActor => ActorRef != null && ActorRef is PhysicalActor;

        public ConflictOfInterest GetConflict() => m_Conflict;

        private Matter MatterRef
        {
            get
            {
                // An id of zero or less never triggers creation, so MatterRef stays null and
                // HasMatter is false.
                if (m_MatterRef == null && m_Conflict.MatterId > 0)
                    m_MatterRef = Singleton<MatterCreator>.Instance.Create(m_Conflict.MatterId, m_Context);
                return m_MatterRef;
            }
        }

        private Actor ActorRef
        {
            get
            {
                // As with the matter, an id of zero or less leaves ActorRef null, and OtherNames
                // and the actor type checks then report nothing.
                if (m_ActorRef == null && m_Conflict.ActorId > 0)
                    m_ActorRef = Singleton<ActorCreator>.Instance.Create(m_Conflict.ActorId, m_Context);
                return m_ActorRef;
            }
        }
    }
}
