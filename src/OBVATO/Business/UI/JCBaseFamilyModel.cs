/*
 * Holds the matter ids that a transaction screen works on and resolves them when no single matter
 * is known. The constructor starts with the given matter's id, or an empty array when there is
 * none. The lazily built command calls the overridable execute and can-execute methods. When no
 * matter was given, executing clears the ids, so the three resolver helpers select matters through
 * MatterHelper again. Each helper filters on the supplier classification id, which is cached after
 * it is first read.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataPieces;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Business.Model;
using OBVATO.Core.Services;
using System.Linq;
using System.Windows.Input;


namespace OBVATO.Business.UI
{
    public class JCBaseFamilyModel : JCCoreView
    {
        private ICommand m_ExecuteTransactionCommand;
        private int? m_SupplierMatterTypeClassificationId;
        /// <summary>
        /// Holds null, an empty array or the selected ids, and the resolver helpers overwrite it.
        /// </summary>
        protected int[] m_MatterIds;
        protected Matter m_Matter;
        private FinancialSummaryModel m_Summary;

        public JCBaseFamilyModel(Context context, FinancialSummaryModel summary, Matter matter = null) 
            : base(context, null)
        {
            m_Matter = matter;
            m_Summary = summary;

            if(m_Matter != null)
            {
                m_MatterIds = new int[] { m_Matter.Id };
            }
            else
            {
                m_MatterIds = new int[0];
            }
        }

        public int[] MatterIds
        {
            get
            {
                return m_MatterIds;
            }
        }

        public FinancialSummaryModel Summary
        {
            get
            {
                return m_Summary;
            }
        }

        public ICommand ExecuteTransactionCommand
        {
            get
            {
                if (m_ExecuteTransactionCommand == null)
                {
                    // The command is created once and reused, and it passes its parameter to the
                    // virtual methods below.
                    m_ExecuteTransactionCommand = new RelayCommand(x => DoExecuteTransaction(x), x => CanExecuteTransaction(x));
                }

                return m_ExecuteTransactionCommand;
            }
        }

        protected virtual void DoExecuteTransaction(object parameter)
        {
            // Setting the ids to null drops any single id chosen before, so the next resolver call
            // selects again instead of returning early.
            if(m_Matter == null)
            {
                m_MatterIds = null;
            }
        }

        protected virtual bool CanExecuteTransaction(object parameter)
        {
            return true;
        }

        protected bool GetMultipleMatterIdsIfNotSet()
        {
            // A single id, whether given at construction or chosen earlier, is kept as it is, and
            // no selection runs.
            if (m_MatterIds != null && m_MatterIds.Length == 1)
            {
                return true;
            }

            // Selects every matter whose classification differs from the supplier classification.
            var matters = MatterHelper.SelectMatters(Context, new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterTypeClassificationID, SupplierMatterTypeClassificationId, Criterion.Operators.NotEqual), true);

            // When the selection returns null, the earlier ids stay in place, and the result
            // depends on them.
            if (matters != null)
            {
                m_MatterIds = (from x in matters select x.Id).ToArray();
            }
            
            if (m_MatterIds != null && m_MatterIds.Length != 0)
            {
                return true;
            }

            return false;
        }

        protected bool GetSupplierMatterIdIfNotSet()
        {
            if (m_MatterIds != null && m_MatterIds.Length == 1)
            {
                return true;
            }

            // Picks one matter whose classification equals the supplier classification.
            var newmatter = MatterHelper.SelectMatter(Context, new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterTypeClassificationID, SupplierMatterTypeClassificationId, Criterion.Operators.Equal), true);

            if (newmatter != null)
            {
                m_MatterIds = new int[] { newmatter.Id };
            }

            if(m_MatterIds != null && m_MatterIds.Length != 0)
            {
                return true;
            }

            return false;
        }

        protected bool GetClientMatterIdIfNotSet()
        {
            if (m_MatterIds != null && m_MatterIds.Length == 1)
            {
                return true;
            }

            var matter = MatterHelper.SelectMatter(Context, new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterTypeClassificationID, SupplierMatterTypeClassificationId, Criterion.Operators.NotEqual), true);

            if (matter != null)
            {
                // When the chosen matter's parent has system type id 20, a warning is shown and
                // the parent's id is used instead of the child's.
                if(matter.Parent != null && matter.Parent.MatterTypeSystemId == 20)
                {
                    JCMsgBox.ShowWarning(Business.Model.ModelStrings.CantDoInvoiceInGeneralInvoiceChildrenMatter);
                    m_MatterIds = new int[] { matter.ParentId };
                }
                else
                {
                    m_MatterIds = new int[] { matter.Id };
                }
            }

            if (m_MatterIds != null && m_MatterIds.Length != 0)
            {
                return true;
            }

            return false;
        }

        public int? SupplierMatterTypeClassificationId
        {
            get
            {
                // The value is cached only once it is non-null, so a null result is looked up
                // again on the next read.
                if(!m_SupplierMatterTypeClassificationId.HasValue)
                {
                    m_SupplierMatterTypeClassificationId = OBVATO.Core.BusinessTools.BTMatter.GetSupplierTypeId(Context);
                }

                return m_SupplierMatterTypeClassificationId;
            }
        }

        public void DoUnimplementFunctionnality()
        {
            JCMsgBox.ShowWarning("Functionality to implement");
        }
    }
}
