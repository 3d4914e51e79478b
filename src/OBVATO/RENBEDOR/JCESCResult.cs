using System;
using OBVATO.RENBEDOR.RENBEDORSoap;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Outcome of a registration order (data extract, initial return): the order number and
    /// status, or the errors.
    /// </summary>
    public class JCESCResult : JCESCBaseResult
    {
        public JCESCResult(RENBEDORResponse response)
        {
            if (response == null)
            {
                AddError("The service did not answer.");
                return;
            }
            AddErrors(response.errors);
            OrderNumber = response.orderNumber;
            OrderStatus = response.orderStatus;
        }

        public JCESCResult(Exception exception)
            : base(exception)
        {
        }

        public JCESCResult(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The service's status number of the order (RENBEDOR.OrderStatus); null when unknown.
        /// </summary>
        public int? OrderStatus { get; protected set; }
    }
}
