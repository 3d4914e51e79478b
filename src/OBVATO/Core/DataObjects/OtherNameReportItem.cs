/*
 * Presents one row of a report of alternative names tied to the entity given by CorpoId, as typed,
 * read-only properties. Each getter looks up its value in the inherited Attributes collection by
 * an OtherNameReportAttributes key and converts it with CastTo on every read. No value is cached,
 * so repeated reads repeat the lookup and conversion.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    public class OtherNameReportItem : BaseReportItem
    {
        /// <summary>
        /// Hands both arguments unchanged to BaseReportItem; this class keeps no fields of its own.
        /// </summary>
        public OtherNameReportItem(JCAttributeCollection attributes, Context context)
                    : base(attributes, context)
        { }

        public int CorpoId
        {
            get
            {
                return Attributes[OtherNameReportAttributes.CorpoId].CastTo<int>();
            }
        }

        public string Name
        {
            get
            {
                return Attributes[OtherNameReportAttributes.Name].CastTo<string>();
            }
        }

        /// <summary>
        /// TypeId and TypeName, like JurisdictionId and JurisdictionName below, come from separate
        /// keys, and nothing here checks that a name matches its identifier.
        /// </summary>
        public int TypeId
        {
            get
            {
                return Attributes[OtherNameReportAttributes.TypeId].CastTo<int>();
            }
        }

        public string TypeName
        {
            get
            {
                return Attributes[OtherNameReportAttributes.TypeName].CastTo<string>();
            }
        }

        public int JurisdictionId
        {
            get
            {
                return Attributes[OtherNameReportAttributes.JurisdictionId].CastTo<int>();
            }
        }

        public string JurisdictionName
        {
            get
            {
                return Attributes[OtherNameReportAttributes.JurisdictionName].CastTo<string>();
            }
        }

        /// <summary>
        /// ReferenceNumber is read as a string rather than a number, and is neither parsed nor
        /// validated here.
        /// </summary>
        public string ReferenceNumber
        {
            get
            {
                return Attributes[OtherNameReportAttributes.ReferenceNumber].CastTo<string>();
            }
        }

        /// <summary>
        /// Both dates convert to DateTime?, so the conversion target allows an open start or end,
        /// unlike the int identifiers above.
        /// </summary>
        public DateTime? StartDate
        {
            get
            {
                return Attributes[OtherNameReportAttributes.StartDate].CastTo<DateTime?>();
            }
        }

        public DateTime? EndDate
        {
            get
            {
                return Attributes[OtherNameReportAttributes.EndDate].CastTo<DateTime?>();
            }
        }
    }
}
