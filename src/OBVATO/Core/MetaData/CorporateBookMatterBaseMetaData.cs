/*
 * Holds the metadata for a corporate book matter: the actor it is for, an optional published file
 * definition, the checked register ids and a collection of individuals registers. Each register
 * holds observable items, and change events bubble upward. An item change raises "Items" on its
 * register, and a change in the register collection raises IndividualsRegisterDatas on the matter.
 * The obsolete single-register field is migrated into the collection the first time the collection
 * is read. Registers carry a SystemId of 1 or 2. The two Convert methods produce a register for
 * the other system, copying items only when the source belongs to the opposite system.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Linq;
using System.Security.AccessControl;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Core.MetaData
{
    public class CorporateBookMatterBaseMetaData : MatterTypeBaseMetaData
    {
        int m_ForActorId;
        Nullable<int> m_PublishedFileDefinitionId;
        /// <summary>
        /// Created on first read, which is also when the obsolete single register is moved into it.
        /// </summary>
        ObservableItemCollection<IndividualsRegisterData> m_IndividualsRegisterDatas;
        [System.Obsolete]
        IndividualsRegisterData m_IndividualsRegisterData;
        /// <summary>
        /// The setter compares by reference, so changing elements inside the same array raises no
        /// notification.
        /// </summary>
        int[] m_CheckedRegisterIds;

        public int ForActorId
        {
            get { return m_ForActorId; }
            set { if (m_ForActorId != value) { m_ForActorId = value; NotifyPropertyChanged(nameof(ForActorId)); } }
        }

        public Nullable<int> PublishedFileDefinitionId
        {
            get { return m_PublishedFileDefinitionId; }
            set { if (m_PublishedFileDefinitionId != value) { m_PublishedFileDefinitionId = value; NotifyPropertyChanged(nameof(PublishedFileDefinitionId)); } }
        }

        public ObservableItemCollection<IndividualsRegisterData> IndividualsRegisterDatas
        {
            get {
                // Migration runs whenever the field is null: on first read, or on a read after the
                // property was set to null. Assigning a collection first skips migration entirely.
                if (m_IndividualsRegisterDatas == null)
                {
                    m_IndividualsRegisterDatas = new ObservableItemCollection<IndividualsRegisterData>();
                    // Hooked before the legacy register is added, so that Add also raises
                    // IndividualsRegisterDatas.
                    m_IndividualsRegisterDatas.Changed += m_IndividualsRegisterData_PropertyChanged;
                    // A legacy register with no items is dropped rather than migrated as an empty
                    // entry.
                    if (m_IndividualsRegisterData != null && m_IndividualsRegisterData.Items != null && m_IndividualsRegisterData.Items.Any())
                    {
                        // Migrated legacy registers are tagged as system 1. A register whose
                        // SystemId was never set would otherwise read as 2.
                        m_IndividualsRegisterData.SystemId = 1;
                        // The same instance is added, so the obsolete property and the collection
                        // then share one object.
                        m_IndividualsRegisterDatas.Add(m_IndividualsRegisterData);
                    }
                }
                return m_IndividualsRegisterDatas;
            }
            set
            {
                if (m_IndividualsRegisterDatas != value)
                {
                    // Unhooks the old collection so it no longer raises notifications for this
                    // matter after being replaced.
                    if (m_IndividualsRegisterDatas != null)
                    {
                        m_IndividualsRegisterDatas.Changed -= m_IndividualsRegisterData_PropertyChanged;
                    }

                    m_IndividualsRegisterDatas = value;
                    if (m_IndividualsRegisterDatas != null)
                    {
                        m_IndividualsRegisterDatas.Changed += m_IndividualsRegisterData_PropertyChanged;
                    }

                    NotifyPropertyChanged(nameof(IndividualsRegisterDatas));
                }
            }
        }

        /// <summary>
        /// Any change inside the collection is reported as a change of the whole
        /// IndividualsRegisterDatas property.
        /// </summary>
        void m_IndividualsRegisterData_PropertyChanged(Object sender, EventArgs e)
        {
            this.NotifyPropertyChanged(nameof(IndividualsRegisterDatas));
        }

        public int[] CheckedRegisterIds
        {
            get { return m_CheckedRegisterIds; }
            set { if (m_CheckedRegisterIds != value) { m_CheckedRegisterIds = value; NotifyPropertyChanged(nameof(CheckedRegisterIds)); } }
        }

        public override String ToNote()
        {
            // Contributes no text to the matter's note.
            return String.Empty;
        }

        [System.Obsolete]
        public IndividualsRegisterData IndividualsRegisterData
        {
            get
            {
                return m_IndividualsRegisterData;
            }
            set
            {
                // Raises no property change, unlike every other setter here, so bound views are
                // not told about the assignment.
                if (m_IndividualsRegisterData != value)
                {
                    m_IndividualsRegisterData = value;
                }
            }
        }

    }

    /// <summary>
    /// One register of individuals with a description, a system tag and a list of items.
    /// </summary>
    public class IndividualsRegisterData : JCBaseModel
    {
        ObservableItemCollection<IndividualsRegisterItemData> m_Items;
        String m_Description;

        Nullable<Int32> m_SystemId;
        public ObservableItemCollection<IndividualsRegisterItemData> Items
        {
            get
            {
                // Lazily created and hooked, so reading Items never returns null.
                if (this.m_Items == null)
                {
                    this.m_Items = new ObservableItemCollection<IndividualsRegisterItemData>();
                    this.m_Items.Changed += m_Items_Changed;
                }
                return this.m_Items;
            }
            set
            {
                if (this.m_Items != value)
                {
                    if (this.m_Items != null)
                    {
                        this.m_Items.Changed -= m_Items_Changed;
                    }

                    this.m_Items = value;
                    if (this.m_Items != null)
                    {
                        this.m_Items.Changed += m_Items_Changed;
                    }
                    this.NotifyPropertyChanged("Items");
                }
            }
        }

        /// <summary>
        /// Description
        /// </summary>
		public String Description
        {
            get
            { return m_Description; }
            set
            {
                if (this.m_Description != value)
                {
                    this.m_Description = value;
                    this.NotifyPropertyChanged("Description");
                }
            }
        }

        void m_Items_Changed(Object sender, EventArgs e)
        {
            this.NotifyPropertyChanged("Items");
        }

        public Nullable<Int32> SystemId
        {
            get
            {
                // An unset system id reads as 2, so the getter never returns null. The setter
                // still compares against the raw field, so assigning 2 to an unset register raises
                // a change.
                return m_SystemId ?? 2;
            }
            set
            {
                if (m_SystemId != value)
                {
                    m_SystemId = value;
                    NotifyPropertyChanged(nameof(SystemId));
                }
            }
        }

        /// <summary>
        /// Builds a new system 2 register with the same description. Items are copied only when
        /// this register is system 1; otherwise the result has an empty item list. For example, a
        /// register already at 2 (or unset, which reads as 2) converts to an empty system 2
        /// register.
        /// </summary>
        public IndividualsRegisterData ConvertDefaultToPACI()
        {
            IndividualsRegisterData datas = new IndividualsRegisterData();
            datas.Description = this.Description;
            datas.SystemId = 0x02;
            datas.Items = new ObservableItemCollection<IndividualsRegisterItemData>();

            if (this.SystemId == 0x01)
            {
                // Each item gets a fresh object with actor, acquisition date, address, cessation
                // date, declared flag and reason copied. OfficeAddressId and OtherUsedName are not
                // copied.
                foreach (IndividualsRegisterItemData item in this.Items)
                {
                    IndividualsRegisterItemData newItem = new IndividualsRegisterItemData();
                    newItem.ActorId = item.ActorId;
                    newItem.AcquisitionDate = item.AcquisitionDate;
                    newItem.AddressId = item.AddressId;
                    newItem.CessationDate = item.CessationDate;
                    newItem.IsDeclared = item.IsDeclared;
                    newItem.ReasonOfDetention = item.ReasonOfDetention;
                    datas.Items.Add(newItem);
                }
            }
            return datas;
        }

        /// <summary>
        /// Mirror of ConvertDefaultToPACI: the result is system 1, and items are copied only from a
        /// system 2 source. For example, a register whose SystemId was never set reads as 2, so its
        /// items are copied into the new system 1 register.
        /// </summary>
        public IndividualsRegisterData ConvertDefaultToBU()
        {
            IndividualsRegisterData datas = new IndividualsRegisterData();
            datas.Description = this.Description;
            datas.SystemId = 0x01;
            datas.Items = new ObservableItemCollection<IndividualsRegisterItemData>();

            if (this.SystemId == 0x02)
            {
                foreach (IndividualsRegisterItemData item in this.Items)
                {
                    IndividualsRegisterItemData newItem = new IndividualsRegisterItemData();
                    newItem.ActorId = item.ActorId;
                    newItem.AcquisitionDate = item.AcquisitionDate;
                    newItem.AddressId = item.AddressId;
                    newItem.CessationDate = item.CessationDate;
                    newItem.IsDeclared = item.IsDeclared;
                    newItem.ReasonOfDetention = item.ReasonOfDetention;
                    datas.Items.Add(newItem);
                }
            }

            return datas;
        }
    }

    /// <summary>
    /// One entry in a register. Every setter raises a change only when the value differs, which
    /// makes the owning register raise "Items" through its collection.
    /// </summary>
    public class IndividualsRegisterItemData : JCBaseModel
    {
        String m_OtherUsedName;

        Int32 m_ActorId;
        Int32 m_AddressId;
		Int32 m_OfficeAddressId;
        DateTime? m_AcquisitionDate;
        DateTime? m_CessationDate;
		String m_ReasonOfDetention;
        Boolean m_IsDeclared;

        public Int32 ActorId
        {
            get { return m_ActorId; }
            set { if (m_ActorId != value) { m_ActorId = value; NotifyPropertyChanged(nameof(ActorId)); } }
        }

        public Int32 AddressId
        {
            get { return m_AddressId; }
            set { if (m_AddressId != value) { m_AddressId = value; NotifyPropertyChanged(nameof(AddressId)); } }
        }

		public Int32 OfficeAddressId
        {
            get { return m_OfficeAddressId; }
            set { if (m_OfficeAddressId != value) { m_OfficeAddressId = value; NotifyPropertyChanged(nameof(OfficeAddressId)); } }
        }

		public DateTime? AcquisitionDate
        {
            get { return m_AcquisitionDate; }
            set { if (m_AcquisitionDate != value) { m_AcquisitionDate = value; NotifyPropertyChanged(nameof(AcquisitionDate)); } }
        }

		public DateTime? CessationDate
        {
            get { return m_CessationDate; }
            set { if (m_CessationDate != value) { m_CessationDate = value; NotifyPropertyChanged(nameof(CessationDate)); } }
        }

		public String ReasonOfDetention
        {
            get { return m_ReasonOfDetention; }
            set { if (m_ReasonOfDetention != value) { m_ReasonOfDetention = value; NotifyPropertyChanged(nameof(ReasonOfDetention)); } }
        }

        public Boolean IsDeclared
        {
            get { return m_IsDeclared; }
            set { if (m_IsDeclared != value) { m_IsDeclared = value; NotifyPropertyChanged(nameof(IsDeclared)); } }
        }

        public String OtherUsedName
        {
            get { return m_OtherUsedName; }
            set { if (m_OtherUsedName != value) { m_OtherUsedName = value; NotifyPropertyChanged(nameof(OtherUsedName)); } }
        }
    }

    /// <summary>
    /// Registers a constructor lambda so the metadata framework can create empty corporate book
    /// metadata.
    /// </summary>
    public class CorporateBookMetadataFactory : MetaDataFactoryRegister<CorporateBookMatterBaseMetaData>
    {
        public CorporateBookMetadataFactory() 
            : base (() => new CorporateBookMatterBaseMetaData())
        { }
    }
}
