/*
 * Read-only view of one request report row: each property looks up its RequestReportAttributes key
 * in the Attributes collection from BaseReportItem and converts the value with CastTo each time it
 * is read, so no value is stored on the object.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class RequestReportItem : BaseReportItem
    {
        /// <summary>
        /// Only constructor; the attribute collection and context go straight to BaseReportItem.
        /// </summary>
        public RequestReportItem(Core.DataAccess.JCAttributeCollection attributes, Context context) : base(attributes, context) { }

        public string MatterNumber => Attributes[RequestReportAttributes.MatterNumber].CastTo<string>();
        public string MatterDescription => Attributes[RequestReportAttributes.MatterDescription].CastTo<string>();
        /// <summary>
        /// This and the next two properties read keys ending in Name (MatterClientName,
        /// MatterResponsibleName, MatterClientResponsibleName), though the property names drop that
        /// suffix.
        /// </summary>
        public string MatterClient => Attributes[RequestReportAttributes.MatterClientName].CastTo<string>();
        public string MatterResponsible => Attributes[RequestReportAttributes.MatterResponsibleName].CastTo<string>();
        public string MatterClientResponsible => Attributes[RequestReportAttributes.MatterClientResponsibleName].CastTo<string>();
        public int MatterId => Attributes[RequestReportAttributes.MatterId].CastTo<int>();
        public int OrderByActorId => Attributes[RequestReportAttributes.OrderByActorId].CastTo<int>();
        public string OrderByActorName => Attributes[RequestReportAttributes.OrderByActorName].CastTo<string>();
        /// <summary>
        /// The only property cast to a nullable value type.
        /// </summary>
        public System.DateTime? OrderDate => Attributes[RequestReportAttributes.OrderDate].CastTo<System.DateTime?>();
        public string OrderNumber => Attributes[RequestReportAttributes.OrderNumber].CastTo<string>();
        public JCRequestStatus OrderStatus => Attributes[RequestReportAttributes.OrderStatus].CastTo<JCRequestStatus>();
        public JCRequestType OrderType => Attributes[RequestReportAttributes.OrderType].CastTo<JCRequestType>();


    }
}
