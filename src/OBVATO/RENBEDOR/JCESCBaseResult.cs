using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.RENBEDOR.RENBEDORSoap;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// Outcome of a call to the registry service: the order it placed, or the errors that the
    /// service reported or the call raised.
    /// </summary>
    public class JCESCBaseResult
    {
        private readonly List<string> m_Error = new List<string>();

        public JCESCBaseResult()
        {
        }

        /// <summary>
        /// A failure reported as a message only (a SOAP fault, for example).
        /// </summary>
        public JCESCBaseResult(string message)
        {
            AddError(message);
        }

        /// <summary>
        /// A failure raised by the call itself.
        /// </summary>
        public JCESCBaseResult(Exception exception)
        {
            Exception = exception;
            if (exception != null)
                AddError(exception.Message);
        }

        /// <summary>
        /// The error messages, in the order they were found; empty when the call succeeded.
        /// </summary>
        public List<string> Error
        {
            get { return m_Error; }
        }

        public bool HasError
        {
            get { return m_Error.Count > 0; }
        }

        public Exception Exception { get; private set; }

        /// <summary>
        /// Number of the order the service opened; null when none was opened.
        /// </summary>
        public string OrderNumber { get; protected set; }

        /// <summary>
        /// Name of the call, written before the errors when they are logged.
        /// </summary>
        public string LogErrorTitleName { get; set; }

        protected void AddError(string message)
        {
            if (!string.IsNullOrEmpty(message))
                m_Error.Add(message);
        }

        /// <summary>
        /// Keeps the errors that the service returned, as "code: message" when it gave a code.
        /// </summary>
        protected void AddErrors(IEnumerable<RENBEDORError> errors)
        {
            if (errors == null)
                return;
            foreach (RENBEDORError error in errors.Where(x => x != null))
            {
                if (string.IsNullOrEmpty(error.code))
                    AddError(error.message);
                else
                    AddError(string.IsNullOrEmpty(error.message) ? error.code : error.code + ": " + error.message);
            }
        }
    }
}
