using OBVATO.ImportExport.DataObjects;

namespace OBVATO.ImportExport
{
    /// <summary>
    /// The converter context.
    /// </summary>
    public class ConverterContext : OBVATO.Core.DataObjects.Context
    {
        private IdMappingCollection m_IdMappings;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConverterContext"/> class.
        /// </summary>
        public ConverterContext()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConverterContext"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public ConverterContext(OBVATO.Core.DataObjects.Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the real BO ID should be used.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the real ID should be used; otherwise, <c>false</c>.
        /// </value>
        public bool UseBusinessObjectlId { get; set; }

        /// <summary>
        /// Gets or sets the external name.
        /// </summary>
        /// <value>
        /// The name of the external dbs.
        /// </value>
        public string ExternalName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether all converted objects are marked as NEW.
        /// </summary>
        /// <value>
        ///   <c>true</c> if new; otherwise, <c>false</c>.
        /// </value>
        public bool MarkAllAsNew { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the import process should throw an exception on error.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the import process should throw an exeption on error; otherwise, <c>false</c>.
        /// </value>
        public bool ThrowImportErrors { get; set; }

        /// <summary>
        /// Gets the id mappings.
        /// </summary>
        /// <value>
        /// The id mappings.
        /// </value>
        public IdMappingCollection IdMappings
        {
            get
            {
                if (m_IdMappings == null)
                {
                    // A stored mapping is loaded only for an external source when real object ids
                    // are not used; otherwise the mapping collection is empty and nothing is
                    // loaded.
                    if (!UseBusinessObjectlId && !string.IsNullOrEmpty(ExternalName))
                    {
                        m_IdMappings = new IdMappingCollection(ExternalName, this);
                        m_IdMappings.Load();
                    }
                    else
                    {
                        m_IdMappings = new IdMappingCollection("", this);
                    }
                }

                return m_IdMappings;
            }
        }

        /// <summary>
        /// Refreshes the id mappings.
        /// </summary>
        public void RefreshIdMappings()
        {
            // Clearing the field makes the next IdMappings read build and load the mappings again,
            // for example after ExternalName changes.
            m_IdMappings = null;
        }
    }
}
