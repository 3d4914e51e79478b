/*
 * Metadata type built on BaseMetaData. It holds a list of classification item ids, an optional
 * reference date and a list of notes, each of which may carry a date. A factory registration
 * supplies empty instances of it.
 */
using System;
using System.Collections.Generic;

using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataBinding;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Hierarchy;
using OBVATO.DataContracts;
using OBVATO.DataContracts.DataObjects;
using OBVATO.DataContracts.Errors;
using OBVATO.ImportExport.DataAccess;
using OBVATO.Utilities.Logging;

namespace OBVATO.ImportExport.DataObjects
{
    public class JaltetroImportData : BaseMetaData
    {
        /// <summary>
        /// Nothing here creates the lists, so this and Notes stay null until a caller assigns them.
        /// </summary>
        public List<int> ClassificationItemId { get; set; }
        public DateTime? DateRef { get; set; }
        public List<JaltetroImportNote> Notes { get; set; }
    }

    public class JaltetroImportNote
    {
        public DateTime? Date { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// Registers the way to create empty JaltetroImportData objects.
    /// </summary>
    public class JaltetroImportDataFactory : MetaDataFactoryRegister<JaltetroImportData>
    {
        /// <summary>
        /// The lambda returns a new, empty JaltetroImportData on each call, with every property
        /// left at its default.
        /// </summary>
        public JaltetroImportDataFactory()
            : base(() => new JaltetroImportData())
        {
        }
    }
}
