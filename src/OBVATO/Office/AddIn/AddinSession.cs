/*
 * Holds one document's add-in session: user and credentials, template and matter ids, instance
 * name, session token and data context. Assigning a data context recomputes IsJcDocActive, and
 * IsConnected combines the token, the context and the context's current user code.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Office.AddIn
{
    public class AddinSession
    {
        public string DocId { get; set; }
        public string DefaultUserName { get; set; }
        public string UserName { get; set; }
        public System.Security.SecureString LastValidPassword { get; set; }
        public int TemplateId { get; set; }
        public int MatterId { get; set; }
        public string InstanceName { get; set; }

        private Context m_DataContext;
        public Context DataContext
        {
            set
            {
                // Assigning the same context again does nothing, so IsJcDocActive is recomputed
                // only when the reference changes.
                if (m_DataContext != value)
                {
                    m_DataContext = value;

                    if (m_DataContext != null)
                    {
                        CoreModule core = CoreModule.GetCoreModule(m_DataContext);

                        // IsJcDocActive is true only when a core module exists and its
                        // GetJCDocumentPath value is non-empty and is an existing directory. A
                        // null context, a missing module or a missing folder all leave it false.
                        if (core != null && !string.IsNullOrEmpty(core.GetJCDocumentPath()) && System.IO.Directory.Exists(core.GetJCDocumentPath()))
                        {
                            this.IsJcDocActive = true;
                        }
                        else
                        {
                            this.IsJcDocActive = false;
                        }
                    }
                    else
                    {
                        this.IsJcDocActive = false;
                    }
                }
            }
            get { return m_DataContext; }
        }
        public bool IsEditingModel { get; set; }
        public string SessionToken { get; set; }
        public bool IsJcDocActive { get; set; }
        public bool IsConnected
        {
            get
            {
                return !string.IsNullOrEmpty(SessionToken) && DataContext != null && !string.IsNullOrEmpty(DataContext.CurrentUserCode);
            }
        }
    }
}
