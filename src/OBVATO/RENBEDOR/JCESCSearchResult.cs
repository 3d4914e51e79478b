using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.RENBEDOR.RENBEDORSoap;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Outcome of a search: for a pre-search, the matching entities and the key to quote when one
    /// of them is ordered; for a search order, the order number. ProductType names what was asked
    /// (a product name, or the pre-search type).
    /// </summary>
    public class JCESCSearchResult : JCESCBaseResult
    {
        private readonly List<JCESCPreSearchResult> m_PreSearchResults = new List<JCESCPreSearchResult>();

        /// <summary>
        /// Answer of a pre-search of the given type.
        /// </summary>
        public JCESCSearchResult(ESCPSResponse response, string productType)
        {
            ProductType = productType;
            if (response == null)
            {
                AddError("The service did not answer.");
                return;
            }
            AddErrors(response.errors);
            PreSearchKey = response.presearchKey;
            if (response.results != null)
            {
                foreach (RENBEDORData data in response.results.Where(x => x != null && x.values != null))
                    m_PreSearchResults.Add(new JCESCPreSearchResult(data));
            }
        }

        /// <summary>
        /// Answer of a search order for the given product.
        /// </summary>
        public JCESCSearchResult(RENBEDORResponse response, string productType)
        {
            ProductType = productType;
            if (response == null)
            {
                AddError("The service did not answer.");
                return;
            }
            AddErrors(response.errors);
            OrderNumber = response.orderNumber;
            OrderStatus = response.orderStatus;
            Results = response.results;
        }

        public JCESCSearchResult(string message)
            : base(message)
        {
        }

        public JCESCSearchResult(Exception exception)
            : base(exception)
        {
        }

        public string ProductType { get; private set; }

        /// <summary>
        /// Key of the pre-search, to send with the order of one of its results.
        /// </summary>
        public string PreSearchKey { get; private set; }

        /// <summary>
        /// The entities that the pre-search found, in the service's order.
        /// </summary>
        public List<JCESCPreSearchResult> PreSearchResults
        {
            get { return m_PreSearchResults; }
        }

        /// <summary>
        /// The parameters of the pre-search, kept for the order that follows it.
        /// </summary>
        public JCESCSearchParameters PreSearchParams { get; private set; }

        /// <summary>
        /// The service's status number of the order; null for a pre-search.
        /// </summary>
        public int? OrderStatus { get; private set; }

        /// <summary>
        /// What the service returned for the order; null when it returned nothing.
        /// </summary>
        public RENBEDORData[] Results { get; private set; }

        public void SetPreSearchParams(JCESCSearchParameters parameters)
        {
            PreSearchParams = parameters;
        }
    }
}
