using System;
using OBVATO.Core.DataObjects;
using OBVATO.RENBEDOR.RENBEDORSoap;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Outcome of a data extract order: once the service has invoiced it, the corporation's data
    /// as a notice of change (Data), ready to compare with the firm's own records.
    /// </summary>
    public class JCESCDataExtractResult : JCESCResult
    {
        public JCESCDataExtractResult(RENBEDORResponse response, Context context)
            : base(response)
        {
            if (response != null && response.orderStatus == (int)RENBEDOR.OrderStatus.Invoiced
                && response.results != null && response.results.Length > 0)
            {
                Data = JCESCInitialReturnMapper.ConvertRENBEDORDataToNoticeOfChange(response.results[0], context);
            }
        }

        public JCESCDataExtractResult(Exception exception)
            : base(exception)
        {
        }

        /// <summary>
        /// The corporation's data; null until the order is invoiced.
        /// </summary>
        public JCESCInitialReturn Data { get; private set; }
    }
}
