/*
 * Presents fees as a read-only, pick-only list that is opened as a maximized modal dialog, and it
 * reports whether the user confirmed a selection. The constructor builds the columns, sorts them
 * by code and replaces the right toolbar with a single accept button bound to OpenItemCommand. It
 * also registers a computed "Active" filter and preselects it. Adding and deleting are disabled,
 * so the only way out with a result is to accept a selected fee, which closes the container with
 * true and makes ShowDialog return that value.
 */
namespace OBVATO.Business.UI
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Data;
	using OBVATO.Core;
	using OBVATO.Core.DataObjects;
	using OBVATO.Utilities;
	using OBVATO.Utilities.Extensions;
	using OBVATO.Core.BusinessTools;
	using Model;
	using OBVATO.Core.UI;

	public class FeeSelectionCollectionView : JCBusinessObjectCollectionView<Fee>
	{
        public FeeSelectionCollectionView(ObservableCollection<Fee> collection, Context context = null, JCContainerManager containerManager = null)
            : base(collection, false, context, containerManager)
        {
            ModelUniqueTag = "FeeSelectionCollectionView";
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TarifCode, "Code", true, false) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Code" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.ActivityDefDescription, "Description", true, false) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Description" });
            // The amount column is added only when the permission check passes, so users without
            // that access never see fee amounts in this list.
            if (PermissionManager.Instance.HasAccess(-1345, 1, Context))
            {
                ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TarifAmount, "Amount", true, false, new JCAmountConverter()) { IsReadOnly = true, IsSortable = true, HorizontalAlignment = HorizontalAlignment.Right, UniqueTag = ModelUniqueTag + ".Amount" });
            }
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TarifLevel, "Level.PathValue", true, true) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Level" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TarifStart, "Start", true, false) { IsReadOnly = true, IsSortable = true, Converter = new JCDateTimeConverter(Context), UniqueTag = ModelUniqueTag + ".Start" });
            ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TarifEnd, "End", true, false) { IsReadOnly = true, IsSortable = true, Converter = new JCDateTimeConverter(Context), UniqueTag = ModelUniqueTag + ".End" });
            // The starting sort is ascending by code; users can re-sort later because every column
            // is marked IsSortable.
            CollectionView.SortDescriptions.Add(new SortDescription("Code", ListSortDirection.Ascending));
            InitializeCustomFilters(typeof(Fee));
            // Clearing first leaves the accept button as the only right-hand toolbar item.
            RightToolbarItems.Clear();
            RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as Style, OpenItemCommand, UIStrings.TxtAcceptSelect));
            // Works out the filter value from End relative to the current time. For example, an
            // End of yesterday gives the No text, while an End that is null or next week gives the
            // Yes text.
            CustomFilters.Add(new JCDelegateFilter("Active", x =>
            {
                Fee fee = x.CastTo<Fee>();
                if (fee.End != null && fee.End.Value <= DateTime.Now)
                    return CoreStrings.TxtNo;
                return CoreStrings.TxtYes;
            }));
            IJCFilter filter = CustomFilters.FirstOrDefault(x => x.Name == "Active");
            if (filter != null)
            {
                // The preselected value is the text the boolean converter produces for true in the
                // context culture. It is passed as "Active:<text>", pairing the filter name with a
                // value the delegate above can return.
                string value = ((JCBooleanToStringConverter)new JCBooleanToStringConverter()).Convert(true, typeof(bool), null, Context.Culture).ToString();
                InitSelection($"Active:{value}", true);
            }
        }

        public bool ShowDialog()
		{
			Title = BUIStrings.Tarifs;
            JCEmptyWindow window = new JCEmptyWindow()
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ListIcon"] as Style,
                WindowState = WindowState.Maximized
            };
			// The result of ShowModal is returned unchanged. ExecuteOpenItem below is what closes
			// the container with true.
			return ContainerManager.ShowModal(window, this.Title, ControlView, this);
		}

		protected override object GetId(object item)
		{
			return ((Fee)item).Id;
		}
        
		/// <summary>
		/// Deleting is always disabled because this view only selects existing fees.
		/// </summary>
		protected override bool CanExecuteDeleteItem(object parameter)
		{
			return false;
		}

        /// <summary>
        /// With no selected item the accept button does nothing and the dialog stays open.
        /// Otherwise the container is closed with a true result, which reaches the caller of
        /// ShowDialog.
        /// </summary>
        protected override void ExecuteOpenItem(object parameter)
		{
			if (SelectedItem != null)
			{
				ContainerManager.CloseContainer(true);
			}
		}

		/// <summary>
		/// Adding is always disabled for the same reason as deleting.
		/// </summary>
		protected override bool CanExecuteAddItem(object parameter)
		{
			return false;
		}
    }
}
