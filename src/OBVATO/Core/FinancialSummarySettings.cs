/*
 * A UI setting with one flag, SummaryToday, that raises a change notification only when the value
 * actually changes; Register lets UISettingCreators build a new instance by the name
 * FinancialSummarySettings.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core
{
    public class FinancialSummarySettings : UISettings, IRegister
    {
        public const string c_Name = "FinancialSummarySettings";
        private bool m_SummaryToday ;

        public FinancialSummarySettings() : base(c_Name)
        {
        }

        public bool SummaryToday 
        {
            get { return m_SummaryToday; }
            set
            {
                if (m_SummaryToday != value)
                {
                    m_SummaryToday = value;
                    NotifyPropertyChanged("SummaryToday");
                }
            }
        }

        public void Register()
        {
            // A second registration throws, because the creator table rejects duplicate names.
            Singleton<UISettingCreators>.Instance.Register(c_Name, () => new FinancialSummarySettings());
        }
    }
}
