/*
 * Holds a matter's three court numbers, jurisdiction, appeal date, and appeal and settlement
 * amounts as properties that notify on change, and renders the filled values as note text.
 * CourtNumber joins the three numbers on read. On write it puts the value in the first number and
 * blanks the other two. It is skipped by both serializers, so only the three separate numbers are
 * stored. TAQMetadataFactory hands its base a delegate that builds new instances.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace OBVATO.Core.MetaData
{
    public class TAQMatterBaseMetaData : MatterTypeBaseMetaData, ICourtNumberMetaData
    {
        private string m_CourtNoOne;
        public string CourtNoOne
        {
            get { return m_CourtNoOne; }
            set
            {
                if (m_CourtNoOne != value)
                {
                    m_CourtNoOne = value;
                    NotifyPropertyChanged("CourtNoOne");
                }
            }
        }

        private string m_CourtNoTwo;
        public string CourtNoTwo
        {
            get { return m_CourtNoTwo; }
            set
            {
                if (m_CourtNoTwo != value)
                {
                    m_CourtNoTwo = value;
                    NotifyPropertyChanged("CourtNoTwo");
                }
            }
        }

        private string m_CourtNoThree;
        public string CourtNoThree
        {
            get { return m_CourtNoThree; }
            set
            {
                if (m_CourtNoThree != value)
                {
                    m_CourtNoThree = value;
                    NotifyPropertyChanged("CourtNoThree");
                }
            }
        }

        private DateTime? m_AppealDate;
        public DateTime? AppealDate
        {
            get { return m_AppealDate; }
            set
            {
                if (m_AppealDate != value)
                {
                    m_AppealDate = value;
                    NotifyPropertyChanged("AppealDate");
                }
            }
        }

        private decimal m_AppealAmount;
        public decimal AppealAmount
        {
            get { return m_AppealAmount; }
            set
            {
                if (m_AppealAmount != value)
                {
                    m_AppealAmount = value;
                    NotifyPropertyChanged("AppealAmount");
                }
            }
        }

        private decimal m_SettlementAmount;
        public decimal SettlementAmount
        {
            get { return m_SettlementAmount; }
            set
            {
                if (m_SettlementAmount != value)
                {
                    m_SettlementAmount = value;
                    NotifyPropertyChanged("SettlementAmount");
                }
            }
        }

        [IgnoreDataMember]
        [JsonIgnore]
        public string CourtNumber
        {
            get
            {
                // Fixed order One, Two, Three, with null and empty entries dropped before joining.
                // Example: "A-1", null and "C-3" give "A-1, C-3", and all three blank give an
                // empty string.
                var courts = new[] { CourtNoOne, CourtNoTwo, CourtNoThree };
                return string.Join(", ", courts.Where(x => !string.IsNullOrEmpty(x)));
            }
            // Writing "X" sets CourtNoOne to "X" and the other two to empty strings, so reading
            // back returns exactly "X". Each inner setter raises its own notice when its value
            // changes; no notice names CourtNumber.
            set
            {
                CourtNoOne = value;
                CourtNoTwo = "";
                CourtNoThree = "";
            }
        }

        private string m_Juridiction;
        public string Juridiction
        {
            // Null reads as empty. The setter compares the raw field, so an empty string set over
            // null still notifies.
            get { return m_Juridiction ?? string.Empty; }
            set
            {
                if (m_Juridiction != value)
                {
                    m_Juridiction = value;
                    NotifyPropertyChanged("Juridiction");
                }
            }
        }

        private bool m_DisableNumberValidation;
        public bool DisableNumberValidation
        {
            get { return m_DisableNumberValidation; }
            set
            {
                if (m_DisableNumberValidation != value)
                {
                    m_DisableNumberValidation = value;
                    NotifyPropertyChanged("DisableNumberValidation");
                }
            }
        }

        /// <summary>
        /// Writes one line per filled court number, all with the same court label, then
        /// jurisdiction, appeal date and the two amounts. With nothing filled the result is an
        /// empty string. Example: CourtNoOne "A-1" and CourtNoThree "C-3" alone give two court
        /// lines and nothing else.
        /// </summary>
        public override string ToNote()
        {
            string result = string.Empty;

            if(!string.IsNullOrEmpty(CourtNoOne))
                result += CoreStrings.TxtCourtNumber + ": " + CourtNoOne + Environment.NewLine;
            if (!string.IsNullOrEmpty(CourtNoTwo))
                result += CoreStrings.TxtCourtNumber + ": " + CourtNoTwo + Environment.NewLine;
            if (!string.IsNullOrEmpty(CourtNoThree))
                result += CoreStrings.TxtCourtNumber + ": " + CourtNoThree + Environment.NewLine;
            if (!string.IsNullOrEmpty(Juridiction))
                result += CoreStrings.TxtJuridiction + ": " + Juridiction + Environment.NewLine;
            // The date is concatenated with its default current-culture ToString, which includes a
            // time of day.
            if (AppealDate != null)
                result += CoreStrings.TxtAppealDate + ": " + AppealDate + Environment.NewLine;
            // Amounts of 0 count as unset and are left out, while negative amounts are written.
            if (AppealAmount != 0)
                result += CoreStrings.TxtAppealAmount + ": " + AppealAmount + Environment.NewLine;
            if (SettlementAmount != 0)
                result += CoreStrings.TxtSettlementAmount + ": " + SettlementAmount + Environment.NewLine;
            return result;
        }
    }

    /// <summary>
    /// Hands its base a delegate that builds a new, empty instance on each call.
    /// </summary>
    public class TAQMetadataFactory : MetaDataFactoryRegister<TAQMatterBaseMetaData>
    {
        public TAQMetadataFactory()
            : base(() => new TAQMatterBaseMetaData())
        { }
    }
}
