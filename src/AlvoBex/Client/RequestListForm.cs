/*
 * Request list filter holding optional single type and status values alongside arrays of each.
 */
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class RequestListForm : ListForm
    {
        public JCRequestType? RequestType { get; set; }
        public JCRequestStatus? RequestStatus { get; set; }
        public JCRequestType[] RequestTypes { get; set; }
        public JCRequestStatus[] RequestStatuses { get; set; }
    }
}
