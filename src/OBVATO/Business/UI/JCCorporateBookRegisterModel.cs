/*
 * Lets the user pick one register and an optional date range, then produce it. Registers pairs
 * each title with a delegate that calls the matching CorpoPdfBuilder method. ProduceCommand stays
 * disabled until a register is selected and a corporation exists. ExecuteProduce then runs the
 * delegate with a new builder and either opens the file returned or shows an error.
 * GetDefaultControl binds the view to this model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The registers of a corporation's minute book (directors, officers, shareholders, shares,
    /// transfers, capital, address changes, trustees, beneficiaries): the one chosen is produced
    /// as a PDF for the dates given, through CorpoPdfBuilder, and opened.
    /// </summary>
    public class JCCorporateBookRegisterModel : JCCoreView
    {
        /// <summary>
        /// One register of the list: its title and how the builder produces it.
        /// </summary>
        public class RegisterItem
        {
            /// <summary>
            /// The delegate receives the builder, the corporation and the range, and returns the
            /// path of the file it produced; a null or empty path means nothing was written.
            /// </summary>
            public RegisterItem(string name, Func<CorpoPdfBuilder, CorporationInfo, DateRange, string> produce)
            {
                Name = name;
                Produce = produce;
            }

            public string Name { get; private set; }

            public Func<CorpoPdfBuilder, CorporationInfo, DateRange, string> Produce { get; private set; }

            /// <summary>
            /// Returning Name lets a list with no item template show the register title.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }

        private CorporationInfo m_Corporation;
        private Matter m_MatterRef;
        private List<RegisterItem> m_Registers;
        private RegisterItem m_SelectedRegister;
        private DateTime? m_StartDate;
        private DateTime? m_EndDate;
        private ICommand m_ProduceCommand;

        public JCCorporateBookRegisterModel(CorporationInfo corporation, Matter matterRef, JCContainerManager containerManager = null)
            : base(corporation?.Context, containerManager)
        {
            m_Corporation = corporation;
            m_MatterRef = matterRef;
        }

        public CorporationInfo Corporation
        {
            get { return m_Corporation; }
        }

        public Matter MatterRef
        {
            get { return m_MatterRef; }
        }

        public List<RegisterItem> Registers
        {
            get
            {
                // Built on first read and reused for the life of the model, so SelectedRegister
                // can be compared by reference against these items.
                if (m_Registers == null)
                {
                    // Every delegate passes null as the builder's first argument. The share
                    // capital register ignores the range, so the dates the user picks do not
                    // affect it.
                    m_Registers = new List<RegisterItem>()
                    {
                        new RegisterItem(JCReportingStrings.AdministratorRegistersReportTitle, (b, c, d) => b.GetAdministratorRegister(null, c, d)),
                        new RegisterItem(JCReportingStrings.DirectorRegistersReportTitle, (b, c, d) => b.GetDirectorRegister(null, c, d)),
                        new RegisterItem(JCReportingStrings.ShareholderRegistersReportTitle, (b, c, d) => b.GetShareholderRegister(null, c, d)),
                        new RegisterItem(JCReportingStrings.ShareRegistersReportTitle, (b, c, d) => b.GetShareRegister(null, c, d)),
                        new RegisterItem(JCReportingStrings.ShareTransfertRegistersReportTitle, (b, c, d) => b.GetShareTransfertRegister(null, c, d)),
                        new RegisterItem(JCReportingStrings.ShareCapitalRegistersReportTitle, (b, c, d) => b.GetShareCapitalRegister(null, c)),
                        new RegisterItem(JCReportingStrings.AddressChangeRegistersReportTitle, (b, c, d) => b.GetAddressChangeRegister(null, c, d)),
                        new RegisterItem(JCReportingStrings.TrusteeRegistersReportTitle, (b, c, d) => b.GetTrusteeRegister(null, c, d)),
                        new RegisterItem(JCReportingStrings.BeneficiaryRegistersReportTitle, (b, c, d) => b.GetBeneficiaryRegister(null, c, d)),
                    };
                }
                return m_Registers;
            }
        }

        public RegisterItem SelectedRegister
        {
            get { return m_SelectedRegister; }
            set
            {
                // PropertyChanged is raised only on a real change; for the nullable dates below,
                // null compared with null counts as equal.
                if (m_SelectedRegister != value)
                {
                    m_SelectedRegister = value;
                    NotifyPropertyChanged(nameof(SelectedRegister));
                }
            }
        }

        public DateTime? StartDate
        {
            get { return m_StartDate; }
            set
            {
                if (m_StartDate != value)
                {
                    m_StartDate = value;
                    NotifyPropertyChanged(nameof(StartDate));
                }
            }
        }

        public DateTime? EndDate
        {
            get { return m_EndDate; }
            set
            {
                if (m_EndDate != value)
                {
                    m_EndDate = value;
                    NotifyPropertyChanged(nameof(EndDate));
                }
            }
        }

        public ICommand ProduceCommand
        {
            get
            {
                if (m_ProduceCommand == null)
                    m_ProduceCommand = new RelayCommand(x => ExecuteProduce(), x => SelectedRegister != null && m_Corporation != null);
                return m_ProduceCommand;
            }
        }

        /// <summary>
        /// Produces the selected register and opens it; the builder writes no file when the
        /// register's template is missing, which is reported.
        /// </summary>
        private void ExecuteProduce()
        {
            // A new builder is used for each run, and the range is built from the dates as they
            // are, so either end may be null.
            string fileName = SelectedRegister.Produce(new CorpoPdfBuilder(), m_Corporation, new DateRange(StartDate, EndDate));
            // The file is opened only when the path is non-empty and the file exists; otherwise
            // the generation error is shown.
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
                Process.Start(fileName);
            else
                JCMsgBox.ShowError(BUIStrings.WizardVMBGeneratedError);
        }

        protected override FrameworkElement GetDefaultControl()
        {
            // The control binds to this model, which supplies Registers, SelectedRegister, the two
            // dates and ProduceCommand.
            return new JCCorporateBookRegisterControl() { DataContext = this };
        }
    }
}
