/*
 * Carries one error's code, message and property name, with FullErrorMessage falling back to
 * Message when empty.
 */
namespace OBVATO.SYRANOR
{
    public class JCCRACErrorMessage
    {
        #region Properties

        public string ErrorCode { get; set; }
        private string m_FullErrorMessage;
        public string FullErrorMessage
        {
            get
            {
                // On the first read with FullErrorMessage empty and Message set, Message is copied
                // in and kept, so later changes to Message no longer show through.
                if (string.IsNullOrEmpty(m_FullErrorMessage) && !string.IsNullOrEmpty(Message))
                {
                    m_FullErrorMessage = Message;
                }
                return m_FullErrorMessage;
            }
            set
            {
                if (m_FullErrorMessage != value)
                {
                    m_FullErrorMessage = value;
                }
            }
        }
        public string Message { get; set; }

        public string PropertyName { get; set; }

        #endregion

    }
}
