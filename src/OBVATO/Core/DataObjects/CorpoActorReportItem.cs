/*
 * Exposes one row of a report about actors as typed, read-only properties. Each getter looks up
 * its value in the inherited Attributes collection by a CorpoActorReportAttributes key and
 * converts it with CastTo at the moment it is read. Nothing is cached or stored here, so a
 * property always reflects whatever the collection holds when it is accessed.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    public class CorpoActorReportItem : BaseReportItem
    {
        /// <summary>
        /// Passes both arguments straight to BaseReportItem; this class adds no state of its own.
        /// </summary>
        public CorpoActorReportItem(JCAttributeCollection attributes, Context context)
                : base(attributes, context)
        { }

        public int ActorId
        {
            get
            {
                return Attributes[CorpoActorReportAttributes.ActorId].CastTo<int>();
            }
        }

        public string ActorName
        {
            get
            {
                return Attributes[CorpoActorReportAttributes.ActorName].CastTo<string>();
            }
        }

        /// <summary>
        /// Each identifier and its matching name are read from separate keys, so nothing here
        /// checks that a name belongs to its identifier.
        /// </summary>
        public int TitleId
        {
            get
            {
                return Attributes[CorpoActorReportAttributes.TitleId].CastTo<int>();
            }
        }

        public string TitleName
        {
            get
            {
                return Attributes[CorpoActorReportAttributes.TitleName].CastTo<string>();
            }
        }

        public int FunctionId
        {
            get
            {
                return Attributes[CorpoActorReportAttributes.FunctionId].CastTo<int>();
            }
        }

        public string FunctionName
        {
            get
            {
                return Attributes[CorpoActorReportAttributes.FunctionName].CastTo<string>();
            }
        }

        /// <summary>
        /// The dates convert to DateTime? rather than DateTime, so the conversion target allows a
        /// missing start or end, unlike the int identifiers.
        /// </summary>
        public DateTime? StartDate
        {
            get
            {
                return Attributes[CorpoActorReportAttributes.StartDate].CastTo<DateTime?>();
            }
        }

        public DateTime? EndDate
        {
            get
            {
                return Attributes[CorpoActorReportAttributes.EndDate].CastTo<DateTime?>();
            }
        }
    }
}
