/*
 * Exposes one row of a matter-document report as read-only typed properties. Each getter reads one
 * field from the attribute collection given to the constructor and casts it with CastTo. No values
 * are cached, so every read goes back to that collection.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class MatterDocReportItem : BaseReportItem
    {
        public MatterDocReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
        }

        /// <summary>
        /// Reads the matter's number, not a document number, from the MatterNumber attribute.
        /// </summary>
        public string Number
        {
            get
            {
                return Attributes[MatterDocReportAttributes.MatterNumber].CastTo<string>();
            }
        }

        public string Description
        {
            get
            {
                return Attributes[MatterDocReportAttributes.MatterDescription].CastTo<string>();
            }
        }

        public int DocId
        {
            get
            {
                return Attributes[MatterDocReportAttributes.DocId].CastTo<int>();
            }
        }

        public string DocFileName
        {
            get
            {
                return Attributes[MatterDocReportAttributes.DocFileName].CastTo<string>();
            }
        }

        /// <summary>
        /// Read as long from the DocSize attribute, whose key name differs from the property's.
        /// </summary>
        public long DocFileSize
        {
            get
            {
                return Attributes[MatterDocReportAttributes.DocSize].CastTo<long>();
            }
        }

        public string DocStatus
        {
            get
            {
                return Attributes[MatterDocReportAttributes.DocStatus].CastTo<string>();
            }
        }
    }
}
