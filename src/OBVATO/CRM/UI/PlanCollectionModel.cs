/*
 * Presents plans as a sortable, filterable grid that keeps itself in step with plan changes
 * reported elsewhere in the application. The allowNew flag picks between two modes: a list scoped
 * to one matter, where adding is allowed, and a cross-matter renewal list with a Dossier column
 * and a date-bounded default filter. Once a collection is attached, every plan's Tag is filled
 * with its renewal state, which the Renouvellement column and filter then read. While the hosting
 * window stays open, change notifications for plans are routed to the UI thread, where the
 * matching item is removed, refreshed or loaded and added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBVATO.Core.UI;
using System.Windows.Data;
using OBVATO.Core.DataObjects;
using System.Windows;
using OBVATO.Core.UI.Dialog;
using System.ComponentModel;
using OBVATO.Core.CRM.DataObjects;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using OBVATO.Licensing;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.CRM.UI
{
    public class PlanCollectionModel : JCBusinessObjectCollectionView<Plan>
    {
        /// <summary>
        /// Single preview model, created on first use and then reused by swapping its Data for each
        /// new selection.
        /// </summary>
        JCPlanModel m_PrevDataModel;
        /// <summary>
        /// When set, change notifications are only acted on for plans whose MatterId equals this
        /// matter's Id; when null, every plan notification matches.
        /// </summary>
        Matter m_CurrentMatterRef;
        bool m_AllowNew = false;


        public PlanCollectionModel(ObservableCollection<Plan> collection, Context context, JCContainerManager containerManager = null, bool allowNew = false)
            :base(collection, false, context, containerManager,false)
        {
            this.ModelUniqueTag = "PlanCollectionModel";
            this.CanEditPivotColumn = false;
            m_AllowNew = allowNew;
            //Columns
            EnumPlanStatusConverter planStatusConv = new EnumPlanStatusConverter();
            EnumBuyModeConverter buymodeConv = new EnumBuyModeConverter();
            this.ColumnDefinitions.Add(new JCTextColumnDefinition("Numéro", "Number", true, false) { IsSortable = true });
            this.ColumnDefinitions.Add(new JCTextColumnDefinition("Produit", "ProductRef.Description", true, false) { Width = 150, IsSortable = true });
            // The Dossier column is only shown in the cross-matter mode; with allowNew the list is
            // expected to hold a single matter's plans.
            if (!allowNew)
            {
                this.ColumnDefinitions.Add(new JCTextColumnDefinition("Dossier", "MatterRef.Number", true, false) { IsSortable = true });
            }
            this.ColumnDefinitions.Add(new JCTextColumnDefinition("Status", "PlanStatus", true, false, converter: planStatusConv) { IsSortable = true, SortConverter = planStatusConv });
            this.ColumnDefinitions.Add(new JCTextColumnDefinition("Type", "BuyMode", true, false, converter: buymodeConv) { IsSortable = true, SortConverter = buymodeConv });
            this.ColumnDefinitions.Add(new JCDateColumnDefinition("Debut", "Begin", this.Context, true, false) { IsSortable = true });
            this.ColumnDefinitions.Add(new JCDateColumnDefinition("Expiration", "End", this.Context, true, false) { IsSortable = true });
            this.ColumnDefinitions.Add(new JCTextColumnDefinition("Renouvellement", "Tag", true, false) { IsSortable = true });
            //Filters
            this.InitializeCustomFilters(typeof(Plan));
            // Delegate filters receive each item as object and cast it back to Plan; any item that
            // is not a Plan would make the cast fail.
            this.CustomFilters.Add(new JCDelegateFilter("Produit", (x) => x.CastTo<Plan>().ProductRef.Description));
            this.CustomFilters.Add(new JCDelegateFilter("Status", (x) => planStatusConv.Convert(x.CastTo<Plan>().PlanStatus, typeof(String), null, null).ToString()));
            this.CustomFilters.Add(new JCDelegateFilter("Type", (x) => buymodeConv.Convert(x.CastTo<Plan>().BuyMode, typeof(String), null, null).ToString()));
            this.CustomFilters.Add(new JCDelegateFilter("Actif", (x) => x.CastTo<Plan>().IsArchived ? "Non" : "Oui"));
            this.CustomFilters.Add(new JCDelegateFilter("Renouvellement", (x) => x.CastTo<Plan>().Tag as string));
            // Range filter on the end date; the default filter below fills its bounds.
            this.CustomFilters.Add(new JCRangeFilterDate("Expiration", (x) => x.CastTo<Plan>().End));
            //Toolbar
            this.RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["EditButton"] as Style, this.OpenItemCommand, OBVATO.Core.UI.UIStrings.EditItemCommand));
            // Both buttons are inserted at index 0, so Add ends up ahead of Edit in the toolbar.
            this.RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["AddButton"] as Style, this.AddItemCommand, OBVATO.Core.UI.UIStrings.AddItemCommand));
            this.AddExportToExcelToolbarButton();



            if (!allowNew)
            {
                ///Filtre par défaut:
                ///==========================================================================
                ///Produit: Juris Évolution
                ///Expiration: Premier du mois précédent - dernier jour du deuxième mois suivant
                ///Status: Commande
                ///Renouvellement: À renouveler, Renouvellement en cours


                const int DATE_DELTA = 1;

                // With today in month M, going back DATE_DELTA months and snapping to day 1 gives
                // the first day of M-1.
                DateTime dmin_filtre = DateTime.Today.AddMonths(-DATE_DELTA);
                dmin_filtre = new DateTime(dmin_filtre.Year, dmin_filtre.Month, 1);

                // Adding 2*DATE_DELTA+2 = 4 months to the first of M-1 gives the first of M+3, and
                // removing one day gives the last day of M+2.
                DateTime dmax_filtre = dmin_filtre.AddMonths(DATE_DELTA * 2 + 2).AddDays(-1);

                // Dates are formatted with the invariant culture, so the filter text does not
                // depend on the user's regional settings.
                String secondFilter = String.Format("\nExpiration:{0};{1}", dmin_filtre.ToString("d", CultureInfo.InvariantCulture), dmax_filtre.ToString("d", CultureInfo.InvariantCulture));

                // Each line is "Filter:values" with ';' between accepted values; the
                // Renouvellement values are the exact tags InitTagRenew writes.
                String defaultFilter = "Produit:Juris Évolution" +
                                        "\nStatus:Commande" +
                                        "\nRenouvellement:À renouveler;Renouvellement en cours" +
                                        secondFilter;

                this.InitSelection(defaultFilter, true);
            }
            else
            {
                // In matter mode the default shows only active plans that are still at the
                // Proposition or Soumission stage.
                this.InitSelection("Actif:Oui\nStatus:Proposition;Soumission", true);
            }

            // The notifier subscription is only made when the container is a Window, because the
            // window's Closed event is what removes it again; without a window the list gets no
            // live updates.
            Window w = this.ContainerManager.ContainerModel.Container as Window;
            if (w != null)
            {
                Singleton<Core.DataObjects.DataObjectNotifier>.Instance.DataObjectChanged += DataObjectNotifier_PlanChanged;
                w.Closed += new EventHandler(w_Closed);
            }
        }

        /// <summary>
        /// May be called off the UI thread, so the collection update is posted to the dispatcher of
        /// the view rather than run here.
        /// </summary>
        private void DataObjectNotifier_PlanChanged(object sender, Core.DataObjects.DataObjectChangedEventArgs e)
        {
            bool match = false;
            if (e.Data is Plan)
            {
                if (this.CurrentMatterRef != null)
                    match = (e.Data.CastTo<Plan>().MatterId == this.CurrentMatterRef.Id);
                else
                    match = true;

                if (match)
                    this.ControlView.Dispatcher.BeginInvoke(
                        new Action(() => this.RefreshCollectionItem(e.Data.CastTo<Plan>().Id, e.Data.CastTo<Plan>().IsDeleted)));
            }
        }

        /// <summary>
        /// Reconciles one plan with the collection: a deleted plan is removed, a known plan is
        /// reloaded and redrawn, and an unknown plan that is not deleted is loaded by id and added
        /// only if Load returns Status.Ok. A deletion for a plan not in the list does nothing.
        /// </summary>
        private void RefreshCollectionItem(int id, bool delete)
        {
            if (this.Collection != null)
            {
                Plan p = this.Collection.OfType<Plan>().FirstOrDefault(x => x.Id == id);
                if (p != null)
                {
                    if (delete)
                        this.Collection.Remove(p);
                    else
                    {
                        p.Refresh();
                        this.RefreshItem(p);
                    }
                }
                else
                {
                    if (!delete)
                    {
                        p = new Plan(id, this.Context);
                        if (p.Load() == Status.Ok)
                            this.AddItem(p);
                    }
                }
            }
        }


        /// <summary>
        /// Sorting and tagging are redone each time a collection is attached: matter mode lists the
        /// highest numbers first, the renewal list lists the soonest expiring first.
        /// </summary>
        public override void AttachCollection()
        {
            base.AttachCollection();

            if (this.Collection != null)
            {
                // Must run after the base attach so the Tag values exist before the default
                // Renouvellement filter is applied to the items.
                this.InitTagRenew();
            }

            if (this.CollectionView != null)
            {
                if (m_AllowNew)
                {
                    this.CollectionView.SortDescriptions.Add(new SortDescription("Number", System.ComponentModel.ListSortDirection.Descending));
                }
                else
                {
                    this.CollectionView.SortDescriptions.Add(new SortDescription("End", System.ComponentModel.ListSortDirection.Ascending));

                }
            }
        }

        /// <summary>
        /// Opens the editor on a fresh copy loaded by Id rather than on the grid's instance;
        /// changes are expected to come back through the change notifier.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
        {
            if (this.SelectedItem != null && this.SelectedItem is Plan)
            {
                Plan p = new Plan(((Plan)this.SelectedItem).Id, null);
                p.Load();
                JCPlanModel pm = new JCPlanModel(p, true, null);
                pm.Edit();
            }
        }

        /// <summary>
        /// Reuses one preview control; if no plan is selected on first use, the model is built from
        /// the context alone, and later a null selection sets Data to null.
        /// </summary>
        public override FrameworkElement SelectedItemPreviewControl
        {
            get
            {
                if (m_PrevDataModel == null)
                {
                    if (this.SelectedItem != null)
                        m_PrevDataModel = new JCPlanModel(this.SelectedItem as Plan, false, null);
                    else
                        m_PrevDataModel = new JCPlanModel(this.Context, false, null);

                    m_PrevDataModel.ControlView = new JCPlanPreviewControl();
                    m_PrevDataModel.ControlView.DataContext = m_PrevDataModel;
                }
                else
                {
                    m_PrevDataModel.Data = this.SelectedItem as Plan;
                }
                m_PrevDataModel.IsFiltered = true;
                m_SelectedItemPreviewControl = m_PrevDataModel.ControlView;
                return m_SelectedItemPreviewControl;
            }
        }

        public Matter CurrentMatterRef
        {
            get
            {
                return m_CurrentMatterRef;
            }
            set
            {
                if (m_CurrentMatterRef !=value)
                {
                    m_CurrentMatterRef = value;
                    this.NotifyPropertyChanged("CurrentMatterRef");
                }
            }
        }

        /// <summary>
        /// Delegates creation to the plan creation menu, bound to the current matter, and runs it
        /// only if its command allows it; null is returned, so no item comes back from this call.
        /// </summary>
        protected override object CreateNewItem(object parameter)
        {
            JCCreatePlanMenu cpm = new JCCreatePlanMenu(this.Context, this.CurrentMatterRef);
            if (cpm.DoCommand.CanExecute(null))
            {
                cpm.DoCommand.Execute(null);
            }
            return null;
        }

        protected override bool CanExecuteAddItem(object parameter)
        {
            // Adding is only enabled in matter mode, on top of the base conditions.
            return base.CanExecuteAddItem(parameter) && m_AllowNew;
        }

        /// <summary>
        /// Null when the attached collection is not a PlanCollection.
        /// </summary>
        protected PlanCollection Plans
        {
            get
            {
                return this.Collection as PlanCollection;
            }
        }

        /// <summary>
        /// Tags every plan with its renewal state. Proposition and Soumission plans with a start
        /// date are first grouped by start date. A Commande plan that is not archived, has an end
        /// date before the cutoff and a ModifyPlanId of 0 becomes "À renouveler". It is raised to
        /// "Renouvellement en cours" when a grouped plan for the same product and matter starts the
        /// day after it ends, e.g. a plan ending the 31st is matched by one starting the 1st. Every
        /// other plan gets an empty tag.
        /// </summary>
        public void InitTagRenew()
        {
            Dictionary<DateTime, IGrouping<DateTime, Plan>> plans =
                this.Collection.Cast<Plan>()
                .Where(x => x.Begin != null && (x.PlanStatus == PlanStatusEnum.Soumission || x.PlanStatus == PlanStatusEnum.Proposition))
                .GroupBy(x => x.Begin.Value)
                .ToDictionary(x => x.Key);

            //La date au deça de la quelle on fait pas de lookup sur les forfait aui doivent etre renouvelé
            DateTime maxDateToRenew = new DateTime(2099,1,1);
            maxDateToRenew = new DateTime(maxDateToRenew.Year, maxDateToRenew.Month, 1);
        
            foreach (Plan item in this.Collection.Cast<Plan>())
            {
                string renouvellement = "";

                if(item.PlanStatus ==  PlanStatusEnum.Commande && ! item.IsArchived
                    && item.End != null && item.End.Value < maxDateToRenew
                    && item.ModifyPlanId == 0
                )
                {
                    //Si je l<article n,est pas archbivé, est du status commande, la date de fin est arbitraire, le modify plan ID est Zero
                    //L<article est à renouveler
                    renouvellement = "À renouveler";

                    IGrouping<DateTime, Plan> renewing;
                    if( plans.TryGetValue(item.End.Value.AddDays(1), out renewing)
                        && renewing.Any(x => x.ProductId == item.ProductId && x.MatterId == item.MatterId)
                    )
                    {
                        //Il y a un forfait qui a la même date de debut que la date de fin de celui-ci
                        // dans le même dossier avec le même produit
                        //On prend ce flag comme indiquant 'Je suis renouvellé'
                        renouvellement = "Renouvellement en cours";
                    }
                }

                item.Tag = renouvellement;
            }
        }

        /// <summary>
        /// Removes the subscription so the singleton notifier stops calling into this model once
        /// its window has closed.
        /// </summary>
        void w_Closed(object sender, EventArgs e)
        {
            Singleton<Core.DataObjects.DataObjectNotifier>.Instance.DataObjectChanged -= DataObjectNotifier_PlanChanged;
        }
    }
}
