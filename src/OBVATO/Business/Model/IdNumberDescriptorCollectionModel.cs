/*
 * Edits the identification-number descriptors that belong to one object class. The constructor
 * stores the class id and builds item models from the given descriptor collection.
 * RefreshCollection clears those models, points the model at a new source collection and builds
 * them again. Validation first rejects the collection when two descriptors share a description
 * value, then checks each descriptor. GetCollectionErrorMsg follows the same order to produce a
 * message.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using System;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class IdNumberDescriptorCollectionModel : BusinessObjectCollectionModel<IdNumberDescriptorModel, IdNumberDescriptor>
    {
        #region Variables

        private string m_ClassName;

        #endregion

        #region Contructors

        public IdNumberDescriptorCollectionModel(int objectClassId, IdNumberDescriptorCollection descriptors) :
            base(descriptors)
        {
            ObjectClassId = objectClassId;

            InitializeCollection();
        }

        #endregion

        #region Methods

        public void RefreshCollection(IdNumberDescriptorCollection newSourceCollection)
        {
            // The sync flag is reset and the existing item models are cleared before the source is
            // swapped. InitializeCollection then rebuilds the models from newSourceCollection.
            m_Synchronizing = false;
            ClearItems();
            m_SourceCollection = newSourceCollection;
            InitializeCollection();
        }

        public override bool IsValid()
        {
            // Grouping by description value and keeping one descriptor per group counts the
            // distinct descriptions. For example, descriptions "A", "B", "A" give 2 groups against
            // 3 items, so the collection is invalid.
            var groupedList = SourceColllection.GroupBy(x => x.Description.Value)
                                               .Select(group => group.First());

            if (groupedList.Count() != SourceColllection.Count)
            {
                return false;
            }

            // Reached only when every description is distinct. The first descriptor that fails its
            // own IsValid makes the whole collection invalid.
            foreach (var descriptorModel in SourceColllection)
            {
                if (!descriptorModel.IsValid())
                {
                    return false;
                }
            }

            return true;
        }

        public override string GetCollectionErrorMsg(string separator, int errorLevel = 0)
        {
            var groupedList = SourceColllection.GroupBy(x => x.Description.Value)
                                               .Select(group => group.First());

            // A duplicate description returns only the IdNumberSameDesc message and skips the
            // per-descriptor errors.
            if (groupedList.Count() != SourceColllection.Count)
            {
                return ModelStrings.IdNumberSameDesc;
            }
            else
            {
                string msg = string.Empty;

                foreach (var descriptorModel in SourceColllection)
                {
                    string[] errors1 = descriptorModel.ValidationManager.GetErrorMessages();
                    if (errors1.Length > 0)
                    {
                        // Each descriptor that has errors adds a newline, its description value,
                        // another newline and its errors joined by separator. When no descriptor
                        // has errors, the result is an empty string.
                        msg += Environment.NewLine + descriptorModel.Description.Value + Environment.NewLine + string.Join(separator, errors1);
                    }
                }

                return msg;
            }
        }

        protected override IdNumberDescriptorModel CreateItem(IdNumberDescriptor sourceItem)
        {
            return new IdNumberDescriptorModel(sourceItem);
        }

        protected override IdNumberDescriptor GetSourceItem(IdNumberDescriptorModel item)
        {
            return item.Descriptor;
        }

        #endregion

        #region Properties

        public override string Name
        {
            get
            {
                return ClassName;
            }
        }

        public string ClassName
        {
            get
            {
                return m_ClassName;
            }
            set
            {
                if (m_ClassName != value)
                {
                    m_ClassName = value;
                }
            }
        }

        public int ObjectClassId
        {
            get; private set;
        }

        public IdNumberDescriptorCollection SourceColllection
        {
            get
            {
                return m_SourceCollection as IdNumberDescriptorCollection;
            }
        }

        #endregion

    }
}
