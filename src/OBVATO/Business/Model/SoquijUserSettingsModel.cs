using OBVATO.Core.DataObjects;
using OBVATO.Core.SOQUIJ;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The SOQUIJ login of a user (its user name and password, kept by the SOQUIJ module's
    /// settings of the actor).
    /// </summary>
    public class SoquijUserSettingsModel : JCBaseModel
    {
        private readonly Context m_Context;
        private readonly int m_ActorId;

        public SoquijUserSettingsModel(Context context, int actorId)
        {
            m_Context = context;
            m_ActorId = actorId;
        }

        private SOQUIJModule Module
        {
            get { return SOQUIJModule.GetSOQUIJModule(m_Context); }
        }

        public string UserName
        {
            get { return Module != null ? Module.GetUsername(m_ActorId) : string.Empty; }
            set
            {
                if (Module != null && Module.SetUsername(value, m_ActorId))
                    NotifyPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// The password of the user name (none while no user name is set).
        /// </summary>
        public string SoquijPassword
        {
            get { return Module != null ? Module.GetPassword(m_ActorId) : null; }
            set
            {
                if (Module != null && Module.SetPassword(value, m_ActorId))
                    NotifyPropertyChanged("SoquijPassword");
            }
        }
    }
}
