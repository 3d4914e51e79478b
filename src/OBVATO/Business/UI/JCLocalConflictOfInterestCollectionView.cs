/*
 * Shows a virtualized, filterable grid of conflict-of-interest report items in a modal window,
 * searched by a list of names. Typed text is split into words and merged into SearchNames. Each
 * change of SearchNames is pushed into the VirtualizedConflictReport and into a newly built filter
 * collection that keeps the earlier filter selections, and then the grid is refiltered. The same
 * names feed the print report and the Excel export. A selected row is loaded on demand and shown
 * in a single preview view that is reused.
 */
namespace OBVATO.Business.UI
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	using OBVATO.Business.Model;
	using OBVATO.Core.BusinessTools;
	using OBVATO.Core.Conflict.BusinessTools;
	using OBVATO.Core.DataObjects;
	using OBVATO.Core.Filter;
	using OBVATO.Core.UI;
	using OBVATO.Core.Utils;
	using OBVATO.Reporting;
	using OBVATO.Reporting.Builder;
	using OBVATO.Reporting.UI;
	using OBVATO.Utilities;

	public class JCLocalConflictOfInterestCollectionView : JCVirtualizedObjectCollectionView<ConflictReportItem>
	{
		public JCLocalConflictOfInterestCollectionView( Context context = null, JCContainerManager containerManager = null )
			: base( null, context, containerManager, false )
		{
			// This tag also prefixes the UniqueTag of every column defined below.
			ModelUniqueTag = "JCLocalConflictOfInterestCollectionView";
			AllowSelectionMultiple = true;
			ShowFilterActive = true;
		}

		public bool ShowDialog()
		{
			JCEmptyWindow window = new JCEmptyWindow
			{
				JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ConflictOfInterestIcon"] as Style
			};

			bool res = ContainerManager.ShowModal( window, BUIStrings.ConflictOfInterestSearch, ControlView, this );
			// The collection is set to null once the modal window closes, whatever the result.
			Collection = null;

			return res;
		}

		#region Search

		private string m_SearchText;
		public string SearchText
		{
			get
			{
				return m_SearchText;
			}
			set
			{
				if ( m_SearchText != value )
				{
					m_SearchText = value;
					NotifyPropertyChanged( "SearchText" );
				}
			}
		}

		private string[] m_SearchNames;
		public string[] SearchNames
		{
			get
			{
				// Never returns null: an unset value reads as an empty array, so Concat and Except
				// can use it directly.
				return m_SearchNames ?? new string[0];
			}
			set
			{
				// This is a reference comparison, so a new array holding the same words still
				// counts as a change and rebuilds the filters.
				if ( m_SearchNames != value )
				{
					m_SearchNames = value;

					// Before the report exists, only the field is stored. CreateCollection and
					// CreateFilters read SearchNames when they later run.
					if ( ConflictReport != null )
					{
						ConflictReport.SearchNames = m_SearchNames;
						// The current filter selections are captured before the filter collection
						// is replaced and are then applied to the new one, so the user's choices
						// survive a change of names.
						var filters = GetSelectedFilters( CustomFilters );
						var newFilters = CreateFilters( Context );

						newFilters.Initialize( true );
						SetSelectedFilters( filters, newFilters );

						CustomFilters = newFilters;
						ConflictReport.Filters = CustomFilters;
						// Cached multi-filter views belong to the old filter collection, so they
						// are cleared before the refilter.
						MultiFiltersCollectionViews.Clear();

						UpdateFilter();
					}
					NotifyPropertyChanged( "SearchNames" );
				}
			}
		}

		#endregion Search
		#region Collection

		protected VirtualizedConflictReport ConflictReport
		{
			get
			{
				// This is null until the base class has created the collection, or when that
				// collection is not a VirtualizedConflictReport.
				return VirtualizedObjects as VirtualizedConflictReport;
			}
		}

		protected override IList CreateCollection( Context context, ICriteria presetCriteria )
		{
			// The report starts with the names already entered, so names added before the
			// collection existed are kept.
			return new VirtualizedConflictReport( context, null )
			{
				SearchNames = SearchNames
			};
		}

		#endregion Collection
		#region Filters

		protected override FilterCollection CreateFilters( Context context )
		{
			return new ConflictReportFilters( context, context )
			{
				SearchNames = SearchNames
			};
		}

		protected override int GetVirtualObjectId( ConflictReportItem virtualObject )
		{
			return virtualObject.Id;
		}

		protected override void SyncFilters( FilterCollection filters )
		{
			// The sync that depends on names runs first, using m_normalFilters, and then the base
			// sync runs.
			BTConflictSearch.SyncFilters( Context, m_normalFilters, filters, SearchNames );
			base.SyncFilters( filters );
		}

		#endregion Filters
		#region Columns Definition, ToolBar Definition, Default Content

		protected override void BuildColumnDefinitions()
		{
			// The two date columns share this one converter instance.
			var dateConverter = new JCDateConverter();

			ColumnDefinitions.Add( new JCTextColumnDefinition( ColumnStrings.Col_Result, "Data.Result" ) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Result" } );
			ColumnDefinitions.Add( new JCTextColumnDefinition( ColumnStrings.Col_Entity, "Data.Entity" ) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Entity" } );
			ColumnDefinitions.Add( new JCTextColumnDefinition( ColumnStrings.Col_Source, "Data.Source" ) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Source" } );
			ColumnDefinitions.Add( new JCTextColumnDefinition( ColumnStrings.Col_Number, "Data.Number" ) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Number" } );
			ColumnDefinitions.Add( new JCTextColumnDefinition( ColumnStrings.Col_Associate, "Data.Associate" ) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Associate" } );
			ColumnDefinitions.Add( new JCTextColumnDefinition( ColumnStrings.Col_Description, "Data.Description" ) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Description" } );
			ColumnDefinitions.Add( new JCTextColumnDefinition( ColumnStrings.Col_Relations, "Data.Relation" ) { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Relation" } );
			ColumnDefinitions.Add( new JCTextColumnDefinition( ColumnStrings.Col_OpenedAt, "Data.OpenedOn" ) { IsReadOnly = true, IsSortable = true, Converter = dateConverter, UniqueTag = ModelUniqueTag + ".OpenedOn" } );
			ColumnDefinitions.Add( new JCTextColumnDefinition( ColumnStrings.Col_ClosedAt, "Data.ClosedOn" ) { IsReadOnly = true, IsSortable = true, Converter = dateConverter, UniqueTag = ModelUniqueTag + ".ClosedOn" } );
		}

		protected override void BuildToolBar()
		{
			base.BuildToolBar();

			// The Excel button needs write access to the conflict-of-interest feature. The print
			// preview button needs write access to general view printing.
			if ( Singleton<PermissionManager>.Instance.HasAccess( OBVATO.Classes.FeatureIds.ConflictOfInterest, OBVATO.Core.BusinessTools.BTFeaturePermission.Actions.Write, Context ) )
			{
				LeftToolbarItems.Add( new JCStandardToolbarItemModel( JCCoreControl.ResourceDictionary["ExportToExcelButton"] as Style, ExportToExcelCommand, UIStrings.TxtExportToExcelCommand ) );
			}

			if ( Singleton<PermissionManager>.Instance.HasAccess( OBVATO.Classes.FeatureIds.GeneralViewPrint, OBVATO.Core.BusinessTools.BTFeaturePermission.Actions.Write, Context ) )
			{
				LeftToolbarItems.Add( new JCStandardToolbarItemModel( JCCoreControl.ResourceDictionary["PrintPreviewButton"] as Style, SendToReportCommand, Title ) );
			}
		}

		protected override FrameworkElement GetDefaultControl()
		{
			var control = new JCLocalConflictOfInterestControl();
			control.DataContext = this;

			return control;
		}

		protected override void UpdatePreviewControl()
		{
			if ( SelectedItem != null )
			{
				// Rows load lazily, so the item is loaded before its Data is read.
				if ( !SelectedItem.IsLoaded )
				{
					SelectedItem.Load();
				}

				SelectedItemPreviewControl = GetPreviewModel( SelectedItem.Data as ConflictReportItem ).ControlView;
			}
			else
			{
				SelectedItemPreviewControl = null;
			}
		}

		private ConflictOfInterestPreviewView m_ConflictPreviewView;

		/// <summary>
		/// One preview view is created for the first non-null item and reused afterwards by
		/// replacing its Conflict. A null item leaves it unchanged and returns whatever already
		/// exists, which may be null.
		/// </summary>
		protected virtual ConflictOfInterestPreviewView GetPreviewModel( ConflictReportItem item = null )
		{
			if ( item != null )
			{
				if ( m_ConflictPreviewView == null )
				{
					m_ConflictPreviewView = new ConflictOfInterestPreviewView( item );
				}
				else
				{
					m_ConflictPreviewView.Conflict = item;
				}
			}

			return m_ConflictPreviewView;
		}

		#endregion Columns Definition, ToolBar Definition, Default Content
		#region Commands

		private ICommand m_AppendSearchItemCommand;
		public ICommand AppendSearchItemCommand
		{
			get
			{
				if ( m_AppendSearchItemCommand == null )
				{
					m_AppendSearchItemCommand = new RelayCommand( ( x ) => AppendSearchItem(),
																	  ( x ) =>
																	  {
																		  // The command is enabled only while there is text to
																		  // add.
																		  var searchText = SearchText as string;

																		  return !string.IsNullOrEmpty( searchText );
																	  } );
				}

				return m_AppendSearchItemCommand;
			}
		}

		private void AppendSearchItem()
		{
			var searchText = SearchText as string;
			if ( !string.IsNullOrEmpty( searchText ) )
			{
				var words = SearchNames;
				// Splits on spaces and drops empty entries. Existing ["Smith"] plus the text
				// "Jones  Smith" gives ["Smith","Jones"] after Distinct.
				var newWords = searchText.Split( new string[] { " " }, StringSplitOptions.RemoveEmptyEntries );

				// Setting the property, not the field, triggers the filter rebuild. Clearing
				// SearchText afterwards disables the command again.
				SearchNames = words.Concat( newWords ).Distinct().ToArray();
				SearchText = string.Empty;
			}
		}

		private ICommand m_RemoveSearchItemCommand;
		public ICommand RemoveSearchItemCommand
		{
			get
			{
				if ( m_RemoveSearchItemCommand == null )
				{
					m_RemoveSearchItemCommand = new RelayCommand( ( x ) => RemoveSearchItem( x as string ),
																	    ( x ) => !string.IsNullOrEmpty( x as string ) );
				}

				return m_RemoveSearchItemCommand;
			}
		}

		private void RemoveSearchItem( string searchItem )
		{
			if ( !string.IsNullOrEmpty( searchItem ) )
			{
				var words = SearchNames;
				// Several words can be removed at once. ["Smith","Jones","Lee"] minus "Jones
				// Smith" gives ["Lee"].
				var newWords = searchItem.Split( new string[] { " " }, StringSplitOptions.RemoveEmptyEntries );

				SearchNames = words.Except( newWords ).Distinct().ToArray();
			}
		}

		private ICommand m_SendToReportCommand;

		public ICommand SendToReportCommand
		{
			get
			{
				if ( m_SendToReportCommand == null )
				{
					m_SendToReportCommand = new RelayCommand( ( x ) => ExecuteSendToReport( x ), ( x ) => true );
				}

				return m_SendToReportCommand;
			}
		}

		private void ExecuteSendToReport( object parameter )
		{
			// The report is given the current names. It is built and shown under a UI culture made
			// from the report's language code, for the scope of the using block.
			var report = new ConflictOfInterestReport( Context ) { SearchNames = SearchNames };

			using ( OverrideCurrentUICulture c = new OverrideCurrentUICulture( ContextCultureInfoHelper.CreateCulture( Context, report.LanguageCode ) ) )
			{
				// With any row selected, the subtitle only says that the selection is used.
				// Otherwise it describes the active filters.
				if ( SelectedItems.Any() )
				{
					report.SubTitle = ModelStrings.TxtFilterSelectedActivity;	
				}
				else
				{
					report.SubTitle = JCReportingHelper.GetFilterSubTitle( this.ShowFilterActive, Filter, ReCreateFilters( Context ) );		
				}

				JCBusinessReportingHelper.ShowReport( report );
			}
		}

		private ICommand m_ExportToExcelCommand;
		public ICommand ExportToExcelCommand
		{
			get
			{
				if ( m_ExportToExcelCommand == null )
				{
					m_ExportToExcelCommand = new NamedRelayCommand( UIStrings.TxtExportToExcelCommand, new Action<object>( ExecuteExportToExcel ),
																	 new Predicate<object>( CanExecuteExportToExcel ), OBVATO.Classes.FeatureIds.ConflictOfInterest, OBVATO.Core.BusinessTools.BTFeaturePermission.Actions.Write );
				}

				return m_ExportToExcelCommand;
			}
		}

		protected virtual void ExecuteExportToExcel( object parameter )
		{
			// The data is fetched again through a new report with the current names, not taken
			// from the grid rows.
			var report = new ConflictOfInterestReport( Context );
			report.SearchNames = SearchNames;
			var exportToExcelCommand = new ExportToExcel();
			var rpConflictInterest = report.FetchData() as RpConflictInterest;
			exportToExcelCommand.dataToPrint = rpConflictInterest.Items;

			var grid = parameter as DataGrid;

			// Columns come from a DataGrid passed as the parameter, otherwise from this view's
			// column definitions, otherwise from a passed column definition list. When none
			// applies, nothing is generated.
			if ( grid != null )
			{
				exportToExcelCommand.SetColumns( grid.Columns );
				exportToExcelCommand.GenerateReport();
			}
			else if ( ColumnDefinitions != null && ColumnDefinitions.Count > 0 )
			{
				exportToExcelCommand.SetColumns( ColumnDefinitions );
				exportToExcelCommand.GenerateReport();
			}
			else if ( parameter is List<JCColumnDefinition> )
			{
				exportToExcelCommand.SetColumns( ( parameter as List<JCColumnDefinition> ) );
				exportToExcelCommand.GenerateReport();
			}
		}

		protected virtual bool CanExecuteExportToExcel( object parameter )
		{
			// Disabled while the collection is missing or empty.
			return Collection != null && Collection.Count > 0;
		}

		#endregion Commands
	}
}
