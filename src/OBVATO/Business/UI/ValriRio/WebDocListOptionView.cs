/*
 * View model behind a modal dialog that edits a list-option field (JDLstOption). It resolves the
 * field's bloc tag to a display name, offers several selection lists (group, intervenor,
 * intervenor relation, corporate title and function, matter custom table), and writes the chosen
 * values back into the option. Construction calls PopulateModel, which sets Data and maps the
 * option's stored keys onto display strings. Assigning Data, or changing the group, clears
 * OptionsAvailable, so the set of visible sections is recomputed from the current option. After
 * the dialog closes, callers use FillFieldOptionObject to copy the visible, non-empty selections
 * into Data.
 */
using OBVATO.Business.UI.ValriRio;
using OBVATO.Core.UI;
using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Fields.BusinessTools;
using OBVATO.Utilities;
using AlvoBex.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using static OBVATO.ValriRio.Fields.JDFieldOption;


namespace OBVATO.Business.UI.ValriRio
{
	/// <summary>
	/// Each *SelectionAvailable list holds tuples where Item1 is the stored key and Item2 the
	/// display text. The matching *Selection string holds the chosen display text, not the key, and
	/// the BTPERLstOption fill methods receive both to convert it back.
	/// </summary>
	public class WebDocListOptionView : WebCoreView
	{
		private OBVATO.ValriRio.Fields.JDLstOption m_Data;

		private String m_BlocName;

		/// <summary>
		/// Null means not yet computed; the OptionsAvailable getter rebuilds it from Data on the
		/// next read.
		/// </summary>
		List<JDPERLstOptions> m_OptionsAvailable;

		List<Tuple<String, String>> m_GroupSelectionAvailable;

		String m_GroupSelection;

		List<Tuple<String, String>> m_IntervenorSelectionAvailable;

		String m_IntervenorSelection;

		List<Tuple<String, String>> m_IntervenorRepSelectionAvailable;

		String m_IntervenorRepSelection;

		List<Tuple<String, String>> m_CorpoTitleSelectionAvailable;

		String m_CorpoTitleSelection;

		List<Tuple<String, String>> m_CorpoFunctionSelectionAvailable;

		String m_CorpoFunctionSelection;

		/// <summary>
		/// Built once with three fixed entries keyed 0, 1 and 2; it needs no API call.
		/// </summary>
		List<Tuple<Int32, String>> m_CorpoShareholderVotingAvailable;

		List<Tuple<String, String>> m_MatterCustomTableSelectionAvailable;

		String m_MatterCustomTableSelection;

		/// <summary>
		/// Both commands are created on first access of their properties and then reused.
		/// </summary>
		private ICommand m_EditCommand = null;

		private ICommand m_ConfirmCommand = null;

		/// <summary>
		/// PopulateModel runs inside the constructor, so every selection list except the
		/// shareholder-voting one is fetched during construction. A bloc lookup is also sent when
		/// the option has a non-empty tag.
		/// </summary>
		public WebDocListOptionView(AlvoBexClient api, JDLstOption data) : base(api, null)
		{
			PopulateModel(option: data);
		}

		/// <summary>
		/// Starts from a new option whose bloc tag is the given code, so PopulateModel looks up
		/// BlocName for that code.
		/// </summary>
		public WebDocListOptionView(AlvoBexClient api, String code) : base(api, null)
		{
			PopulateModel(option: new JDLstOption(blocTag: code));
		}

		/// <summary>
		/// Shows this view modally in an empty window sized to its content and returns ShowModal's
		/// result. ConfirmCommand closes the container with true.
		/// </summary>
		public Boolean ShowDialog()
		{
			Title = "Liste";
			var w = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ValriRioumentIcon"] as System.Windows.Style, SizeToContent = System.Windows.SizeToContent.WidthAndHeight };
			ContainerManager.ContainerModel.Icon = Singleton<JCCoreResource>.Instance.Dictionary["IxdeVexImageSource"] as ImageSource;
			return ContainerManager.ShowModal(w, Title, ControlView, this);
		}

		/// <summary>
		/// Data is assigned first because the GroupSelection setter writes into Data.Tag. Each
		/// stored key is then matched against Item1 of its list, and the display text is copied
		/// into the selection. A key with no match leaves that selection null.
		/// </summary>
		private void PopulateModel(JDLstOption option)
		{
			Data = option;

			// The group match ignores case, while the other matches below use == and are
			// case-sensitive. Setting GroupSelection also writes Item1 back into Data.Tag and
			// clears OptionsAvailable.
			var optionGroupSelection = GroupSelectionAvailable.FirstOrDefault(x => x.Item1.Equals(option.Tag, StringComparison.OrdinalIgnoreCase));
			if (optionGroupSelection != null)
			{
				GroupSelection = optionGroupSelection.Item2;
			}

			var OptionIntervenorSelection = IntervenorSelectionAvailable.FirstOrDefault(x => x.Item1 == option.SelectedIntervenorStatus);
			if (OptionIntervenorSelection != null)
			{
				IntervenorSelection = OptionIntervenorSelection.Item2;
			}

			var OptionIntervenorRepSelection = IntervenorRepSelectionAvailable.FirstOrDefault(x => x.Item1 == option.SelectedIntervenorRepStatus);
			if (OptionIntervenorRepSelection != null)
			{
				IntervenorRepSelection = OptionIntervenorRepSelection.Item2;
			}

			var optionCorpoTitle = CorpoTitleSelectionAvailable.FirstOrDefault(x => x.Item1 == option.SelectedCorpoTitle);
			if (optionCorpoTitle != null)
			{
				CorpoTitleSelection = optionCorpoTitle.Item2;
			}

			var optionCorpoFunction = CorpoFunctionSelectionAvailable.FirstOrDefault(x => x.Item1 == option.SelectedCorpoFunction);
			if (optionCorpoFunction != null)
			{
				CorpoFunctionSelection = optionCorpoFunction.Item2;
			}

			var optionMatterCustomTable = MatterCustomTableSelectionAvailable.FirstOrDefault(x => x.Item1 == option.SelectedMatterCustomTableKey);
			if (optionMatterCustomTable != null)
			{
				MatterCustomTableSelection = optionMatterCustomTable.Item2;
			}

			var loader = new AlvoBex.Client.FieldLoaderWeb90(api: API as AlvoBexClient);
			var tag = Data.BlocTag;
			// The loader expects merge-field syntax, so a bare tag gets the prefix. For example,
			// "abc" becomes "MERGEFIELD abc" and is looked up as "MERGEFIELD ABC". If nothing is
			// found, BlocName keeps its previous value.
			if (!String.IsNullOrEmpty(value: tag))
			{
				if (!tag.StartsWith("MERGEFIELD ", StringComparison.InvariantCultureIgnoreCase))
				{
					tag = "MERGEFIELD " + tag;
				}
				loader.LoadBlocs(new String[] { tag });
				if (loader.Blocs.TryGetValue(key: tag.ToUpper(), out ContentBaseViewModel c))
				{
					BlocName = c.Name;
				}
			}
		}
		/// <summary>
		/// Order in the setter: unhook the old option, store the new one, clear OptionsAvailable
		/// (which raises the visibility notifications), hook the new one, then notify. A weak
		/// handler keeps the option from holding this view alive.
		/// </summary>
		public JDLstOption Data
		{
			get
			{
				return m_Data;
			}
			set
			{
				if (m_Data != value)
				{
					if (m_Data != null)
					{
						JCWeakEventManager.RemoveHandler(source: m_Data, handler: m_Data_PropertyChanged);
					}
					m_Data = value;
					DetachData();
					if (m_Data != null)
					{
						JCWeakEventManager.AddHandler(source: m_Data, handler: m_Data_PropertyChanged);
					}
					NotifyPropertyChanged(propertyName: "Data");
				}
			}
		}

		/// <summary>
		/// Relays any change inside the option to bindings on Data, BlocName and the shareholder
		/// flag. It does not clear OptionsAvailable, so the visible sections stay as computed.
		/// </summary>
		private void m_Data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			NotifyPropertyChanged("Data");
			NotifyPropertyChanged("BlocName");
			NotifyPropertyChanged("IsCorpoShareholderVotingVisible");
		}
		private void DetachData()
		{
			OptionsAvailable = null;
		}

		public String BlocName
		{
			get
			{
				return m_BlocName;
			}
			set
			{
				if (m_BlocName != value)
				{
					m_BlocName = value;
					NotifyPropertyChanged(propertyName: "BlocName");
				}
			}
		}

		/// <summary>
		/// The getter assigns through the setter, so the first computation also raises the
		/// notifications for every visibility flag. Setting null makes bindings re-read those
		/// flags, which recomputes the list from Data.
		/// </summary>
		public List<JDPERLstOptions> OptionsAvailable
		{
			get
			{
				if (m_OptionsAvailable == null)
				{
					OptionsAvailable = BTPERLstOption.GetAvailableOptions(Data);
				}
				return m_OptionsAvailable;
			}
			set
			{
				if (m_OptionsAvailable != value)
				{
					m_OptionsAvailable = value;
					NotifyPropertyChanged(propertyName: "OptionsAvailable");
					NotifyPropertyChanged(propertyName: "IsIntervenorSelectionAvailableVisible");
					NotifyPropertyChanged(propertyName: "IsIntervenorRepSelectionAvailableVisible");
					NotifyPropertyChanged(propertyName: "IsCorpoTitleSelectionAvailableVisible");
					NotifyPropertyChanged(propertyName: "IsCorpoFunctionSelectionAvailableVisible");
					NotifyPropertyChanged(propertyName: "IsCorpoShareholderVotingVisible");
					NotifyPropertyChanged(propertyName: "IsMatterCustomTableSelectionAvailableVisible");
				}
			}
		}

		/// <summary>
		/// Returns the same Data instance, modified in place, or null when there is no option. When
		/// no sections apply, Data is returned unchanged. The group is not handled here because
		/// GroupSelection already writes Data.Tag directly.
		/// </summary>
		public JDLstOption FillFieldOptionObject()
		{
			if (Data == null)
			{
				return null;
			}

			if (OptionsAvailable.Count == 0)
			{
				return Data;
			}

			// A section is copied only when it is shown and has a selection, so values typed into
			// hidden sections never reach the option.
			if (IsIntervenorSelectionAvailableVisible && !String.IsNullOrEmpty(IntervenorSelection))
			{
				BTPERLstOption.FillFieldOptionIntervenorSelection(IntervenorSelection, IntervenorSelectionAvailable, Data);
			}

			if (IsIntervenorRepSelectionAvailableVisible && !String.IsNullOrEmpty(IntervenorRepSelection))
			{
				BTPERLstOption.FillFielOptionIntervenorRepSelection(IntervenorRepSelection, IntervenorRepSelectionAvailable, Data);
			}

			if (IsCorpoTitleSelectionAvailableVisible && !String.IsNullOrEmpty(CorpoTitleSelection))
			{
				BTPERLstOption.FillFieldOptionCorpoTitleSelection(CorpoTitleSelection, CorpoTitleSelectionAvailable, Data);
			}

			if (IsCorpoFunctionSelectionAvailableVisible && !String.IsNullOrEmpty(CorpoFunctionSelection))
			{
				BTPERLstOption.FillFieldOptionCorpoFunctionSelection(CorpoFunctionSelection, CorpoFunctionSelectionAvailable, Data);
			}

			if (IsMatterCustomTableSelectionAvailableVisible && !String.IsNullOrEmpty(MatterCustomTableSelection))
			{
				BTPERLstOption.FillFieldOptionMatterCustomTableSelection(MatterCustomTableSelection, MatterCustomTableSelectionAvailable, Data);
			}

			return Data;
		}

		/// <summary>
		/// The sort description applies to the default collection view used by bindings. The list
		/// itself keeps the order returned, and that is the order FirstOrDefault searches.
		/// </summary>
		public List<Tuple<String, String>> GroupSelectionAvailable
		{
			get
			{
				if (m_GroupSelectionAvailable == null)
				{
					m_GroupSelectionAvailable = BTPERLstOption.GetGroupSelection();
					CollectionViewSource.GetDefaultView(source: m_GroupSelectionAvailable).SortDescriptions.Add(new System.ComponentModel.SortDescription(propertyName: "Item2", direction: System.ComponentModel.ListSortDirection.Ascending));
				}

				return m_GroupSelectionAvailable;
			}
		}

		/// <summary>
		/// Finds the key by display text, ignoring case. If no entry matches, Data.Tag is left
		/// unchanged, but OptionsAvailable is still cleared and recomputed.
		/// </summary>
		public String GroupSelection
		{
			get
			{
				return m_GroupSelection;
			}
			set
			{
				if (m_GroupSelection != value)
				{
					m_GroupSelection = value;

					var option = GroupSelectionAvailable.FirstOrDefault(x => x.Item2.Equals(value, StringComparison.OrdinalIgnoreCase));
					if (option != null)
					{
						Data.Tag = option.Item1;
					}

					OptionsAvailable = null;
					NotifyPropertyChanged(propertyName: "GroupSelection");
				}
			}
		}

		public List<Tuple<String, String>> IntervenorSelectionAvailable
		{
			get
			{
				if (m_IntervenorSelectionAvailable == null)
				{
					m_IntervenorSelectionAvailable = ATDocGenerator.GetIntervenorList((API as AlvoBexClient));
					CollectionViewSource.GetDefaultView(source: m_IntervenorSelectionAvailable).SortDescriptions.Add(new System.ComponentModel.SortDescription(propertyName: "Item2", direction: System.ComponentModel.ListSortDirection.Ascending));
				}

				return m_IntervenorSelectionAvailable;
			}
		}

		public String IntervenorSelection
		{
			get
			{
				return m_IntervenorSelection;
			}
			set
			{
				if (m_IntervenorSelection != value)
				{
					m_IntervenorSelection = value;
					NotifyPropertyChanged(propertyName: "IntervenorSelection");
				}
			}
		}
		/// <summary>
		/// Each visibility flag reads OptionsAvailable, so reading one after a reset triggers the
		/// recomputation.
		/// </summary>
		public Boolean IsIntervenorSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDPERLstOptions.IntervenorSelection);
			}
		}
		public List<Tuple<String, String>> IntervenorRepSelectionAvailable
		{
			get
			{
				if (m_IntervenorRepSelectionAvailable == null)
				{
					m_IntervenorRepSelectionAvailable = ATDocGenerator.GetIntervenorRelationsList((API as AlvoBexClient));
					CollectionViewSource.GetDefaultView(source: m_IntervenorRepSelectionAvailable).SortDescriptions.Add(new System.ComponentModel.SortDescription(propertyName: "Item2", direction: System.ComponentModel.ListSortDirection.Ascending));
				}

				return m_IntervenorRepSelectionAvailable;
			}
		}

		public String IntervenorRepSelection
		{
			get
			{
				return m_IntervenorRepSelection;
			}
			set
			{
				if (m_IntervenorRepSelection != value)
				{
					m_IntervenorRepSelection = value;
					NotifyPropertyChanged(propertyName: "IntervenorRepSelection");
				}
			}
		}
		public Boolean IsIntervenorRepSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDPERLstOptions.IntervenorRepSelection);
			}
		}
		public List<Tuple<String, String>> CorpoTitleSelectionAvailable
		{
			get
			{
				if (m_CorpoTitleSelectionAvailable == null)
				{
					m_CorpoTitleSelectionAvailable = ATDocGenerator.GetCorpoActorTitleList((API as AlvoBexClient));
					CollectionViewSource.GetDefaultView(source: m_CorpoTitleSelectionAvailable).SortDescriptions.Add(new System.ComponentModel.SortDescription(propertyName: "Item2", direction: System.ComponentModel.ListSortDirection.Ascending));
				}

				return m_CorpoTitleSelectionAvailable;
			}
		}

		public String CorpoTitleSelection
		{
			get
			{
				return m_CorpoTitleSelection;
			}
			set
			{
				if (m_CorpoTitleSelection != value)
				{
					m_CorpoTitleSelection = value;
					NotifyPropertyChanged(propertyName: "CorpoTitleSelection");
					m_CorpoFunctionSelectionAvailable = null; //on met à null pour forcer la regeneration et le reloading dela ListBox
					NotifyPropertyChanged(propertyName: "CorpoFunctionSelectionAvailable");
					// Shareholder visibility depends on which title is chosen, so it is
					// re-announced together with the reset function list.
					NotifyPropertyChanged(propertyName: "IsCorpoShareholderVotingVisible");
				}
			}
		}

		public Boolean IsCorpoTitleSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDPERLstOptions.CorpoTitleSelection);
			}
		}
		/// <summary>
		/// The list is fetched for the current title's display text. It is rebuilt whenever
		/// CorpoTitleSelection changes, because that setter nulls the cached field.
		/// </summary>
		public List<Tuple<String, String>> CorpoFunctionSelectionAvailable
		{
			get
			{
				if (m_CorpoFunctionSelectionAvailable == null)
				{
					m_CorpoFunctionSelectionAvailable = ATDocGenerator.GetCorpoActorFunctionList((API as AlvoBexClient), CorpoTitleSelection);
					CollectionViewSource.GetDefaultView(source: m_CorpoFunctionSelectionAvailable).SortDescriptions.Add(new System.ComponentModel.SortDescription(propertyName: "Item2", direction: System.ComponentModel.ListSortDirection.Ascending));
				}

				return m_CorpoFunctionSelectionAvailable;
			}
		}

		public String CorpoFunctionSelection
		{
			get
			{
				return m_CorpoFunctionSelection;
			}
			set
			{
				if (m_CorpoFunctionSelection != value)
				{
					m_CorpoFunctionSelection = value;
					NotifyPropertyChanged(propertyName: "CorpoFunctionSelection");
				}
			}
		}
		/// <summary>
		/// Tests the title option rather than a separate one, so the function list is shown
		/// whenever the title list is shown.
		/// </summary>
		public Boolean IsCorpoFunctionSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDPERLstOptions.CorpoTitleSelection);
			}
		}
		public List<Tuple<Int32, String>> CorpoShareholderVotingAvailable
		{
			get
			{
				if (m_CorpoShareholderVotingAvailable == null)
				{
					m_CorpoShareholderVotingAvailable = new List<Tuple<Int32, String>>();
					m_CorpoShareholderVotingAvailable.Add(new Tuple<int, string>(0, OBVATO.Core.UI.UIStrings.JDocCorpoShareholderAllTxt));
					m_CorpoShareholderVotingAvailable.Add(new Tuple<int, string>(1, OBVATO.Core.UI.UIStrings.JDocCorpoShareholderVotingTxt));
					m_CorpoShareholderVotingAvailable.Add(new Tuple<int, string>(2, OBVATO.Core.UI.UIStrings.JDocCorpoShareholderNonVotingTxt));
				}
				return m_CorpoShareholderVotingAvailable;
			}
		}
		public Boolean IsCorpoShareholderVotingVisible
		{
			get
			{
				// option actionnaire visible que si IsCorpoTitleSelectionAvailableVisible
				// et actionnaire selectionnee
				if (OptionsAvailable.Any(x => x == JDPERLstOptions.CorpoTitleSelection))
				{
					if (!String.IsNullOrEmpty(m_CorpoTitleSelection))
					{
						// Compares display texts in lower case, and the first match wins. If no
						// match is found or no title is chosen, the result is false.
						var t = CorpoTitleSelectionAvailable.FirstOrDefault(x => (x.Item2.ToLower() == m_CorpoTitleSelection.ToLower()));
						if (t != null)
						{
							if (t.Item1 == "$#3") // corpo.TitreCode.Actionnaire
							{
								return true;
							}
						}
					}
				}

				return false;
			}
		}
		/// <summary>
		/// Unlike the other lists, this one is sorted by copying into a new list in ordinal,
		/// case-insensitive order. If the API returns null, an empty list is cached and the keys
		/// are not requested again.
		/// </summary>
		public List<Tuple<String, String>> MatterCustomTableSelectionAvailable
		{
			get
			{
				if (m_MatterCustomTableSelectionAvailable == null)
				{
					m_MatterCustomTableSelectionAvailable = new List<Tuple<string, string>>();
					var keys = ATDocGenerator.GetMatterCustomTableKeysList(API as AlvoBexClient);
					if (keys != null) 
					{ 
						m_MatterCustomTableSelectionAvailable = keys.OrderBy(x => x.Item2, StringComparer.OrdinalIgnoreCase).ToList();
					}
				}

				return m_MatterCustomTableSelectionAvailable;
			}
		}

		public String MatterCustomTableSelection
		{
			get
			{
				return m_MatterCustomTableSelection;
			}
			set
			{
				if (m_MatterCustomTableSelection != value)
				{
					m_MatterCustomTableSelection = value;
					NotifyPropertyChanged(propertyName: "MatterCustomTableSelection");
				}
			}
		}

		public Boolean IsMatterCustomTableSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDPERLstOptions.MatterCustomTableSelection);
			}
		}


		public ICommand EditCommand
		{
			get
			{
				if (m_EditCommand == null)
				{
					m_EditCommand = new NamedRelayCommand("EditCommand", EditCommandCommand, CanEditCommand);
				}

				return m_EditCommand;
			}
		}

		/// <summary>
		/// Opens a single-selection picker for document contents of types 0 and 1 that closes on
		/// selection. Initialization is started without waiting for it before the dialog is shown.
		/// </summary>
		private void EditCommandCommand(Object parameter)
		{
			var api = API as AlvoBexClient;
			WebIndexedDocContentCollectionView WICV;

			var blocFilter = new DocContentListForm();
			blocFilter.ContentTypeIds = new[] { 0, 1 };
			WICV = new WebIndexedDocContentCollectionView(api, blocFilter);

			WICV.AllowSelectionMultiple = false;
			WICV.CloseOnSelect = true;
			WICV.InitializeAsync();
			// Only a confirmed dialog with a selected item changes the option. In that case the
			// template is fetched by Id, and its name and field code replace BlocName and
			// Data.BlocTag. Cancelling leaves both untouched.
			if (WICV.ShowDialog())
			{
				IndexedDocContentViewModel selection = (IndexedDocContentViewModel)WICV.GetSelectedVirtualObject();
				if (selection != null)
				{
					var content = AlvoBex.Client.ATDocGenerator.GetTemplate(API as AlvoBex.Client.AlvoBexClient, selection.Id);
					BlocName = content.Name;
					Data.BlocTag = content.FieldCode;
				}
			}
		}
		/// <summary>
		/// Editing is always allowed; the command never disables its control.
		/// </summary>
		private Boolean CanEditCommand(Object parameter)
		{
			return true;
		}

		public ICommand ConfirmCommand
		{
			get
			{
				if (m_ConfirmCommand == null)
				{
					m_ConfirmCommand = new NamedRelayCommand("ConfirmCommand", ConfirmCommandCommand, CanConfirmCommand);
				}
				return m_ConfirmCommand;
			}
		}

		/// <summary>
		/// Closes the hosting container with a true result; no data is copied here, since
		/// FillFieldOptionObject does that separately.
		/// </summary>
		private void ConfirmCommandCommand(Object parameter)
		{
			ContainerManager.CloseContainer(true);
		}
		private Boolean CanConfirmCommand(Object parameter)
		{
			return true;
		}
		/// <summary>
		/// Creates the list-option control with this view as its DataContext, so its bindings
		/// resolve to the properties above.
		/// </summary>
		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement control = new JDocListControl();
			control.DataContext = this;
			return control;
		}
	}
}
