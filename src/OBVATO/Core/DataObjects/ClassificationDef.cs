using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A classification: its name (classification name list), its rules (obligatory, unique,
    /// editable...) and its tree of items. LoadAllItems and LoadCustomSorted say how the items are
    /// read: with the inactive ones, and in their rank order.
    /// </summary>
    public class ClassificationDef : BusinessObject
    {
        private LazyBusinessObjectCollection<ClassificationItemCollection> m_Items;
        private LazyBusinessObjectCollection<ClassificationDefLinkCollection> m_DefLinks;
        private LocalizableString m_Name;

        public ClassificationDef(Context context = null) : base(context)
        {
        }

        public ClassificationDef(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ClassificationDef(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Items = CreateLazyDependency(Singleton<ClassificationItemCollectionCreator>.Instance, ClassificationItemAttributes.ClassificationDefId);
            m_DefLinks = CreateLazyDependency(Singleton<ClassificationDefLinkCollectionCreator>.Instance, ClassificationDefLinkAttributes.ClassificationDefId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAClassificationDef(Context.Storage);
        }

        /// <summary>
        /// Texts edited through the object are written to their string list before it is saved;
        /// the classifications kept in the cache are read again after it.
        /// </summary>
        public override Status DoSave()
        {
            Status status = m_Name.SaveIfEdited(Context, ListTypeNames.ClassificationDefName);
            status = status == Status.Success ? base.DoSave() : status;
            ClassificationDefCollection.ClearCache(Context, false);
            return status;
        }

        public override string ToString()
        {
            return Name?.Value ?? string.Empty;
        }

        #region Properties

        public LocalizableString Name
        {
            get
            {
                if (m_Name == null && Attributes[ClassificationDefAttributes.Name] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.ClassificationDefName, Convert.ToInt32(Attributes[ClassificationDefAttributes.Name]), Context);
                return m_Name;
            }
            set { SetAttribute(ClassificationDefAttributes.Name, value, ref m_Name); }
        }

        /// <summary>
        /// The tree of items, read on first use.
        /// </summary>
        public ClassificationItemCollection Items
        {
            get { return m_Items.Value; }
        }

        /// <summary>
        /// Adds to the classification the items of a CSV text (';' between the fields, a header
        /// line naming the columns): code, fr, en and, when given, parent (the code of the parent
        /// item, read earlier in the text or already in the classification). An item whose code the
        /// classification already has takes the new names instead. Each item is saved as it is read;
        /// the first failed save stops the import.
        /// </summary>
        public Status ImportFromCSV(Stream stream, Encoding encoding)
        {
            Dictionary<string, ClassificationItem> byCode = Items.GetRecursiveList()
                .Where(x => !string.IsNullOrEmpty(x.Code))
                .GroupBy(x => x.Code)
                .ToDictionary(x => x.Key, x => x.First());

            using (CsvReader csv = new CsvReader(stream, true, encoding, ';'))
            {
                CsvRow row;
                while ((row = csv.ReadRow()) != null)
                {
                    string code = row["code"];
                    if (string.IsNullOrWhiteSpace(code))
                        continue;

                    Dictionary<string, string> names = new Dictionary<string, string>
                    {
                        { "fr", row["fr"] ?? string.Empty },
                        { "en", row["en"] ?? string.Empty },
                    };

                    ClassificationItem item;
                    if (byCode.TryGetValue(code, out item))
                    {
                        if (item.Value != null && item.Value.SetValuesFrom(names))
                        {
                            Status saved = item.Value.Save(Context, ListTypeNames.ClassificationItemValue);
                            if (saved != Status.Success)
                                return saved;
                        }
                    }
                    else
                    {
                        item = new ClassificationItem(Context);
                        item.Code = code;
                        item.Definition = this;
                        item.Value = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString(ListTypeNames.ClassificationItemValue, names, Context);
                        byCode[code] = item;
                    }

                    string parentCode = row["parent"];
                    ClassificationItem parent;
                    if (!string.IsNullOrWhiteSpace(parentCode) && byCode.TryGetValue(parentCode, out parent) && parent != item)
                        item.ParentId = parent.Id;

                    Status status = item.Save();
                    if (status != Status.Success)
                        return status;
                }
            }
            return Status.Success;
        }

        /// <summary>
        /// The classes of objects that the classification is given to.
        /// </summary>
        public ClassificationDefLinkCollection DefLinks
        {
            get { return m_DefLinks.Value; }
        }

        public int SystemId
        {
            get { return Convert.ToInt32(Attributes[ClassificationDefAttributes.SystemId]); }
            set { SetAttribute(ClassificationDefAttributes.SystemId, value); }
        }

        /// <summary>
        /// A classification of the program (with a system id) rather than one made by users.
        /// </summary>
        public bool IsSystem
        {
            get { return SystemId != 0; }
        }

        public bool IsEditable
        {
            get { return Convert.ToBoolean(Attributes[ClassificationDefAttributes.IsEditable]); }
            set { SetAttribute(ClassificationDefAttributes.IsEditable, value); }
        }

        public bool IsObligatory
        {
            get { return Convert.ToBoolean(Attributes[ClassificationDefAttributes.IsObligatory]); }
            set { SetAttribute(ClassificationDefAttributes.IsObligatory, value); }
        }

        public bool IsUnique
        {
            get { return Convert.ToBoolean(Attributes[ClassificationDefAttributes.IsUnique]); }
            set { SetAttribute(ClassificationDefAttributes.IsUnique, value); }
        }

        public bool IsDeprecated
        {
            get { return Convert.ToBoolean(Attributes[ClassificationDefAttributes.IsDeprecated]); }
            set { SetAttribute(ClassificationDefAttributes.IsDeprecated, value); }
        }

        public bool IsAlwaysVisible
        {
            get { return Convert.ToBoolean(Attributes[ClassificationDefAttributes.IsAlwaysVisible]); }
            set { SetAttribute(ClassificationDefAttributes.IsAlwaysVisible, value); }
        }

        public bool CanBeManaged
        {
            get { return Convert.ToBoolean(Attributes[ClassificationDefAttributes.CanBeManaged]); }
            set { SetAttribute(ClassificationDefAttributes.CanBeManaged, value); }
        }

        /// <summary>
        /// The items keep their default order (by id) rather than their ranks.
        /// </summary>
        public bool IsDefaultRank
        {
            get { return Convert.ToBoolean(Attributes[ClassificationDefAttributes.IsDefaultRank]); }
            set { SetAttribute(ClassificationDefAttributes.IsDefaultRank, value); }
        }

        /// <summary>
        /// Items reads the inactive items too.
        /// </summary>
        public bool LoadAllItems { get; set; }

        /// <summary>
        /// Items reads the active and selectable items first, in their rank order.
        /// </summary>
        public bool LoadCustomSorted { get; set; }

        #endregion
    }
}
