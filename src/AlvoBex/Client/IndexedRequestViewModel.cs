/*
 * Read-only index row for a request: private setters mean code outside the class can only read the
 * id, order fields and date.
 */
using OBVATO.Core.ThirdParty.DataObjects;
using System;

namespace AlvoBex.Client
{
    public class IndexedRequestViewModel
    {
        public int Id { get; private set; }

        public string OrderNumber { get; private set; }

        public JCRequestType OrderType { get; private set; }

        public JCRequestStatus OrderStatus { get; private set; }

        public DateTime? OrderDate { get; private set; }
    }
}
