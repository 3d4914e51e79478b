/*
 * Keeps a legal system's report system ids, country ISO code and division code. Its factory builds
 * fresh instances from a lambda.
 */
using OBVATO.Utilities;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.MetaData
{
    public class LegalSystemMetadata: BaseMetaData
    {
        private List<int> m_ReportSystemIds;
        public List<int> ReportSystemIds
        {
            get
            {
                // The list is created empty on first read without a notification. CountryIsoCode
                // and DivisionCode are auto-properties that never notify.
                if (m_ReportSystemIds== null)
                {
                    m_ReportSystemIds = new List<int>();


                }
                return m_ReportSystemIds;
            }
            set
            {
                // This is a reference comparison, so a new list holding the same ids still
                // notifies.
                if (value != m_ReportSystemIds)
                {
                    m_ReportSystemIds = value;
                    this.NotifyPropertyChanged("ReportSystemIds");
                }
            }
        }

        public String CountryIsoCode { get; set; }

        public string DivisionCode { get; set; }
    }

    public class LegalSystemMetadataFactory : MetaDataFactoryRegister<LegalSystemMetadata>
    {
        public LegalSystemMetadataFactory() : base(() => new LegalSystemMetadata()) { }
    }
}
