/*
 * Holds conflict-of-interest settings: a ManagementKey and a list of register keys, each with a
 * name, a registration key and an active flag. On each key, Name and IsActive call
 * NotifyPropertyChanged when they change, while Id and RegistrationKey are plain properties with
 * no notification.
 */
using System.Collections.Generic;
using OBVATO.Utilities;

namespace AlvoBex.Client
{
    public class ConflictOfInterestRegisterKeyViewModel : JCBaseModel
    {
        public int Id { get; set; }

        private string m_Name;
        public string Name
        { 
            get
            {
                return m_Name;
            }
            set
            {
                // Strings compare by value here, so reassigning an equal name does not notify.
                if (m_Name != value)
                {
                    m_Name = value;
                    NotifyPropertyChanged();
                }
            } 
        }

        public string RegistrationKey { get; set; }

        private bool m_IsActive;
        public bool IsActive
        {
            get
            {
                return m_IsActive;
            }
            set
            {
                if (m_IsActive != value)
                {
                    m_IsActive = value;
                    NotifyPropertyChanged();
                }
            }
        }
    }

    public class ConflictOfInterestManagementViewModel
    {
        public IEnumerable<ConflictOfInterestRegisterKeyViewModel> Keys { get; set; }

        public string ManagementKey { get; set; }
    }
}
