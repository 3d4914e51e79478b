/*
 * Carries one SOQUIJ reply as a ConnectionResult: display HTML, plain text, or an error with its
 * exception. The constructor used sets the error state and message, and ToSoquijResp fills a
 * successful one through the parameterless constructor.
 */
using OBVATO.Core.SOQUIJ.BusinessTools;

using System;

namespace OBVATO.Core.SOQUIJ
{
    public class JCSoquijResponse : ConnectionResult
    {
        private string m_PlainText;
        private string m_HTML;
        private bool m_HasError;
        private Exception m_Exception;

        /// <summary>
        /// Leaves HasError false and every content field null; callers set Status, Message and
        /// content afterwards.
        /// </summary>
        public JCSoquijResponse()
        {
        }

        public JCSoquijResponse(JCSoquijHtmlFile htmlFile)
        {
            m_HasError = false;
            HTML = htmlFile.Content;
        }

        /// <summary>
        /// Service faults keep the service's own message, while any other exception below gets the
        /// generic unable-to-connect resource text.
        /// </summary>
        public JCSoquijResponse(System.ServiceModel.FaultException exception)
        {
            m_HasError = true;
            m_Exception = exception;
            Message = exception.Message;
        }

        public JCSoquijResponse(Exception exception)
        {
            m_HasError = true;
            m_Exception = exception;
            Message = Resources.SoquijStrings.SoquijUnableToConnect;
        }

        public string PlainText
        {
            get { return m_PlainText; }
            set
            {
                if (m_PlainText != value)
                {
                    m_PlainText = value;
                }
            }
        }

        public string HTML
        {
            get { return m_HTML; }
            set
            {
                if (m_HTML != value)
                {
                    // The formatted value, not the raw input, is what gets stored, so the getter
                    // returns display-ready HTML.
                    m_HTML = BTSoquijHTML.FormatHTMLToDisplay(value);
                }
            }
        }

        public bool HasError
        {
            get { return m_HasError; }
            set
            {
                if (m_HasError != value)
                {
                    m_HasError = value;
                }
            }
        }

        public Exception Exception
        {
            get { return m_Exception; }
            set
            {
                if (m_Exception != value)
                {
                    m_Exception = value;
                }
            }
        }

        public bool MatterIsNotRole
        {
            // The null check keeps Trim off null text; only outer whitespace is ignored, so case
            // and accents must match the fixed message exactly.
            get { return !string.IsNullOrEmpty(PlainText) && PlainText.Trim() == "CE DOSSIER N'EST PAS INSCRIT DANS UN ROLE"; }
        }
    }
}
