/*
 * Request metadata that carries a signing project and a workflow, and raises a change notification
 * only when a property gets a different value.
 */
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Utilities;


namespace OBVATO.Consigno
{
    public class ConsignoMetadata : RequestBaseMetaData
    {
        #region Propertys

        public SigningProject SigningProject
        {
            get { return m_SigningProject; }
            set
            {
                // For SigningProject this is a reference comparison, so assigning the same object
                // again raises no notification.
                if (m_SigningProject != value)
                {
                    m_SigningProject = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private SigningProject m_SigningProject = null;

        public Workflow Workflow
        {
            get { return m_Workflow; }
            set
            {
                if (m_Workflow != value)
                {
                    m_Workflow = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private Workflow m_Workflow = null;

        #endregion
    }
}
