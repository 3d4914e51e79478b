/*
 * Holds the layout options for printing checks: a report template id, an optional trust template
 * id, a date format string, three print flags and four optional margins. Each setter compares the
 * new value with the stored field, and only when they differ does it keep the value and call
 * NotifyPropertyChanged with the property's name. No value is validated, so zero or negative
 * margins and an empty format string are stored as given. The factory at the end passes its base
 * class a delegate that builds a new, empty CheckPrintModelDef.
 */
using System.Windows;

namespace OBVATO.Core.MetaData
{
    public class CheckPrintModelDef : BaseMetaData
    {
        #region PrivateFields

        private int m_ReportTemplateId;
        /// <summary>
        /// Nullable, unlike ReportTemplateId, so the absence of a trust template is held as null,
        /// while ReportTemplateId defaults to 0 and has no null state.
        /// </summary>
        private int? m_TrustReportTemplateId;
        private string m_FormatDate;
        private bool m_DontPrintCheckNumber;
        private bool m_PrintDateIndicators;
        private bool m_PrintReference;
        /// <summary>
        /// The four margins are decimal? fields, so an unset margin stays null and is distinct from
        /// an explicit 0.
        /// </summary>
        private decimal? m_LeftMargin;
        private decimal? m_TopMargin;
        private decimal? m_RightMargin;
        private decimal? m_BottomMargin;
        #endregion

        #region PublicProperties

        public int ReportTemplateId
        {
            get { return m_ReportTemplateId; }
            set
            {
                if (m_ReportTemplateId != value)
                {
                    m_ReportTemplateId = value;
                    NotifyPropertyChanged("ReportTemplateId");
                }
            }
        }


        public int? TrustReportTemplateId
        {
            get { return m_TrustReportTemplateId; }
            set
            {
                if (m_TrustReportTemplateId != value)
                {
                    m_TrustReportTemplateId = value;
                    NotifyPropertyChanged("TrustReportTemplateId");
                }
            }
        }


        public string FormatDate
        {
            get { return m_FormatDate; }
            set
            {
                // String != compares characters, not references, so assigning an identical format
                // string raises nothing, while one that differs only in letter case does notify.
                if (m_FormatDate != value)
                {
                    m_FormatDate = value;
                    NotifyPropertyChanged("FormatDate");
                }
            }
        }


        public bool DontPrintCheckNumber
        {
            get { return m_DontPrintCheckNumber; }
            set
            {
                if (m_DontPrintCheckNumber != value)
                {
                    m_DontPrintCheckNumber = value;
                    NotifyPropertyChanged("DontPrintCheckNumber");
                }
            }
        }


        public bool PrintDateIndicators
        {
            get { return m_PrintDateIndicators; }
            set
            {
                if (m_PrintDateIndicators != value)
                {
                    m_PrintDateIndicators = value;
                    NotifyPropertyChanged("PrintDateIndicators");
                }
            }
        }


        /// <summary> Imprime les références </summary>
        public bool PrintReference
        {
            get { return m_PrintReference; }
            set
            {
                if (m_PrintReference != value)
                {
                    m_PrintReference = value;
                    NotifyPropertyChanged("PrintReference");
                }
            }
        }


        /// <summary> Marge de gauche</summary>
        public decimal? LeftMargin
        {
            get { return m_LeftMargin; }
            set
            {
                // Lifted decimal comparison: setting null when the margin is already null raises
                // nothing, and so does setting 1.5 when it holds 1.50, because decimal equality
                // ignores trailing zeros; going from null to 0 does notify.
                if (m_LeftMargin != value)
                {
                    m_LeftMargin = value;
                    NotifyPropertyChanged("LeftMargin");
                }
            }
        }


        /// <summary> Marge de haut</summary>
        public decimal? TopMargin
        {
            get { return m_TopMargin; }
            set
            {
                if (m_TopMargin != value)
                {
                    m_TopMargin = value;
                    NotifyPropertyChanged("TopMargin");
                }
            }
        }


        /// <summary> Marge de droite</summary>
        public decimal? RightMargin
        {
            get { return m_RightMargin; }
            set
            {
                if (m_RightMargin != value)
                {
                    m_RightMargin = value;
                    NotifyPropertyChanged("RightMargin");
                }
            }
        }


        /// <summary> Marge du bas</summary>
        public decimal? BottomMargin
        {
            get { return m_BottomMargin; }
            set
            {
                if (m_BottomMargin != value)
                {
                    m_BottomMargin = value;
                    NotifyPropertyChanged("BottomMargin");
                }
            }
        }
        #endregion
    }

    public class CheckPrintModelDefFactory : MetaDataFactoryRegister<CheckPrintModelDef>
    {
        /// <summary>
        /// The lambda builds a new CheckPrintModelDef with every field at its default: template id
        /// 0, flags false, and format string, trust template and margins null.
        /// </summary>
        public CheckPrintModelDefFactory() : base(() => new CheckPrintModelDef()) { }
    }
}
