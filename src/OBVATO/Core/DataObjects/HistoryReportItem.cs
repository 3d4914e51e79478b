/*
 * Presents one history report row: which object an action touched, what the action was, when it
 * happened and which user performed it. The getters read their HistoryReportAttributes keys from
 * the base attribute collection and convert them with CastTo on each access. Nothing is stored or
 * cached.
 */
#region

using System;

using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

#endregion

namespace OBVATO.Core.DataObjects
{
    public class HistoryReportItem : BaseReportItem
    {
        #region Constructors

        public HistoryReportItem(JCAttributeCollection attributes, Context context) : base(
            attributes, context)
        {
        }

        #endregion Constructors

        #region Properties

        public int Id
        {
            get { return Attributes[HistoryReportAttributes.Id].CastTo<int>(); }
        }

        public int ObjectClassId
        {
            get { return Attributes[HistoryReportAttributes.ObjectClassId].CastTo<int>(); }
        }

        public int ObjectId
        {
            get { return Attributes[HistoryReportAttributes.ObjectId].CastTo<int>(); }
        }

        public string ObjectLabel
        {
            get { return Attributes[HistoryReportAttributes.ObjectLabel].CastTo<string>(); }
        }

        /// <summary>
        /// Converted to the LoggingActions enum, so callers get a typed action instead of a raw
        /// number.
        /// </summary>
        public LoggingActions ActionId
        {
            get { return Attributes[HistoryReportAttributes.ActionId].CastTo<LoggingActions>(); }
        }

        /// <summary>
        /// Cast to non-nullable DateTime, unlike the nullable dates in AddressReportItem.
        /// </summary>
        public DateTime ActionTimestamp
        {
            get { return Attributes[HistoryReportAttributes.ActionTimestamp].CastTo<DateTime>(); }
        }

        public string UserName
        {
            get { return Attributes[HistoryReportAttributes.UserName].CastTo<string>(); }
        }

        public string ObjectParentCode
        {
            get { return Attributes[HistoryReportAttributes.ObjectParentCode].CastTo<string>(); }
        }

        /// <summary>
        /// Read as int?, while ObjectClassId is a plain int. The type therefore lets a row carry no
        /// parent class.
        /// </summary>
        public int? ObjectParentClassId
        {
            get { return Attributes[HistoryReportAttributes.ObjectParentClassId].CastTo<int?>(); }
        }

        #endregion Properties
    }
}
