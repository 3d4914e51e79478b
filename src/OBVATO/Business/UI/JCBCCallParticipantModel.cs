/*
 * Bindable model for one call participant, holding a display name, actor, phone number and call
 * status. The status starts as On_hold and raises a change notification only when it actually
 * changes.
 */
using OBVATO.Core.BusinessConnect;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    public class JCBCCallParticipantModel : JCBaseModel
    {
        #region Fields members
        TelephonyStatus m_CallStatus;
        #endregion

        #region Constructors

        public JCBCCallParticipantModel()
        {
            m_CallStatus = TelephonyStatus.On_hold;
        }

        #endregion

        #region Properties

        public string DisplayName { get; set; }
        public Actor ActorRef { get; set; }
        public JCPhoneNumber PhoneNumber { get; set; }
        public TelephonyStatus CallStatus
        {
            get
            {
                return m_CallStatus;
            }

            set
            {
                // Equal values are skipped so bindings receive no redundant CallStatus
                // notifications.
                if(m_CallStatus != value)
                {
                    m_CallStatus = value;
                    NotifyPropertyChanged("CallStatus");
                }
            }
        }
        #endregion
    }
}
