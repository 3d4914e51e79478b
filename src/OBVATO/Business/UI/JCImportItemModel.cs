using System;
using System.Windows;
using System.Windows.Controls;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.DataContracts;
using OBVATO.ImportExport;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// One record of an import file (a data contract) in the import wizard: its link (IdMapping)
    /// to an existing business object, its validation, and its previews (the record as read, the
    /// business object it is linked to).
    /// </summary>
    public abstract class JCImportItemModel<T> : JCBaseModel, IJCImportItemModel where T : class, IDCObject
    {
        private IdMapping m_DataMapping;
        private ValidationManager m_ValidationManager;
        protected ConverterContext m_Context;

        protected JCImportItemModel(T dataContract, IdMapping dataMapping, ConverterContext context)
        {
            DataContract = dataContract;
            m_DataMapping = dataMapping;
            m_Context = context;
            m_ValidationManager = new ValidationManager();
            m_ValidationManager.Register(nameof(DataMapping), ValidateMapping);
        }

        public T DataContract { get; private set; }

        IDCObject IJCImportItemModel.DataContract
        {
            get { return DataContract; }
        }

        /// <summary>
        /// The kind of record: the contract's class name without its DC prefix (PhysicalActor,
        /// Matter...).
        /// </summary>
        public virtual string DCObjectType
        {
            get
            {
                string name = DataContract.GetType().Name;
                return name.StartsWith("DC") ? name.Substring(2) : name;
            }
        }

        public abstract string StringValue { get; }

        public IdMapping DataMapping
        {
            get { return m_DataMapping; }
            set
            {
                if (m_DataMapping != value)
                {
                    m_DataMapping = value;
                    NotifyPropertyChanged(nameof(DataMapping));
                }
            }
        }

        public ValidationManager ValidationManager
        {
            get { return m_ValidationManager; }
        }

        /// <summary>
        /// The business object type the records of this kind become (null: no link can be made by
        /// hand for this kind).
        /// </summary>
        protected virtual Type BusinessObjectType
        {
            get { return null; }
        }

        /// <summary>
        /// Lets the user pick the existing business object this record stands for; null when
        /// none is chosen.
        /// </summary>
        protected virtual BusinessObject SelectBusinessObject()
        {
            return null;
        }

        /// <summary>
        /// The business object of the given id, for the linked preview.
        /// </summary>
        protected virtual BusinessObject LoadBusinessObject(int objectId)
        {
            return null;
        }

        protected abstract void ValidateMapping(OBVATO.Core.DataObjects.ValidationResult result);

        public bool IsValid(bool notify)
        {
            bool isValid = m_ValidationManager.Validate(true);
            if (notify)
            {
                NotifyPropertyChanged(nameof(Error));
                NotifyPropertyChanged(nameof(DataMapping));
            }
            return isValid;
        }

        /// <summary>
        /// A new, unsaved link of this record to the business object the user picks, keyed as the
        /// importer reads it (the contract's class id and id in the file's name space).
        /// </summary>
        public IdMapping FindDataMapping()
        {
            if (BusinessObjectType == null)
                return null;
            BusinessObject businessObject = SelectBusinessObject();
            if (businessObject == null)
                return null;
            int classId = ClassIds.Get(BusinessObjectType);
            return new IdMapping(m_Context)
            {
                ExternalName = m_Context.ExternalName,
                ExternalClassId = classId.ToString(),
                ExternalId = DataContract.Id,
                ObjectClassId = classId,
                ObjectId = businessObject.Id
            };
        }

        public virtual void UpdateModelData()
        {
            IsValid(false);
        }

        public FrameworkElement CreateDCPreviewControl()
        {
            return new TextBlock() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(5) };
        }

        public FrameworkElement CreateBOPreviewControl()
        {
            return new TextBlock() { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(5) };
        }

        public void UpdateDCPreviewControl(FrameworkElement DCpreviewControl)
        {
            ((TextBlock)DCpreviewControl).Text = DCObjectType + " " + DataContract.Id + Environment.NewLine + StringValue;
        }

        public void UpdateBOPreviewControl(FrameworkElement BOpreviewControl)
        {
            int objectId = 0;
            if (DataMapping != null)
                objectId = DataMapping.ObjectId;
            else if (m_Context.UseBusinessObjectlId)
                int.TryParse(DataContract.Id, out objectId);
            BusinessObject businessObject = objectId > 0 ? LoadBusinessObject(objectId) : null;
            ((TextBlock)BOpreviewControl).Text = businessObject != null ? businessObject.ToString() : string.Empty;
        }

        #region IDataErrorInfo
        public string Error
        {
            get { return string.Join(Environment.NewLine, m_ValidationManager.GetMessages()); }
        }

        public string this[string columnName]
        {
            get { return m_ValidationManager.GetMessage(columnName); }
        }
        #endregion
    }
}
