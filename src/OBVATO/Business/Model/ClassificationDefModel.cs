using System.Collections.Generic;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Model of one classification definition: its name and the rules that decide whether an
    /// object may (or must) be given an item of it.
    /// </summary>
    public class ClassificationDefModel : BusinessObjectModel
    {
        /// <summary>
        /// Cached cast of Data. It is reset in DetachData.
        /// </summary>
        private ClassificationDef m_Definition;

        public ClassificationDefModel(ClassificationDef definition)
            : base(definition)
        {
        }

        public LocalizableString Name
        {
            get { return Definition != null ? Definition.Name : null; }
        }

        /// <summary>
        /// An object holds at most one item of a unique definition.
        /// </summary>
        public bool IsUnique
        {
            get { return Definition != null && Definition.IsUnique; }
        }

        public bool IsObligatory
        {
            get { return Definition != null && Definition.IsObligatory; }
        }

        /// <summary>
        /// A deprecated definition is kept for the objects that have it but is no longer offered.
        /// </summary>
        public bool IsDeprecated
        {
            get { return Definition != null && Definition.IsDeprecated; }
        }

        public bool IsAlwaysVisible
        {
            get { return Definition != null && Definition.IsAlwaysVisible; }
        }

        /// <summary>
        /// Every item of the definition, sub-items included, by id.
        /// </summary>
        public Dictionary<int, ClassificationItem> GetFlatDictionaryItems()
        {
            if (Definition == null || Definition.Items == null)
                return new Dictionary<int, ClassificationItem>();
            return Definition.Items.GetFlatDictionaryItems();
        }

        public override string ToString()
        {
            return Name != null ? Name.ToString() : string.Empty;
        }

        protected override void AttachData()
        {
            base.AttachData();
            NotifyPropertyChanged("Name");
        }

        protected override void DetachData()
        {
            base.DetachData();
            m_Definition = null;
        }

        internal ClassificationDef Definition
        {
            get
            {
                if (m_Definition == null)
                {
                    m_Definition = Data as ClassificationDef;
                }
                return m_Definition;
            }
        }
    }
}
