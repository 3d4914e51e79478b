/*
 * Wraps RENBEDOR and REQ/SYRANOR answers in one result type. ResultType shows which constructor
 * built it, and so which properties can hold data.
 */
using OBVATO.SYRANOR;
using OBVATO.REQ.ServiceContract;
using OBVATO.RENBEDOR;
using System;
using System.Linq;

namespace OBVATO.Core.Incorporation
{
    public enum ServiceType
    {
        RENBEDOR,
        REQ
    }
    public class JCIncorporationResult
    {
        public JCIncorporationResult(OBVATO.RENBEDOR.JCESCSearchResult renbedorResult)
        {
            ResultType = ServiceType.RENBEDOR;
            RENBEDORResult = renbedorResult;
        }
        /// <summary>
        /// SYRANOR response messages are tagged as REQ.
        /// </summary>
        public JCIncorporationResult(OBVATO.SYRANOR.JCCRACResponseMessage reqResult)
        {
            ResultType = ServiceType.REQ;
            REQResult = reqResult;
        }
        /// <summary>
        /// A non-empty ListeMessage makes the result an error: the non-empty DescMsg texts are
        /// joined one per line, and Profile stays null. If every DescMsg is empty, ErrorMessage
        /// becomes "". A null reqResult leaves both properties unset.
        /// </summary>
        public JCIncorporationResult(OBVATO.REQ.ServiceContract.REQServiceCompanyProfileDC reqResult)
        {
            ResultType = ServiceType.REQ;

            if (reqResult != null)
            {
                if (reqResult.ListeMessage != null && reqResult.ListeMessage.Count() > 0)
                {
                    ErrorMessage = string.Join(Environment.NewLine, reqResult.ListeMessage.Where(x => !string.IsNullOrEmpty(x.DescMsg)).Select(x => x.DescMsg).ToArray());
                }
                else
                {
                    Profile = reqResult.GetProfile();
                }
            }
        }

        public ServiceType ResultType { get; set; }
        [Obsolete]
        public JCESCSearchResult RENBEDORResult { get; set; }
        [Obsolete]
        public JCCRACResponseMessage REQResult { get; set; }
        public string ErrorMessage { get; set; }
        public REQEnterpriseInfoProfile Profile { get; set; }
    }
}
