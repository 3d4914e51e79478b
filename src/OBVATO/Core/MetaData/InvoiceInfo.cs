/*
 * Records where a generated invoice ended up: its file path, its LEDES file path, the ids of its
 * document, copies and LEDES document, and its report data, report name and object. Each setter
 * stores the value and calls NotifyPropertyChanged with its name only when the value differs.
 * FileName and Entries are computed from these fields on each read and have no backing field of
 * their own.
 */
using Newtonsoft.Json;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.IO;

namespace OBVATO.Core.MetaData
{
    public class InvoiceInfo : BaseMetaData
    {
        private string m_FilePath;
        public string FilePath
        {
            get { return m_FilePath; }
            set
            {
                // String != compares by value, ordinally and case-sensitively, so changing only
                // the letter case of the path counts as a change.
                if (m_FilePath != value)
                {
                    m_FilePath = value;
                    this.NotifyPropertyChanged("FilePath");
                }
            }
        }

        /// <summary>
        /// Derived from FilePath on each read, so it raises no notification of its own; a listener
        /// on FilePath must refresh it. For example, "C:\Inv\F-12.pdf" gives "F-12.pdf", and a path
        /// ending in a separator gives an empty string.
        /// </summary>
        public String FileName
        {
            get
            {
                if (String.IsNullOrEmpty(this.FilePath))
                    return String.Empty;
                return Path.GetFileName(this.FilePath);
            }
        }

        private string m_LEDESFilePath;
        public string LEDESFilePath
        {
            get { return m_LEDESFilePath; }
            set
            {
                if (m_LEDESFilePath != value)
                {
                    m_LEDESFilePath = value;
                    this.NotifyPropertyChanged("LEDESFilePath");
                }
            }
        }

        private int? m_JaltetroDocId;
        public int? JaltetroDocId
        {
            get { return m_JaltetroDocId; }
            set
            {
                if (m_JaltetroDocId != value)
                {
                    m_JaltetroDocId = value;
                    NotifyPropertyChanged("JaltetroDocId");
                }
            }
        }

        private int[] m_JaltetroDocCopyIds;
        public int[] JaltetroDocCopyIds
        {
            get { return m_JaltetroDocCopyIds; }
            set
            {
                // Arrays compare by reference here. A new array with the same ids notifies, while
                // editing elements of the current array does not.
                if (m_JaltetroDocCopyIds != value)
                {
                    m_JaltetroDocCopyIds = value;
                    NotifyPropertyChanged("JaltetroDocCopyIds");
                }
            }
        }

        /// <summary>
        /// The entries of the invoice in the document store, by document id: its document, its
        /// copies and its LEDES file, those it keeps; empty when none was filed. Not written in
        /// the JSON (read from the ids above).
        /// </summary>
        [JsonIgnore]
        public List<int> Entries
        {
            get
            {
                // A new list is built on every read, so adding to it changes nothing here. The
                // order is the document id, then the copy ids in array order, then the LEDES id,
                // and duplicates are kept. For example, JaltetroDocId 5, copies {7, 8} and
                // LEDESJaltetroDocId null give [5, 7, 8].
                List<int> entries = new List<int>();
                if (JaltetroDocId.HasValue)
                    entries.Add(JaltetroDocId.Value);
                if (JaltetroDocCopyIds != null)
                    entries.AddRange(JaltetroDocCopyIds);
                if (LEDESJaltetroDocId.HasValue)
                    entries.Add(LEDESJaltetroDocId.Value);
                return entries;
            }
        }

        private int? m_LEDESJaltetroDocId;
        public int? LEDESJaltetroDocId
        {
            get { return m_LEDESJaltetroDocId; }
            set
            {
                if (m_LEDESJaltetroDocId != value)
                {
                    m_LEDESJaltetroDocId = value;
                    NotifyPropertyChanged("LEDESJaltetroDocId");
                }
            }
        }

        private string m_ReportData;
        public string ReportData
        {
            get { return m_ReportData; }
            set
            {
                if (m_ReportData != value)
                {
                    m_ReportData = value;
                    this.NotifyPropertyChanged("ReportData");
                }
            }
        }

        private string m_ReportName;
        public string ReportName
        {
            get { return m_ReportName; }
            set
            {
                if (m_ReportName != value)
                {
                    m_ReportName = value;
                    this.NotifyPropertyChanged("ReportName");
                }
            }
        }

        private string m_InvoiceObject;
        public string InvoiceObject
        {
            get { return m_InvoiceObject; }
            set
            {
                if (m_InvoiceObject != value)
                {
                    m_InvoiceObject = value;
                    this.NotifyPropertyChanged("InvoiceObject");
                }
            }
        }
    }

    public class InvoiceInfoFactory : MetaDataFactoryRegister<InvoiceInfo>
    {
        public InvoiceInfoFactory() : base(() => new InvoiceInfo()) { }
    }
}
