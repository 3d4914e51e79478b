/*
 * Shows corporation info records in a read-only, sortable grid with type-based filters, a
 * financial-year-end date filter and Excel export. While the collection is attached, the grid
 * follows data changes. AttachCollection subscribes to the global data-object notifier and
 * DetachCollection unsubscribes. Each CorporationInfo change is queued on the view's dispatcher,
 * where the matching row is removed, refreshed, or loaded and added. Selection helpers return the
 * actor behind the selected row or rows, and opening a row edits that actor.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class JCCorporationInfoCollectionView : JCBusinessObjectCollectionView<CorporationInfo>
    {
        public JCCorporationInfoCollectionView(CorporationInfoCollection collection, Context context, JCContainerManager containerManager, bool closeOnSelect) : base(collection, false, context, containerManager,closeOnSelect)
        {
            this.ModelUniqueTag = "JCCorporationInfoCollectionView";
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorName, "Actor.DisplayName") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressAddress, "Headquarters.FormatedAddress") { IsReadOnly = true, IsSortable = true, Converter = new JCFlattenStringConverter() });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.MoralActorConstitutionDate, "Actor.Start", false) { IsReadOnly = true, IsSortable = true, Converter = new JCDateConverter() });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.FinancialYearEnd, nameof(CorporationInfo.FinancialYearEnd), false) { IsReadOnly = true, IsSortable = true, Converter = new JCDateConverter(), ConverterParameter = "dd MMMM" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtTypeGeneral, "CorporationType.Value") { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtStatus, nameof(CorporationInfo.CorporationStatus)) { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.LegalForm, nameof(CorporationInfo.LegalForm)) { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.CurrentLegalSystem, nameof(CorporationInfo.CurrentLegalSystem)) { IsReadOnly = true, IsSortable = true });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ConstitutiveLegalSystem, nameof(CorporationInfo.IntialLegalSystem)) { IsReadOnly = true, IsSortable = true });
            // The filters derived from the CorporationInfo type come first, and the
            // financial-year-end range filter is added after them.
            this.InitializeCustomFilters(typeof(CorporationInfo));
            this.CustomFilters.Add(new JCRangeFilterDate( "Date", x => x.CastTo<CorporationInfo>().FinancialYearEnd));
            this.AddExportToExcelToolbarButton();
        }

        /// <summary>
        /// Returns the actor of the selected row, or null when nothing is selected or the selected
        /// item is not a CorporationInfo.
        /// </summary>
        public Actor GetSelectedActor()
        {
            if (this.SelectedItem != null)
            {
                var corpoInfo = this.SelectedItem as CorporationInfo;

                if (corpoInfo != null)
                    return corpoInfo.Actor;
            }

            return null;
        }
        /// <summary>
        /// Copies the actor of every selected row into a new collection, stopping its tracker
        /// around the additions and restarting it before returning. A null or empty selection
        /// yields an empty collection. Each selected item must be a CorporationInfo, because the
        /// foreach casts every one.
        /// </summary>
        public ActorCollection GetSelectedActors()
        {
            ActorCollection result = new ActorCollection(this.Context);
            result.Tracker.Stop();
            if (this.SelectedItems != null)
            {
                foreach (CorporationInfo item in SelectedItems)
                {
                    result.Add(item.Actor);
                }
            }
            result.Tracker.Start();
            return result;
        }

        public ICSRHandler CSRHandler { get; set; }

        private void DataObjectNotifier_CorporationInfoChanged(object sender, DataObjectChangedEventArgs e)
        {
            // Only CorporationInfo changes are handled. BeginInvoke queues the update on the
            // view's dispatcher thread, so the collection is changed there, and this handler
            // returns without waiting.
            if (e.Data is CorporationInfo)
            {
                this.ControlView.Dispatcher.BeginInvoke(new Action(() =>

               {
                   RefreshCollectionItem(e.Data.Id, e.Data.IsDeleted);
               }));
            }
        }

        /// <summary>
        /// Finds the row by id and does nothing while Collection is null. An existing row is
        /// removed when deleted, otherwise reloaded and redrawn. An unknown id that is not deleted
        /// is loaded and added only when Load returns OK, so a failed load adds nothing. An unknown
        /// deleted id is ignored.
        /// </summary>
        private void RefreshCollectionItem(int id, bool delete)
        {
            if (Collection != null)
            {
                var corpoInfo = Collection.OfType<CorporationInfo>().FirstOrDefault(x => x.Id == id);
                if (corpoInfo != null)
                {
                    if (delete)
                    {
                        this.Collection.Remove(corpoInfo);
                    }
                    else
                    {
                        corpoInfo.Refresh();
                        this.RefreshItem(corpoInfo);
                    }
                }
                else
                {
                    if (!delete)
                    {
                        corpoInfo = new CorporationInfo(id, this.Context);
                        if (corpoInfo.Load() == OBVATO.Core.DataObjects.Status.OK)
                            AddItem(corpoInfo);
                    }
                }
            }
        }
        /// <summary>
        /// The notifier subscription is made after the base attach; DetachCollection removes the
        /// same handler after the base detach.
        /// </summary>
        public override void AttachCollection()
        {
            base.AttachCollection();
            OBVATO.Core.DataObjects.DataObjectNotifier.AddHandler(DataObjectNotifier_CorporationInfoChanged);
        }
        public override void DetachCollection()
        {
            base.DetachCollection();
            OBVATO.Core.DataObjects.DataObjectNotifier.RemoveHandler(DataObjectNotifier_CorporationInfoChanged);
        }

        /// <summary>
        /// Opening a row edits its actor by ActorId rather than the corporation info itself;
        /// nothing happens unless a CorporationInfo is selected.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            var corporationInfo = this.SelectedItem as CorporationInfo;

            if (corporationInfo != null)
            {
                ActorHelper.EditActor(corporationInfo.ActorId, this.Context);
            }
        }
        private CorporationInfoCollection CorporationInfos => this.Collection as CorporationInfoCollection;
    }
}
