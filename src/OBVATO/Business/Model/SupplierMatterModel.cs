/*
 * Extends the matter model with the matter's supplier. The supplier's model is built lazily from
 * the first intervenor with the Supplier role and exposed through a thin wrapper. A
 * PropertyChanged subscription marks the matter's data dirty whenever the supplier changes, so a
 * supplier edit alone still counts as a change to the matter. Save writes a dirty supplier before
 * the matter, and DetachData removes the subscription and drops the wrapper.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Amendment;
using OBVATO.Core.BusinessTools.DocumentGeneration;
using OBVATO.Core.BusinessTools.Finance;
using OBVATO.Core.BusinessTools.Intervenant;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Finance.Common;
using OBVATO.Core.DataObjects.Finance.Common.FEE;
using OBVATO.Core.DataObjects.MultiEntities;
using OBVATO.Core.DataObjects.RoleStringRepresentation;
using OBVATO.Core.DataObjects.Tracking;
using OBVATO.Core.DataObjects.Validation;
using OBVATO.Core.DocGenerator;
using OBVATO.Core.DocGenerator.DataObjects.DocumentType;
using OBVATO.Core.DocGenerator.DataObjects.ProjectFile;
using OBVATO.Core.DocGenerator.DataObjects.ProjectTab;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.SubscriptionManagement;
using OBVATO.Core.SubscriptionManagement.DataObjects;
using OBVATO.Core.Synchronisation;
using OBVATO.Utilities;
using System.ComponentModel;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Licensing;

namespace OBVATO.Business.Model
{
    public class SupplierMatterModel : MatterModel
    {
        private SupplierModelWrapper m_SupplierModel;
        private SupplierBO m_SupplierMatterMetaData;
        #region Constructors

        public SupplierMatterModel(Matter matter)
            : base(matter)
        { }

        #endregion

        #region Public members

        public SupplierModelWrapper SupplierModel
        {
            get
            {
                if (m_SupplierModel == null)
                {
                    // Only the first supplier intervenor is used; without one, SupplierModel stays
                    // null and is looked up again on the next read.
                    Intervenor supplierIntervenor = BTMatter.GetIntervenorFromMatterBySystemId(Matter, IntervenorRoleSystemIds.Supplier).FirstOrDefault();
                    if (supplierIntervenor != null)
                    {
                        var supplierModel = new SupplierModel(BTActor.GetSupplierBO(supplierIntervenor.Actor, true), supplierIntervenor.Actor);
                        // The handler subscribed here is removed again in DetachData, using an
                        // equal delegate.
                        supplierModel.PropertyChanged += new PropertyChangedEventHandler(m_SupplierModel_PropertyChanged);
                        m_SupplierModel = new SupplierModelWrapper(supplierModel);
                    }
                }

                return m_SupplierModel;
            }
        }

        void m_SupplierModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Marks the matter dirty on any supplier property change, so a matter with only
            // supplier edits still counts as modified.
            this.Data.Tracker.IsDirty = true;
        }
        #endregion

        #region Overriden methods API

        public override Status Save()
        {
            Status saveStatus = Status.Ok;

            // The supplier is saved first; if that fails, the matter is not saved. Without a
            // supplier intervenor, SupplierModel is null and only the matter is saved.
            if (this.SupplierModel != null && this.SupplierModel.Model.IsDirty)
            {
                saveStatus = this.SupplierModel.Model.Save();
                if (saveStatus != Status.Ok)
                    return saveStatus;
            }

            return base.Save();
        }

        #endregion

        #region Protected Members

        protected SupplierBO SupplierMatterMetaData
        {
            get
            {
                if (m_SupplierMatterMetaData == null)
                {
                    // Cached after the first non-null result from GetSupplierMetaData; a null
                    // result is requested again on the next read.
                    m_SupplierMatterMetaData = GetSupplierMetaData();
                }

                return m_SupplierMatterMetaData;
            }
        }

        protected override void AttachData()
        {
            base.AttachData();

            // Notifies SupplierModel so bindings read the supplier again for the newly attached
            // matter.
            NotifyPropertyChanged("SupplierModel");
        }

        protected override void DetachData()
        {
            base.DetachData();
            // A new delegate for the same target and method counts as equal, so this removes the
            // handler added in SupplierModel.
            if (m_SupplierModel != null) m_SupplierModel.Model.PropertyChanged -= new PropertyChangedEventHandler(m_SupplierModel_PropertyChanged);
            m_SupplierModel = null;
        }

        #endregion
    }

    /// <summary>
    /// Holds one SupplierModel and exposes it unchanged as Model.
    /// </summary>
    public class SupplierModelWrapper
    {
        private SupplierModel m_SupplierCardModel;

        public SupplierModelWrapper(SupplierModel supplierCardModel)
        {
            m_SupplierCardModel = supplierCardModel;
        }

        public SupplierModel Model
        {
            get
            {
                return m_SupplierCardModel;
            }
        }
    }
}
