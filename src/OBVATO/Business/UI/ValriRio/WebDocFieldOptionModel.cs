/*
 * Backs an editor for one JDFieldOption object. It works out which option groups apply to that
 * object, offers a lazily loaded list of choices and the current pick for each group, and writes
 * the picks back into the object. Data is the shared state: replacing it drops the cached
 * OptionsAvailable, which re-announces every visibility flag so bindings re-read them against the
 * new object. Choice lists are loaded on first read and then cached, and those loaded through the
 * API client are shown ordered by display name. FillFieldOptionObject reads the picks only when it
 * is called, so selections must be set before it runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using OBVATO.ValriRio.Fields;
using OBVATO.ValriRio.Fields.BusinessTools;
using OBVATO.Utilities;
using AlvoBex.Client;

namespace OBVATO.Business.UI.ValriRio
{
    public class WebDocFieldOptionModel : WebCoreView
    {
		/// <summary>
		/// The object being edited. It is shared with the caller, because FillFieldOptionObject
		/// writes into this same instance and returns it.
		/// </summary>
		private JDFieldOption m_Data;
		/// <summary>
		/// Stores the object straight into the field rather than through Data, so no change handler
		/// is attached and no notice is raised for this first value. OptionsAvailable is still null
		/// and is computed from this object on its first read.
		/// </summary>
		public WebDocFieldOptionModel(JDFieldOption data, AlvoBexClient webClient) : base(webClient, null)
		{
			m_Data = data;
		}

		/// <summary>
		/// Setting a different object rewires change tracking and resets every option-dependent
		/// flag through DetachData.
		/// </summary>
		public JDFieldOption Data
		{
			get
			{
				return m_Data;
			}

			set
			{
				// Only a different instance triggers the swap. Assigning the same object again
				// attaches no second handler and raises no notice.
				if (m_Data != value)
				{
					if (m_Data != null)
					{
						// Unhooks the previous object before replacing it, so its later property
						// changes no longer raise Data notices here.
						JCWeakEventManager.RemoveHandler(m_Data, m_Data_PropertyChanged);
					}

					m_Data = value;
					// Must come after the assignment. Clearing OptionsAvailable raises notices
					// whose readers recompute the options from Data, so they must see the new
					// object and not the old one.
					DetachData();

					if (m_Data != null)
					{
						JCWeakEventManager.AddHandler(m_Data, m_Data_PropertyChanged);
					}

					NotifyPropertyChanged("Data");
				}
			}
		}

		/// <summary>
		/// Any property change on the wrapped object, whatever its name, is reported as a change of
		/// Data, so bindings that go through Data re-read.
		/// </summary>
		private void m_Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{			
			NotifyPropertyChanged("Data");
		}

		private void DetachData()
		{
			// Goes through the property rather than the field, so the visibility notices fire and
			// the classification cache is emptied. If the cache was already null, the setter's
			// equality check skips all of that.
			OptionsAvailable = null;
		}

		/// <summary>
		/// Cached list of option kinds that apply to Data; null means not yet computed.
		/// </summary>
		private List<JDOptions> m_OptionsAvailable;
		/// <summary>
		/// An empty list means no group applies, and FillFieldOptionObject then returns Data
		/// unchanged.
		/// </summary>
		public List<JDOptions> OptionsAvailable
		{
			get
			{
				if (m_OptionsAvailable == null)
				{
					// Computed from the current Data on the first read after construction, or
					// after DetachData has reset it to null.
					m_OptionsAvailable = BTFieldOption.GetAvailableOptions(Data);
				}
				return m_OptionsAvailable;
			}
			set
			{
				// Every Is...Visible flag below is computed from this list, so each one is
				// re-announced whenever the list changes.
				if (m_OptionsAvailable != value)
				{
					m_OptionsAvailable = value;
					NotifyPropertyChanged("OptionsAvailable");

					NotifyPropertyChanged("AddressSelectionAvailable");

					NotifyPropertyChanged("IsAdressFormatAvailableVisible");
					NotifyPropertyChanged("IsAddressSelectionAvailableVisible");

					NotifyPropertyChanged("IsNameFormatAvailableVisible");
					NotifyPropertyChanged("IsNumberFormatAvailableVisible");
					NotifyPropertyChanged("IsDateFormatAvailableVisible");
					NotifyPropertyChanged("IsDateFormatDotNetSelected");
					NotifyPropertyChanged("IsPhoneSelectionAvailableVisible");
					NotifyPropertyChanged("IsEmailSelectionAvailableVisible");
					NotifyPropertyChanged("IsIdSelectionAvailableVisible");
					NotifyPropertyChanged("IsIntervenorSelectionAvailableVisible");
					NotifyPropertyChanged("IsIntervenorRepSelectionAvailableVisible");
					NotifyPropertyChanged("IsContactSelectionAvailableVisible");
					NotifyPropertyChanged("IsCorpoTitleSelectionAvailableVisible");
					NotifyPropertyChanged("IsCorpoFunctionSelectionAvailableVisible");
					NotifyPropertyChanged("IsClassificationSelectionAvailableVisible");
					// The classification choices depend on Data.Tag, so their cache is dropped
					// here and rebuilt on the next read.
					m_ClassificationSelectionAvailable = null;
					NotifyPropertyChanged("ClassificationSelectionAvailable");
					NotifyPropertyChanged("IsMatterCustomSelectionAvailableVisible");
				}
			}
		}

		/// <summary>
		/// Copies each user pick into Data through BTFieldOption and returns Data itself. It
		/// returns null when there is no Data, and returns Data untouched when no option kind
		/// applies. A group is written only when its kind is in OptionsAvailable and its pick is
		/// neither null nor empty. For example, with AddressFormat and DateFormat both available
		/// but only DateFormat picked, only FillFieldOptionDateFormat runs.
		/// </summary>
		public JDFieldOption FillFieldOptionObject()
		{
			if (Data == null)
			{
				return null;
			}

			//set up outputs in Data field option
			if (OptionsAvailable.Count == 0)
			{
				return Data;
			}
			// Each Fill call gets the picked tag or id, the matching choice list and Data. All of
			// them write into the same object, in the order listed here.
			if (IsAdressFormatAvailableVisible && !String.IsNullOrEmpty(AddressFormat))
			{
				BTFieldOption.FillFieldOptionAddressFormat(AddressFormat, AddressFormatAvailable, Data);
			}
			if (IsNameFormatAvailableVisible && !String.IsNullOrEmpty(NameFormat))
			{
				BTFieldOption.FillFieldOptionNameFormat(NameFormat, NameFormatAvailable, Data);
			}
			if (IsDateFormatAvailableVisible && !String.IsNullOrEmpty(DateFormat))
			{
				BTFieldOption.FillFieldOptionDateFormat(DateFormat, DateFormatDotNet, DateFormatAvailable, Data);
			}
			if (IsNumberFormatAvailableVisible && !String.IsNullOrEmpty(NumberFormat))
			{
				BTFieldOption.FillFieldOptionNumberFormat(NumberFormat, NumberFormatDotNet, NumberFormatAvailable, Data);
			}
			if (IsPhoneSelectionAvailableVisible && !String.IsNullOrEmpty(PhoneSelection))
			{
				BTFieldOption.FillFieldOptionPhoneSelection(PhoneSelection, PhoneSelectionAvailable, Data);
			}
			if (IsAddressSelectionAvailableVisible && !String.IsNullOrEmpty(AddressSelection))
			{
				BTFieldOption.FillFieldOptionAddressSelection(AddressSelection, AddressSelectionAvailable, Data);
			}
			if (IsEmailSelectionAvailableVisible && !String.IsNullOrEmpty(EmailSelection))
			{
				BTFieldOption.FillFieldOptionEmailSelection(EmailSelection, EmailSelectionAvailable, Data);
			}
			if (IsIdSelectionAvailableVisible && !String.IsNullOrEmpty(IdSelection))
			{
				BTFieldOption.FillFieldOptionIdSelection(IdSelection, IdSelectionAvailable, Data);
			}
			if (IsIntervenorSelectionAvailableVisible && !String.IsNullOrEmpty(IntervenorSelection))
			{
				BTFieldOption.FillFieldOptionIntervenorSelection(IntervenorSelection, IntervenorSelectionAvailable, Data);
			}
			if (IsIntervenorRepSelectionAvailableVisible && !String.IsNullOrEmpty(IntervenorRepSelection))
			{
				BTFieldOption.FillFielOptionIntervenorRepSelection(IntervenorRepSelection, IntervenorRepSelectionAvailable, Data);
			}
			if (IsContactSelectionAvailableVisible && !String.IsNullOrEmpty(ContactSelection))
			{
				BTFieldOption.FillFieldOptionContactSelection(ContactSelection, ContactSelectionAvailable, Data);
			}
			if (IsCorpoTitleSelectionAvailableVisible && !String.IsNullOrEmpty(CorpoTitleSelection))
			{
				BTFieldOption.FillFieldOptionCorpoTitleSelection(CorpoTitleSelection, CorpoTitleSelectionAvailable, Data);
			}
			if (IsCorpoFunctionSelectionAvailableVisible && !String.IsNullOrEmpty(CorpoFunctionSelection))
			{
				BTFieldOption.FillFieldOptionCorpoFunctionSelection(CorpoFunctionSelection, CorpoFunctionSelectionAvailable, Data);
			}
			if (IsClassificationSelectionAvailableVisible && !String.IsNullOrEmpty(ClassificationSelection))
			{
				BTFieldOption.FillFieldOptionClassificationSelection(ClassificationSelection, ClassificationSelectionAvailable, Data);
			}
			if (IsMatterCustomSelectionAvailableVisible && !String.IsNullOrEmpty(MatterCustomSelection))
			{
				BTFieldOption.FillFieldOptionMatterCustomSelection(MatterCustomSelection, MatterCustomSelectionAvailable, Data);
			}

			return Data;
		}

		/// <summary>
		/// Loaded once from BTFieldOption on first read and never reset. There is no setter, and
		/// changing Data does not clear it.
		/// </summary>
		private List<Tuple<string, string>> m_AddressFormatAvailable;//first = name, second = tag
		public List<Tuple<string, string>> AddressFormatAvailable
		{
			get
			{
				if (m_AddressFormatAvailable == null)
				{
					m_AddressFormatAvailable = BTFieldOption.GetAddresseFormatChoice();
				}
				return m_AddressFormatAvailable;
			}
		}

		/// <summary>
		/// A null or empty tag means FillFieldOptionObject writes nothing for the address format
		/// group.
		/// </summary>
		private string m_AddressFormat;//tag
		public string AddressFormat
		{
			get
			{
				return m_AddressFormat;
			}
			set
			{
				if (m_AddressFormat != value)
				{
					m_AddressFormat = value;
					NotifyPropertyChanged("AddressFormat");
				}
			}
		}

		public bool IsAdressFormatAvailableVisible
		{
			get
			{
				// True only while the cached OptionsAvailable contains this kind. Reading it
				// triggers the lazy load of that list if it is still null.
				return OptionsAvailable.Any(x => x == JDOptions.AddressFormat);
			}
		}

		/// <summary>
		/// Same pattern as the address formats: loaded once, with no reset on a Data change.
		/// </summary>
		private List<Tuple<string, string>> m_NameFormatAvailable;//first = name, second = tag
		public List<Tuple<string, string>> NameFormatAvailable
		{
			get
			{
				if (m_NameFormatAvailable == null)
				{
					m_NameFormatAvailable = BTFieldOption.GetNameFormatChoice();
				}

				return m_NameFormatAvailable;
			}
		}

		private string m_NameFormat;//tag
		public string NameFormat
		{
			get
			{
				return m_NameFormat;
			}
			set
			{
				if (m_NameFormat != value)
				{
					m_NameFormat = value;
					NotifyPropertyChanged("NameFormat");
				}
			}
		}

		public bool IsNameFormatAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.NameFormat);
			}
		}

		private List<Tuple<string, string>> m_DateFormatAvailable;//first = name, second = tag
		public List<Tuple<string, string>> DateFormatAvailable
		{
			get
			{
				if (m_DateFormatAvailable == null)
				{
					m_DateFormatAvailable = BTFieldOption.GetDateFormatChoice();
				}

				return m_DateFormatAvailable;
			}
		}

		private string m_DateFormat;//tag
		public string DateFormat
		{
			get
			{
				return m_DateFormat;
			}
			set
			{
				if (m_DateFormat != value)
				{
					m_DateFormat = value;
					NotifyPropertyChanged("DateFormat");
					// IsDateFormatDotNetSelected is computed from this tag, so it is re-announced
					// together with it.
					NotifyPropertyChanged("IsDateFormatDotNetSelected");
				}
			}
		}

		/// <summary>
		/// Passed alongside DateFormat to FillFieldOptionDateFormat. Its setter raises only its own
		/// notice.
		/// </summary>
		private string m_DateFormatDotNet;//tag
		public string DateFormatDotNet
		{
			get
			{
				return m_DateFormatDotNet;
			}
			set
			{
				if (m_DateFormatDotNet != value)
				{
					m_DateFormatDotNet = value;
					NotifyPropertyChanged("DateFormatDotNet");
				}
			}
		}

		public bool IsDateFormatAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.DateFormat);
			}
		}

		public bool IsDateFormatDotNetSelected
		{
			get 
			{
				// Compares the picked tag with the tag of the entry whose name is exactly [.NET].
				// First throws InvalidOperationException if no such entry exists, and that would
				// surface wherever this flag is read. With no pick (null) and a non-null [.NET]
				// tag, the result is false.
				return DateFormat == DateFormatAvailable.First(x => x.Item1 == "[.NET]").Item2;
			}
		}

		private List<Tuple<string, string>> m_NumberFormatAvailable;//first = name, second = tag
		public List<Tuple<string, string>> NumberFormatAvailable
		{
			get
			{
				if (m_NumberFormatAvailable == null)
				{
					m_NumberFormatAvailable = BTFieldOption.GetNumberFormatChoice();
				}

				return m_NumberFormatAvailable;
			}
		}

		private string m_NumberFormat;//tag
		public string NumberFormat
		{
			get
			{
				return m_NumberFormat;
			}
			set
			{
				if (m_NumberFormat != value)
				{
					m_NumberFormat = value;
					NotifyPropertyChanged("NumberFormat");
					// As with dates, the .NET flag is re-announced whenever the number tag
					// changes.
					NotifyPropertyChanged("IsNumberFormatDotNetSelected");
				}
			}
		}

		private string m_NumberFormatDotNet;//tag
		public string NumberFormatDotNet
		{
			get
			{
				return m_NumberFormatDotNet;
			}
			set
			{
				if (m_NumberFormatDotNet != value)
				{
					m_NumberFormatDotNet = value;
					NotifyPropertyChanged("NumberFormatDotNet");
				}
			}
		}

		public bool IsNumberFormatAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.NumberFormat);
			}
		}

		public bool IsNumberFormatDotNetSelected
		{
			get 
			{
				// Same lookup as IsDateFormatDotNetSelected, run against the number choices.
				return NumberFormat == NumberFormatAvailable.First(x => x.Item1 == "[.NET]").Item2;
			}
		}

		private List<Tuple<string, string>> m_PhoneSelectionAvailable;//first = name, second = tag
		public List<Tuple<string, string>> PhoneSelectionAvailable
		{
			get
			{
				if (m_PhoneSelectionAvailable == null)
				{
					m_PhoneSelectionAvailable = BTFieldOption.GetPhoneSelectionChoice();
				}
				return m_PhoneSelectionAvailable;
			}
		}

		private string m_PhoneSelection;//tag
		public string PhoneSelection
		{
			get
			{
				return m_PhoneSelection;
			}
			set
			{
				if (m_PhoneSelection != value)
				{
					m_PhoneSelection = value;
					NotifyPropertyChanged("PhoneSelection");
				}
			}
		}

		public bool IsPhoneSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.PhoneSelection);
			}
		}

		private List<Tuple<string, string>> m_AddressSelectionAvailable;//first = name, second = tag
		public List<Tuple<string, string>> AddressSelectionAvailable
		{
			get
			{
				if (m_AddressSelectionAvailable == null)
				{
					m_AddressSelectionAvailable = BTFieldOption.GetAddressSelectionChoice();
				}
				return m_AddressSelectionAvailable;
			}
		}

		private string m_AddressSelection;//tag
		public string AddressSelection
		{
			get
			{
				return m_AddressSelection;
			}
			set
			{
				if (m_AddressSelection != value)
				{
					m_AddressSelection = value;
					NotifyPropertyChanged("AddressSelection");
				}
			}
		}

		public bool IsAddressSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.AddressSelection);
			}
		}

		private List<Tuple<string, string>> m_EmailSelectionAvailable;//first = name, second = tag
		public List<Tuple<string, string>> EmailSelectionAvailable
		{
			get
			{
				if (m_EmailSelectionAvailable == null)
				{
					m_EmailSelectionAvailable = BTFieldOption.GetEmailSelectionChoice();
				}

				return m_EmailSelectionAvailable;
			}
		}

		private string m_EmailSelection;//tag
		public string EmailSelection
		{
			get
			{
				return m_EmailSelection;
			}
			set
			{
				if (m_EmailSelection != value)
				{
					m_EmailSelection = value;
					NotifyPropertyChanged("EmailSelection");
				}
			}
		}

		public bool IsEmailSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.EmailSelection);
			}
		}

		private List<Tuple<string, string>> m_IdSelectionAvailable;//first = type#id, second = name
		public List<Tuple<string, string>> IdSelectionAvailable
		{
			get
			{
				if (m_IdSelectionAvailable == null)
				{
					// API is cast with as, so a client of any other type reaches this call as
					// null.
					m_IdSelectionAvailable = ATDocGenerator.GetIdNumbersList(API as AlvoBexClient);
					// Adds an ascending sort on Item2, the name, to the list's default collection
					// view. WPF controls bound directly to the list use that view, so they show
					// names in order while the list itself keeps the order it was loaded in.
					CollectionViewSource.GetDefaultView(m_IdSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
				}
				return m_IdSelectionAvailable;
			}
		}

		private string m_IdSelection;//item1 i.e. type#id
		public string IdSelection
		{
			get
			{
				return m_IdSelection;
			}
			set
			{
				if (m_IdSelection != value)
				{
					m_IdSelection = value;
					NotifyPropertyChanged("IdSelection");
				}
			}
		}

		public bool IsIdSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.IDSelection);
			}
		}

		private List<Tuple<string, string>> m_IntervenorSelectionAvailable;//first = id, second = name
		public List<Tuple<string, string>> IntervenorSelectionAvailable
		{
			get
			{
				// Like the id list, it is loaded once with the same name sort on its default view.
				// It is not reset when Data changes.
				if (m_IntervenorSelectionAvailable == null)
				{
					m_IntervenorSelectionAvailable = ATDocGenerator.GetIntervenorList(API as AlvoBexClient);
					CollectionViewSource.GetDefaultView(m_IntervenorSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
				}
				return m_IntervenorSelectionAvailable;
			}
		}

		private string m_IntervenorSelection;//item1 i.e. id
		public string IntervenorSelection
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
					NotifyPropertyChanged("IntervenorSelection");
				}
			}
		}

		public bool IsIntervenorSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.IntervenorSelection);
			}
		}

		private List<Tuple<string, string>> m_IntervenorRepSelectionAvailable;//first = id, second = name
		public List<Tuple<string, string>> IntervenorRepSelectionAvailable
		{
			get
			{
				if (m_IntervenorRepSelectionAvailable == null)
				{
					// Same one-time load and name sort as the other lists fetched through
					// ATDocGenerator.
					m_IntervenorRepSelectionAvailable = ATDocGenerator.GetIntervenorRelationsList(API as AlvoBexClient);
					CollectionViewSource.GetDefaultView(m_IntervenorRepSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
				}
				return m_IntervenorRepSelectionAvailable;
			}
		}

		private string m_IntervenorRepSelection;//item1 i.e. id
		public string IntervenorRepSelection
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
					NotifyPropertyChanged("IntervenorRepSelection");
				}
			}
		}

		public bool IsIntervenorRepSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.IntervenorRepSelection);
			}
		}

		private List<Tuple<string, string>> m_ContactSelectionAvailable;//first = id, second = name
		public List<Tuple<string, string>> ContactSelectionAvailable
		{
			get
			{
				if (m_ContactSelectionAvailable == null)
				{
					// Same one-time load and name sort as the other lists fetched through
					// ATDocGenerator.
					m_ContactSelectionAvailable = ATDocGenerator.GetContactsList(API as AlvoBexClient);
					CollectionViewSource.GetDefaultView(m_ContactSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
				}
				return m_ContactSelectionAvailable;
			}
		}

		private string m_ContactSelection;//item1 i.e. id
		public string ContactSelection
		{
			get
			{
				return m_ContactSelection;
			}
			set
			{
				if (m_ContactSelection != value)
				{
					m_ContactSelection = value;
					NotifyPropertyChanged("ContactSelection");
				}
			}
		}

		public bool IsContactSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.ContactSelection);
			}
		}

		private List<Tuple<string, string>> m_CorpoTitleSelectionAvailable;//first = id, second = name
		public List<Tuple<string, string>> CorpoTitleSelectionAvailable
		{
			get
			{
				if (m_CorpoTitleSelectionAvailable == null)
				{
					// Loaded once. Unlike the function list, it is not tied to any other pick.
					m_CorpoTitleSelectionAvailable = ATDocGenerator.GetCorpoActorTitleList(API as AlvoBexClient);
					CollectionViewSource.GetDefaultView(m_CorpoTitleSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
				}
				return m_CorpoTitleSelectionAvailable;
			}
		}

		private string m_CorpoTitleSelection;//item1 i.e. id
		public string CorpoTitleSelection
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
					NotifyPropertyChanged("CorpoTitleSelection");

					//corpo title changed, refresh function
					m_CorpoFunctionSelectionAvailable = null;
					// The function list is loaded for the current title, so clearing its cache
					// just above and announcing it makes bindings reload it for the new title.
					// CorpoFunctionSelection keeps its previous value.
					NotifyPropertyChanged("CorpoFunctionSelectionAvailable");
				}
			}
		}

		public bool IsCorpoTitleSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.CorpoTitleSelection);
			}
		}

		private List<Tuple<string, string>> m_CorpoFunctionSelectionAvailable;//first = id, second = name
		public List<Tuple<string, string>> CorpoFunctionSelectionAvailable
		{
			get
			{
				if (m_CorpoFunctionSelectionAvailable == null)
				{
					// Passes the current CorpoTitleSelection, which may be null before a title is
					// picked. The list is rebuilt each time the title setter clears the cache.
					m_CorpoFunctionSelectionAvailable = ATDocGenerator.GetCorpoActorFunctionList(API as AlvoBexClient, CorpoTitleSelection);
					CollectionViewSource.GetDefaultView(m_CorpoFunctionSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
				}
				return m_CorpoFunctionSelectionAvailable;
			}
		}

		private string m_CorpoFunctionSelection;//item1 i.e. id
		public string CorpoFunctionSelection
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
					NotifyPropertyChanged("CorpoFunctionSelection");
				}
			}
		}

		public bool IsCorpoFunctionSelectionAvailableVisible
		{
			get
			{
				// Keyed on the same option kind as the title flag, so the title and function
				// groups are shown or hidden together and are both written by
				// FillFieldOptionObject under that one kind.
				return OptionsAvailable.Any(x => x == JDOptions.CorpoTitleSelection);//same as previous here
			}
		}

		private List<Tuple<string, string>> m_ClassificationSelectionAvailable;//first = id, second = name
		public List<Tuple<string, string>> ClassificationSelectionAvailable
		{
			get
			{
				// Built from the suffix of Data.Tag, compared case-insensitively, and cached until
				// OptionsAvailable changes. Data must be non-null here because Tag is read without
				// a check. None of the four suffixes ends another, so at most one branch runs, and
				// a tag matching none yields an empty list.
				if (m_ClassificationSelectionAvailable == null)
				{
					m_ClassificationSelectionAvailable = new List<Tuple<string, string>>();

					if (Data.Tag.EndsWith("PerCI", StringComparison.OrdinalIgnoreCase))
					{
						// A tag ending in PerCI gets both company and individual definitions. Keys
						// present in both sets are kept once by AddClassificationTuples, with the
						// company name, since that set is added first.
						var companyClassifications = ATClassification.GetClassificationDefs(API as AlvoBexClient, OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.MoralActor)));
						var individualClassifications = ATClassification.GetClassificationDefs(API as AlvoBexClient, OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.PhysicalActor)));

						AddClassificationTuples(m_ClassificationSelectionAvailable, companyClassifications);
						AddClassificationTuples(m_ClassificationSelectionAvailable, individualClassifications);
					}
					if (Data.Tag.EndsWith("MatCI", StringComparison.OrdinalIgnoreCase))
					{
						var classifications = ATClassification.GetClassificationDefs(API as AlvoBexClient, OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.Matter)));
						AddClassificationTuples(m_ClassificationSelectionAvailable, classifications);
					}
					if (Data.Tag.EndsWith("EmpCI", StringComparison.OrdinalIgnoreCase))
					{
						var classifications = ATClassification.GetClassificationDefs(API as AlvoBexClient, OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.DataObjects.Employee)));
						AddClassificationTuples(m_ClassificationSelectionAvailable, classifications);
					}
					if (Data.Tag.EndsWith("CategCI", StringComparison.OrdinalIgnoreCase))
					{
						var classifications = ATClassification.GetClassificationDefs(API as AlvoBexClient, OBVATO.Classes.ClassIds.Get(typeof(OBVATO.Core.Corporate.DataObjects.ShareCategory)));
						AddClassificationTuples(m_ClassificationSelectionAvailable, classifications);
					}

					// Replaces the built list with a copy sorted by name, ignoring case. Unlike
					// the id lists, this reorders the list itself rather than a view of it.
					m_ClassificationSelectionAvailable = m_ClassificationSelectionAvailable.OrderBy(x => x.Item2, StringComparer.OrdinalIgnoreCase).ToList();
				}
				return m_ClassificationSelectionAvailable;
			}
		}
		/// <summary>
		/// Turns each definition into a (key, name) pair and appends it unless that key is already
		/// present. The key is |# plus Id, or $# plus SystemId when SystemId is positive. For
		/// example, Id 12 with SystemId 0 gives |#12, while SystemId 5 gives $#5 whatever the Id.
		/// Duplicates are checked by key only, so two entries with the same name but different keys
		/// both stay.
		/// </summary>
		private void AddClassificationTuples(List<Tuple<string, string>> tuples, IEnumerable<ClassificationDefViewModel> classifications)
		{
			foreach (var item in classifications)
			{
				var first = "|#" + item.Id.ToString();//dynamic
				if (item.SystemId > 0)
				{
					first = "$#" + item.SystemId.ToString();//system
				}
				var second = item.NameValue;
				if (!tuples.Any(x => x.Item1 == first))
				{
					tuples.Add(new Tuple<string, string>(first, second));
				}
			}
		}

		private string m_ClassificationSelection;//item1 i.e. id
		public string ClassificationSelection
		{
			get
			{
				return m_ClassificationSelection;
			}
			set
			{
				if (m_ClassificationSelection != value)
				{
					m_ClassificationSelection = value;
					NotifyPropertyChanged("ClassificationSelection");
				}
			}
		}

		public bool IsClassificationSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.ClassificationSelection);
			}
		}

		private List<Tuple<string, string>> m_MatterCustomSelectionAvailable;//first = id, second = name
		public List<Tuple<string, string>> MatterCustomSelectionAvailable
		{
			get
			{
				if (m_MatterCustomSelectionAvailable == null)
				{
					// Starts empty, so a null result from GetMatterCustomKeysList still gives
					// bindings an empty list. That empty list is then cached and the call is not
					// repeated.
					m_MatterCustomSelectionAvailable = new List<Tuple<string, string>>();

					var keys = ATDocGenerator.GetMatterCustomKeysList(API as AlvoBexClient);
					if (keys != null)
					{
						// Keeps only the sorted copy, ordered by name and ignoring case.
						m_MatterCustomSelectionAvailable = keys.OrderBy(x => x.Item2, StringComparer.OrdinalIgnoreCase).ToList();
					}
				}
				return m_MatterCustomSelectionAvailable;
			}
		}

		private string m_MatterCustomSelection;//item1 i.e. id
		public string MatterCustomSelection
		{
			get
			{
				return m_MatterCustomSelection;
			}
			set
			{
				if (m_MatterCustomSelection != value)
				{
					m_MatterCustomSelection = value;
					NotifyPropertyChanged("MatterCustomSelection");
				}
			}
		}

		public bool IsMatterCustomSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.MatterCustomSelection);
			}
		}

		/// <summary>
		/// Created on the first read of PreviewControl and then reused. Its DataContext is this
		/// model, so the preview binds to the same properties as the editor.
		/// </summary>
		FrameworkElement m_PreviewControl;
		/// <summary>
		/// FrameworkElement producing a preview.
		/// </summary>
		public FrameworkElement PreviewControl
		{
			get
			{
				if (m_PreviewControl == null)
				{
					m_PreviewControl = new JDocFieldOptionPreviewControl() 
					{ 
						DataContext = this 
					};
				}

				return m_PreviewControl;
			}
		}

		/// <summary>
		/// Returns a new bare FrameworkElement on every call, with this model as its DataContext.
		/// Unlike PreviewControl, it is not cached.
		/// </summary>
		protected override FrameworkElement GetDefaultControl()
		{
			return new FrameworkElement()
			{
				DataContext = this
			};
		}
	}
}
