/*
 * Builds the set of transaction family tiles for a financial summary and lays them out for a view.
 * The Families property decides, once per instance, which family models to create. It goes by the
 * matter type and a permission check for each family, and FamiliesRow slices that cached list into
 * fixed rows of three for binding. A null matter selects the home layout, with up to six families
 * built without a matter; a supplier matter gets only the supplier family; any other matter gets
 * up to three client families tied to it. GetDefaultControl binds the control to this object so
 * the rows are read through data binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;


namespace OBVATO.Business.UI
{
    #region JCFamiliesTransactionsModel

    public class JCFamiliesTransactionsModel : JCCoreView
    {
        /// <summary>
        /// The matter may be null, which makes IsClient and IsSupplier both false and sends
        /// Families to the home branch; the summary is passed unchanged to every family model
        /// created.
        /// </summary>
        public JCFamiliesTransactionsModel(Context context, FinancialSummaryModel summary, Matter matter = null) : base(context)
        {
            m_Matter = matter;
            m_Summary = summary;
        }

        /// <summary>
        /// Built on first read and cached in m_Families, so permissions and the matter's alive
        /// state are evaluated only once per instance; later permission or date changes appear only
        /// in a new model. The order of the Add calls is the tile order, which FamiliesRow fills
        /// left to right, row by row.
        /// </summary>
        private List<JCBaseFamilyModel> Families
        {
            get
            {
                if (m_Families == null)
                {
                    m_Families = new List<JCBaseFamilyModel>();

                    if (IsClient)
                    {
                        if (PermissionManager.Instance.HasAccess((int)BusinessRuleNodeId.FacturationFamilyNodeId, (int)BusinessRuleNodeId.BusinessRulesFolderId, Context))
                        {
                            // Facturation and recovery tiles are offered only while the matter is
                            // alive at the current time, whereas the trust tile below depends on
                            // permission alone.
                            if (m_Matter == null || m_Matter.IsAlive(DateTime.Now))
                            {
                                m_Families.Add(new JCFacturationFamilyModel(Context, m_Summary, m_Matter));
                            }
                        }
                        
                        if (PermissionManager.Instance.HasAccess((int)BusinessRuleNodeId.RecoveryFamilyNodeId, (int)BusinessRuleNodeId.BusinessRulesFolderId, Context))
                        {
                            if (m_Matter == null || m_Matter.IsAlive(DateTime.Now))
                            {
                                m_Families.Add(new JCRecoveryFamilyModel(Context, m_Summary, m_Matter));
                            }
                        }

                        if (PermissionManager.Instance.HasAccess((int)BusinessRuleNodeId.TrustFamilyNodeId, (int)BusinessRuleNodeId.BusinessRulesFolderId, Context))
                        {
                            m_Families.Add(new JCTrustFamilyModel(Context, m_Summary, m_Matter));
                        }
                    }
                    else if (IsSupplier)
                    {
                        if (PermissionManager.Instance.HasAccess((int)BusinessRuleNodeId.SupplierFamilyNodeId, (int)BusinessRuleNodeId.BusinessRulesFolderId, Context))
                        {
                            m_Families.Add(new JCSupplierFamilyModel(Context, m_Summary, m_Matter));
                        }
                    }
                    else
                    {
                        // Home branch: no matter is attached to these models, and the six
                        // permission checks give at most six tiles.
                        if (PermissionManager.Instance.HasAccess((int)BusinessRuleNodeId.FacturationFamilyNodeId, (int)BusinessRuleNodeId.BusinessRulesFolderId, Context))
                        {
                            m_Families.Add(new JCFacturationFamilyModel(Context, m_Summary));
                        }

                        if (PermissionManager.Instance.HasAccess((int)BusinessRuleNodeId.RecoveryFamilyNodeId, (int)BusinessRuleNodeId.BusinessRulesFolderId, Context))
                        {
                            m_Families.Add(new JCRecoveryFamilyModel(Context, m_Summary));
                        }

                        if (PermissionManager.Instance.HasAccess((int)BusinessRuleNodeId.SupplierFamilyNodeId, (int)BusinessRuleNodeId.BusinessRulesFolderId, Context))
                        {
                            m_Families.Add(new JCSupplierFamilyModel(Context, m_Summary));
                        }

                        if (PermissionManager.Instance.HasAccess((int)BusinessRuleNodeId.AccountingFamilyNodeId, (int)BusinessRuleNodeId.BusinessRulesFolderId, Context))
                        {
                            m_Families.Add(new JCAccountingFamilyModel(Context, m_Summary));
                        }

                        if (PermissionManager.Instance.HasAccess((int)BusinessRuleNodeId.DepositFamilyNodeId, (int)BusinessRuleNodeId.BusinessRulesFolderId, Context))
                        {
                            m_Families.Add(new JCDepositFamilyModel(Context, m_Summary));
                        }

                        if (PermissionManager.Instance.HasAccess((int)BusinessRuleNodeId.TrustFamilyNodeId, (int)BusinessRuleNodeId.BusinessRulesFolderId, Context))
                        {
                            m_Families.Add(new JCTrustFamilyModel(Context, m_Summary));
                        }
                    }
                }

                return m_Families;
            }
        }

        /// <summary>
        /// Rebuilt on every read into exactly four rows of up to three items each, with unused rows
        /// left as empty lists. For example, five families give rows of 3, 2, 0 and 0, and a family
        /// past the twelfth would not appear.
        /// </summary>
        public List<FamiliesRow> FamiliesRow
        {
            get
            {
                // 4 rows x 3 columns, allow empty cells
                var groupedFamilies = new List<FamiliesRow>
                {
                    new FamiliesRow
                    {
                        Items = Families.Take(3).ToList()
                    },
                    new FamiliesRow
                    {
                        Items = Families.Skip(3).Take(3).ToList()
                    },
                    new FamiliesRow
                    {
                        Items = Families.Skip(6).Take(3).ToList()
                    },
                    // Above 9 families, add a 4th family tile row
                    new FamiliesRow
                    {
                        Items = Families.Skip(9).Take(3).ToList()
                    }
                };

                return groupedFamilies;
            }
        }

        /// <summary>
        /// Both flags require a matter, so with a null matter neither holds and Families takes the
        /// home branch; the matter's system type id is cast and compared against the Supplier
        /// value.
        /// </summary>
        bool IsClient => m_Matter != null && (MatterModel.MatterTypeAttributes)m_Matter.MatterTypeSystemId != MatterModel.MatterTypeAttributes.Supplier;

        bool IsSupplier => m_Matter != null && (MatterModel.MatterTypeAttributes)m_Matter.MatterTypeSystemId == MatterModel.MatterTypeAttributes.Supplier;

        bool IsHome => m_Matter == null;

        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            var control = new JCFinanceFamiliesControl();

            control.DataContext = this;

            return control;
        }
        
        /// <summary>
        /// Null until Families first runs and never reset afterwards, so the family list is fixed
        /// for the life of this model.
        /// </summary>
        private List<JCBaseFamilyModel> m_Families = null;
        private Matter m_Matter;
        private FinancialSummaryModel m_Summary;
    }

    /// <summary>
    /// One row of family tiles bound by the families control; Items may be an empty list.
    /// </summary>
    public class FamiliesRow
    {
        public List<JCBaseFamilyModel> Items { get; set; }
    }

    #endregion JCFamiliesTransactionsModel
}
