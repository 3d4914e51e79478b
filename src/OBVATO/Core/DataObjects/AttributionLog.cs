using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// One entry of the log of the attributions of matters to actors (juris_mandat.attribution_log):
    /// the matter, the actor it was given to and when.
    /// </summary>
    public class AttributionLog : BusinessObject
    {
        public AttributionLog(Context context = null) : base(context)
        {
        }

        public AttributionLog(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public AttributionLog(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAAttributionLog(Context.Storage);
        }

        /// <summary>
        /// A new entry is stamped with the time of its attribution when none was given, so that the
        /// last attributions (DAAttributionLog.GetLastAttributionTimestamps) find it.
        /// </summary>
        public override Status DoSave()
        {
            if (IsNew && !IsDeleted && AssignedOn == null)
                AssignedOn = DateTime.Now;
            return base.DoSave();
        }

        #region Properties

        public int MatterId
        {
            get { return Attributes[AttributionLogAttributes.MatterId].CastTo<int>(); }
            set { SetAttribute(AttributionLogAttributes.MatterId, value); }
        }

        public int ActorId
        {
            get { return Attributes[AttributionLogAttributes.ActorId].CastTo<int>(); }
            set { SetAttribute(AttributionLogAttributes.ActorId, value); }
        }

        public DateTime? AssignedOn
        {
            get { return Attributes[AttributionLogAttributes.AssignedOn].CastTo<DateTime?>(); }
            set { SetAttribute(AttributionLogAttributes.AssignedOn, value); }
        }

        #endregion
    }
}
