/*
 * Shows the client assets of one or more matters, or of every matter, as a sortable grid with
 * extra filters and a default sort by last transaction date, newest first. The constructor builds
 * the columns, filters and toolbar. The base view calls the overridden Execute and CanExecute
 * hooks to open, add and delete assets through ClientAssetEditView and to refresh the grid
 * afterwards. m_MatterIds is kept from construction and used three times: to choose the columns,
 * to pick the matter for a new asset, and to scope the report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
	public class ClientAssetCollectionView : JCCollectionView
	{
		/// <summary>
		/// Starts as true and is set only in the constructor, from whether the first matter is
		/// alive. CanExecuteAddItem also needs the base check and a permission to allow adding.
		/// </summary>
		private bool m_CanAddItem = true;
		/// <summary>
		/// Null means assets from all matters. It controls the matter number column, how
		/// ExecuteAddItem picks a matter, and what is handed to the report builder.
		/// </summary>
		private int[] m_MatterIds;
		private ICommand m_SendToReportCommand;

		#region Constructors & ShowDialog

		public ClientAssetCollectionView(int[] matterIds, System.Collections.ObjectModel.ObservableCollection<ClientAssetModel> collection, Context context, JCContainerManager containerManager) : base(collection, context, containerManager)
		{
			ModelUniqueTag = "ClientAssetCollectionView";
			m_MatterIds = matterIds;
			// One converter instance serves both the transaction type column and its filter, so
			// the filter matches against the same text the column shows.
			var converter = new JCEnumConverter();
			// The matter number column appears only when no matter ids are given, that is, when
			// rows can come from any matter.
			if (matterIds == null)
			{
				ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.MatterNumber, "MatterNumber")
				                      {
					                      IsReadOnly = true,
					                      IsSortable = true,
					                      MaxWidth = 250,
					                      UniqueTag = ModelUniqueTag + ".MatterNumber"
				                      });
			}
			// Bindings are property paths on ClientAssetModel. Each UniqueTag is built from
			// ModelUniqueTag, so ModelUniqueTag must be assigned before the columns are added.
			ColumnDefinitions.Add(new JCTextColumnDefinition(ModelStrings.AssetType, "ClientAssetType.PathValue")
			                      {
				                      IsReadOnly = true,
				                      IsSortable = true,
				                      MaxWidth = 250,
				                      UniqueTag = ModelUniqueTag + ".ClientAssetType"
			                      });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.AssetDescription, "Description")
			                      {
				                      IsReadOnly = true,
				                      IsSortable = true,
				                      UniqueTag = ModelUniqueTag + ".Description"
			                      });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.LastTransactionDate, "LastTransaction.Date")
			                      {
				                      IsReadOnly = true,
				                      IsSortable = true,
				                      Converter = new JCDateTimeConverter(),
				                      UniqueTag = ModelUniqueTag + ".LastTransactionDate"
			                      });
			ColumnDefinitions.Add(new JCTextColumnDefinition(ModelStrings.LastTransactionType, "LastTransaction.Type")
			                      {
				                      IsReadOnly = true,
				                      IsSortable = true,
				                      Converter = converter,
				                      UniqueTag = ModelUniqueTag + ".LastTransactionType"
			                      });

			//Setup Custom Filters
			InitializeCustomFilters(typeof(ClientAssetModel));
			// Assets that have no last transaction yield a null date here and an empty string in
			// the next filter, so neither filter dereferences a missing transaction.
			CustomFilters.Add(new JCRangeFilterDate(ModelStrings.LastTransactionDate, x => x.CastTo<ClientAssetModel>().LastTransaction == null ? (DateTime?)null : x.CastTo<ClientAssetModel>().LastTransaction.Date));
			CustomFilters.Add(new JCDelegateFilter(ModelStrings.LastTransactionType, x => x.CastTo<ClientAssetModel>().LastTransaction == null ? string.Empty : converter.Convert(x.CastTo<ClientAssetModel>().LastTransaction.Type, null, null, null)));
			CustomFilters.Add(new JCDelegateFilter(ModelStrings.AssetType, x => { return x.CastTo<ClientAssetModel>().ClientAssetType.PathValue; }));

			// Only matterIds[0] is checked, so with several matters the first one alone decides
			// whether adding is allowed.
			if (matterIds != null)
			{
				CanAddItem = ((LifetimeBusinessObject)Singleton<MatterCreator>.Instance.Create(matterIds[0], Context)).IsAlive(DateTime.Now);
			}
			SetAddItemCommandToolbarItem();
			//Add Report Command
			LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["PrintPreviewButton"] as Style, SendToReportCommand, BUIStrings.ReportMenuTitle, null));
		}

		#endregion

		#region Properties

		public bool CanAddItem
		{
			get { return m_CanAddItem; }
			set { m_CanAddItem = value; }
		}

		#endregion

		#region IJCCollectionView Members

		/// <summary>
		/// Puts this view's ControlView in an empty icon window and returns the result of
		/// ShowModal.
		/// </summary>
		public bool ShowDialog()
		{
			var window = new JCEmptyWindow{JCIconPath = JCCoreResource.Instance.Dictionary["GestionBiensIcon"] as Style};
			return ContainerManager.ShowModal(window, BUIStrings.ClientAssetsTitle, this.ControlView, this);
		}

		/// <summary>
		/// After the base attaches the collection, its sort is replaced by LastTransaction.Date
		/// descending. DeferRefresh merges the clear and the add into one refresh.
		/// </summary>
		public override void AttachCollection()
		{
			base.AttachCollection();
			if (CollectionView != null)
			{
				using ( CollectionView.DeferRefresh() )
				{
					CollectionView.SortDescriptions.Clear();
					CollectionView.SortDescriptions.Add(new SortDescription("LastTransaction.Date", ListSortDirection.Descending));
				}
			}
		}

		/// <summary>
		/// The base view uses the asset Id as the identity of each row.
		/// </summary>
		protected override object GetId(object item)
		{
			return ((ClientAssetModel)item).Id;
		}

		public override FrameworkElement SelectedItemPreviewControl
		{
			get { return null; }
		}

		/// <summary>
		/// In selection mode (CloseOnSelect), the container closes with true and the editor does
		/// not open. Otherwise the asset is edited and then reloaded: if Load does not return OK,
		/// the row is removed as gone; if it does, the row is refreshed.
		/// </summary>
		protected override void ExecuteOpenItem(object parameter)
		{
			if (SelectedItem != null)
			{
				if (CloseOnSelect)
				{
					ContainerManager.CloseContainer(true);
				}
				else
				{
					var model = SelectedItem as ClientAssetModel;

					var view = new ClientAssetEditView(model, Context);
					view.ShowDialog();
					if (model.Load() != Status.OK)
					{
						RemoveItem(model);
					}
					else
					{
						RefreshItem(model);
					}
				}
			}
		}

		/// <summary>
		/// Matter choice works like this: with exactly one matter id, that id is used directly.
		/// With null or several ids, the user picks a matter. A matterId still at 0 means the user
		/// cancelled, and nothing is created.
		/// </summary>
		protected override void ExecuteAddItem(object parameter)
		{
			var matterId = 0;
			//Check if a single matter is already set to use only this matter
			if (m_MatterIds != null && m_MatterIds.Length == 1) matterId = m_MatterIds.First();
			else
			{
				//Select a File from all the file
				var matter = MatterHelper.SelectMatter(Context);
				if (matter != null) matterId = matter.Id;
			}

			//If we didn't selected a file it mean it was canceled.
			if (matterId != 0)
			{
				var item = new ClientAsset(Context) { MatterId = matterId };
				var model = new ClientAssetModel(item);
				var view = new ClientAssetEditView(model, Context);
				// The tracker is cleared after MatterId is set and the edit view is built, so the
				// editor starts from those setup values.
				item.Tracker.Clear();
				view.ShowDialog();
				// A nonzero Id after the dialog means the new asset was saved. An asset that was
				// cancelled keeps Id 0 and is not added to the grid.
				if (model.Id != 0) AddItem(model);
			}
		}

		protected override bool CanExecuteAddItem(object parameter)
		{
			// All three conditions must hold: the base check, CanAddItem, and a permission check
			// with fixed arguments.
			return base.CanExecuteAddItem(parameter) && CanAddItem && Singleton<PermissionManager>.Instance.HasAccess(-1331, 3, Context);
		}

		protected override void ExecuteDeleteItem(object parameter)
		{
			var model = SelectedItem as ClientAssetModel;
			if (model != null)
			{
				// The check runs before Delete: if any transaction carries a receipt number,
				// nothing is deleted.
				if (model.Transactions.Any(x => !string.IsNullOrEmpty(x.ReceiptNumber)))
				{
					JCMsgBox.ShowError("Impossible de supprimer un biens contenant des transactions avec des reçus générés.");
					return;
				}

				// If the delete fails, the row stays in the grid and the status text is shown
				// inside the save error message.
				var resultStatus = model.Delete();
				if (resultStatus == Status.OK)
				{
					RemoveItem(model);
				}
				else
				{
					JCMsgBox.ShowError(String.Format(UIStrings.ErrSaveStatus, CoreStringsHelper.GetStatusString(resultStatus)));
				}
			}
		}

		protected override bool CanExecuteDeleteItem(object parameter)
		{
			// Needs a selection and a permission check whose second argument differs from the one
			// used for adding.
			return SelectedItem != null && Singleton<PermissionManager>.Instance.HasAccess(-1331, 4, Context);
		}
		#endregion

		#region Report
		/// <summary>
		/// Created on first access and cached. The constructor's toolbar item reads this property,
		/// which creates the command at that point.
		/// </summary>
		public ICommand SendToReportCommand
		{
			get
			{
				if (m_SendToReportCommand == null)
				{
					m_SendToReportCommand = new NamedRelayCommand(BUIStrings.ReportMenuTitle, ExecuteSendToReportCommand, CanExecuteSendToReportCommand, NamedRelayCommand.IconType.Document, NamedRelayCommand.TextFlags.Visible);
				}
				return m_SendToReportCommand;
			}
		}

		private void ExecuteSendToReportCommand(object parameter)
		{
			// The builder gets the matter ids as they are, so null stays null for the all-matters
			// view.
			var builder = OBVATO.Reporting.BusinessTools.BTBuilder.NewInstance(228, Context);
			builder.MatterIds = m_MatterIds;

			// The filter subtitle is built under a culture made from the builder's LanguageCode,
			// so it comes out in the report's language. The override ends before the report is
			// shown.
			using (new OverrideCurrentUICulture(OBVATO.Core.Utils.ContextCultureInfoHelper.CreateCulture(Context, builder.LanguageCode)))
			{
				builder.SubTitle = OBVATO.Reporting.UI.JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, CustomFilters, Collection);
			}
			JCBusinessReportingHelper.ShowReport(builder);
		}

		private bool CanExecuteSendToReportCommand(object parameter)
		{
			// The report command is enabled only when the collection holds at least one asset.
			return Collection.Count > 0;
		}
		#endregion

	}
}
