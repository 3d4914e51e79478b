using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// One custom parameter of a report template: a name and its value (an entry of
    /// ReportCustomParams.Params, which the report reads by name).
    /// </summary>
    public class CustomParamsItemsModel : JCBaseModel
    {
        private string m_Name;
        private string m_Value;

        public CustomParamsItemsModel()
        {
        }

        public CustomParamsItemsModel(string name, string value)
        {
            m_Name = name;
            m_Value = value;
        }

        public string Name
        {
            get { return m_Name; }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public string Value
        {
            get { return m_Value; }
            set
            {
                if (m_Value != value)
                {
                    m_Value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }
    }
}
