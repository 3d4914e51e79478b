/*
 * Provides static dialog helpers for matters: picking one or several matters, opening the editor
 * that fits a matter's system type, editing intervenors, running the creation wizards, and
 * resolving typed text to a single matter. Each entry point checks a permission first (feature
 * read access, per-matter read access or create rights). When the check fails it shows an error
 * and returns null or nothing. Picker dialogs follow one sequence: build the report view, set the
 * active-only flags and selection mode, initialize, show it modally, read the selection if
 * confirmed, then detach the collection.
 */
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;


namespace OBVATO.Business.UI
{
    public static class MatterHelper
    {
        #region Select Matter

        /// <summary>
        /// Returns null when read access is denied or the dialog is cancelled; otherwise returns
        /// the single selected matter.
        /// </summary>
        public static Matter SelectMatter(Context context, ICriteria criteria = null, bool activeOnly = true)
        {
            Matter selectedMatter = null;

            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterCRUDFeature, BTFeaturePermission.Actions.Read, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return selectedMatter;
            }

            MatterReportView matterReportView = new MatterReportView(criteria, true, context);
            // With activeOnly false, neither active-filter flag is set and the view keeps its own
            // defaults.
            if (activeOnly)
            {
                matterReportView.DisableFilterActive = true;
                matterReportView.ShowFilterActive = true;
            }
            matterReportView.AllowSelectionMultiple = false;

            matterReportView.InitializeAsync();
            if (matterReportView.ShowDialog())
                selectedMatter = matterReportView.GetSelectedMatter();

            // DetachCollection runs whether the dialog was confirmed or cancelled.
            matterReportView.DetachCollection();
            return selectedMatter;
        }

        /// <summary>
        /// Same sequence as SelectMatter, except that multiple selection is allowed and the result
        /// is a collection.
        /// </summary>
        public static MatterCollection SelectMatters(Context context, ICriteria criteria = null, bool activeOnly = true)
        {
            MatterCollection selectedMatters = null;

            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterCRUDFeature, BTFeaturePermission.Actions.Read, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return selectedMatters;
            }

            MatterReportView matterReportView = new MatterReportView(criteria, true, context);
            if (activeOnly)
            {
                matterReportView.DisableFilterActive = true;
                matterReportView.ShowFilterActive = true;
            }
            matterReportView.AllowSelectionMultiple = true;

            matterReportView.InitializeAsync();
            if (matterReportView.ShowDialog())
                selectedMatters = matterReportView.GetSelectedMatters();

            matterReportView.DetachCollection();
            return selectedMatters;
        }
        #endregion

        #region Edit Matter
        /// <summary>
        /// Loads the matter by id and does nothing when the creator returns null.
        /// </summary>
        public static void EditMatter(int matterId, Context context, JCContainerManager containerManager = null)
        {
            var matter = Singleton<MatterCreator>.Instance.Create(matterId, context);
            if (matter != null)
                EditMatter(matter, context, containerManager);
        }
        #endregion

        public static void EditMatter(Matter matter, Context context, JCContainerManager containerManager = null)
        {
            // A matter without a type returns silently, with no message.
            if (matter.MatterTypeIsNull)
                return;
            //Read Access Rights
            if (!matter.HasReadAccessToMatter())
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return;
            }

            var matterModel = MatterModel.Create(matter, true);

            // BusinessLaw and Civil share ManageMatterView, the only editor given the context.
            // CorporateBook and Employee have their own views, and every other system id falls to
            // the generic MatterView.
            switch (matter.MatterTypeSystemId)
            {
                case MatterTypeSystemIds.BusinessLaw:
                    {
                        ManageMatterView vCorp = new ManageMatterView(matterModel, context, containerManager);
                        vCorp.ShowDialog();
                    }
                    break;
                case MatterTypeSystemIds.CorporateBook:
                    {
                        CorporateBookMatterView view = new CorporateBookMatterView(matterModel, containerManager);
                        view.ShowDialog();
                    }
                    break;
                case MatterTypeSystemIds.Employee:
                    {
                        // The as-cast yields null if the created model is not an
                        // EmployeeMatterModel.
                        var view = new EmployeeMatterView(matterModel as EmployeeMatterModel, containerManager);
                        view.ShowDialog();
                    }
                    break;
                case MatterTypeSystemIds.Civil:
                    {
                        ManageMatterView vCorp = new ManageMatterView(matterModel, context, containerManager);
                        vCorp.ShowDialog();
                    }
                    break;
                default:
                    {
                        MatterView view = new MatterView(matterModel, containerManager);
                        view.ShowDialog();
                    }
                    break;
            }
        }


        #region Edit actors
        public static void EditIntervenors(int matterId, Context context, JCContainerManager container)
        {
            var matter = Singleton<MatterCreator>.Instance.Create(matterId, context);
            if (matter != null)
            {
                // The edit model becomes the DataContext of the intervenor control. It is shown
                // modally through that model's own container manager, inside an empty window host.
                var matterView = MatterEditView.Create(MatterModel.Create(matter, true), context, container);
                IntervenorCollectionEditControl view = new IntervenorCollectionEditControl()
                {
                    DataContext = matterView
                };
                matterView.ContainerManager.ShowModal(new JCEmptyWindow(), "Edit Intervenors", view, matterView);
            }
        }
        #endregion

        #region Create Matter
        /// <summary>
        /// A given type is checked as a one-element array; with no type, null is passed. Returns
        /// null on denial or when the wizard is cancelled.
        /// </summary>
        public static MatterModel CreateMatter(Context context, int? matterType = null, int? fromActorId = null)
        {
            if (!BTMatter.CanCreateMatter(context, matterType.HasValue ? new int[] { matterType.Value } : null))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return null;
            }

            MatterWizardView matterWizardView = new MatterWizardView(context, matterType, fromActorId);
            if (matterWizardView.ShowDialog())
                return matterWizardView.MatterWizardModel.MatterModel;

            return null;
        }

        /// <summary>
        /// Same checks as CreateMatter, but runs the external wizard seeded with the source matter
        /// id.
        /// </summary>
        public static MatterModel CreateExternalMatter(Context context, int fromMatterId, int? matterType = null)
        {
            if (!BTMatter.CanCreateMatter(context, matterType.HasValue ? new int[] { matterType.Value } : null))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return null;
            }

            var matterWizardView = new ExternalMatterWizardView(context, fromMatterId, matterType);
            if (matterWizardView.ShowDialog())
                return matterWizardView.MatterWizardModel.MatterModel;

            return null;
        }
        #endregion

        #region Search
        /// <summary>
        /// Tries to resolve the text to exactly one matter without any UI, and falls back to the
        /// picker when that fails. For example, if "123" matches two matters in the first search,
        /// the Like search on Number is tried next. If only one number matches there, that matter
        /// is returned; otherwise the picker opens prefiltered with "123".
        /// </summary>
        public static Matter LookForSimilarMatterNumber(Context context, string searchText, bool returnSingleResult = true, string selectedFilters = null, bool supplierMatterOnly = false, bool activeOnly = true)
        {
            Matter result = null;

            // The supplier type item is fetched up front, because the supplier restriction is used
            // both in the direct searches and in the picker.
            ClassificationItem matterTypeItemSupplier = BTClassification.GetClassificationItemBySystemId(MatterTypeSystemIds.Supplier, ClassificationSystemIds.MatterTypes, context);

            if (!Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterCRUDFeature,
                BTFeaturePermission.Actions.Read, context))
            {
                JCMsgBox.ShowError(UIStrings.InvalidReadRights);
                return result;
            }

            //Direct return
            if (returnSingleResult)
            {

                var sort = new SortDescriptor();
                sort.Add(IndexedDataEntity.Matter, StandardAttributes.Number,
                    SortOrder.Ascending, SortNullOptions.Default);
                // The supplier-type and active-only restrictions of the picker below apply to the
                // direct searches too.
                Criteria restrictions = new Criteria();
                if (supplierMatterOnly)
                    restrictions.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Type, matterTypeItemSupplier.Id));
                if (activeOnly)
                    restrictions.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.End, null, Criterion.Operators.IsNull));
                // Empty text is sent as no search terms, and empty restrictions are sent as null,
                // so the search is not narrowed by an empty criteria set.
                var matters = BTMatter.SearchMatters(context, sort,
                    string.IsNullOrEmpty(searchText) ? null : new string[] { searchText }, null, restrictions.IsEmpty ? null : restrictions,
                    null, 2);
                // Only a count of exactly one short-circuits; zero or several matches move on to
                // the next attempt.
                if (matters.Count == 1)
                    return Singleton<MatterCreator>.Instance.Create(matters[0].Id, context);
                // The Like search on Number is only tried when there is text to match.
                if (!string.IsNullOrEmpty(searchText))
                {
                    var matters2 = new IndexedMatterCollection(context);
                    matters2.SortDescriptor.Add(IndexedDataEntity.Matter, StandardAttributes.Number, SortOrder.Ascending, SortNullOptions.Default);
                    Criteria criteria1 = new Criteria();
                    criteria1.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, searchText, Criterion.Operators.Like));
                    if (supplierMatterOnly)
                        criteria1.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Type, matterTypeItemSupplier.Id));
                    if (activeOnly)
                        criteria1.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.End, null, Criterion.Operators.IsNull));
                    matters2.Load(criteria1);
                    if (matters2.Count == 1)
                        return Singleton<MatterCreator>.Instance.Create(matters2[0].Id, context);
                }
            }

            //Search result
            MatterReportView matterReportView;
            // In the picker, the supplier restriction is an explicit Equal criterion, while
            // active-only is applied through the view flags instead of an End IsNull criterion.
            if (supplierMatterOnly)
            {
                matterReportView = new MatterReportView(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Type, matterTypeItemSupplier.Id, Criterion.Operators.Equal), true, context);
            }
            else
            {
                matterReportView = new MatterReportView(null, true, context);
            }
            if (activeOnly)
            {
                matterReportView.DisableFilterActive = true;
                matterReportView.ShowFilterActive = true;
            }
            matterReportView.AllowSelectionMultiple = false;
            // The search text and the caller's selected filters are carried over, so the picker
            // opens already narrowed.
            matterReportView.Filter = searchText;
            matterReportView.SelectedFilters = selectedFilters;
            matterReportView.InitializeAsync();
            if (matterReportView.ShowDialog())
                result = matterReportView.GetSelectedMatter();

            matterReportView.DetachCollection();

            // Null here means the picker was cancelled.
            return result;
        }
        #endregion
    }
}
