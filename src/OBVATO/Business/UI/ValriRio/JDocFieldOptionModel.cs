/*
 * Keeps the state of one field-option dialog: the JDFieldOption being edited, which option
 * categories apply to it, the choices offered in each category and the value picked in each.
 * OptionsAvailable comes from BTFieldOption.GetAvailableOptions(Data) and drives every
 * Is...Visible flag. Each choice list is fetched lazily from BTFieldOption on first read, some of
 * them through Context, and is cached until a change invalidates it. Replacing Data drops the
 * cached options, and a new corporate title drops the function list. FillFieldOptionObject runs
 * once the picks are made: it hands each visible, non-empty pick to its BTFieldOption helper and
 * returns Data.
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
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Options of a ValriRio merge field (formats, selections) on the desktop: the lists of choices
    /// come from the firm's database through the context (BTFieldOption), where
    /// WebDocFieldOptionModel asks the web service for them.
    /// </summary>
    public class JDocFieldOptionModel : JCCoreView
    {
		/// <summary>
		/// Backing store of Data; FillFieldOptionObject returns this same instance.
		/// </summary>
		private JDFieldOption m_Data;
		public JDocFieldOptionModel(JDFieldOption data, Context context) : base(context)
		{
			// The constructor stores the object directly rather than through the Data setter, so
			// no change handler is attached and no cached list is dropped until Data is assigned
			// through the property.
			m_Data = data;
		}

		public JDFieldOption Data
		{
			get
			{
				return m_Data;
			}

			// Only a different instance does any work. The handler moves from the old object to
			// the new one, so edits inside the current object are re-announced as a change of
			// Data. DetachData drops the cached option list so that it is fetched again for the
			// new object.
			set
			{
				if (m_Data != value)
				{
					if (m_Data != null)
					{
						JCWeakEventManager.RemoveHandler(m_Data, m_Data_PropertyChanged);
					}

					m_Data = value;
					// Runs after the field is updated, so the next read of OptionsAvailable
					// fetches options for the new object and not the old one.
					DetachData();

					if (m_Data != null)
					{
						JCWeakEventManager.AddHandler(m_Data, m_Data_PropertyChanged);
					}

					// Raised only when the instance itself changes; changes inside it arrive
					// through m_Data_PropertyChanged instead.
					NotifyPropertyChanged("Data");
				}
			}
		}

		/// <summary>
		/// Any property change inside the edited object is forwarded as a change of Data itself, so
		/// bindings that go through Data read it again.
		/// </summary>
		private void m_Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{			
			NotifyPropertyChanged("Data");
		}

		/// <summary>
		/// Assigning null goes through the OptionsAvailable setter, which raises all the visibility
		/// notifications. If the cache is already null nothing is raised, but the next read still
		/// fetches the options for the current Data.
		/// </summary>
		private void DetachData()
		{
			OptionsAvailable = null;
		}

		/// <summary>
		/// Option categories that apply to Data; null means they have not been fetched yet.
		/// </summary>
		private List<JDOptions> m_OptionsAvailable;
		public List<JDOptions> OptionsAvailable
		{
			// Fetched on first read and again after each reset to null. Every Is...Visible flag
			// and FillFieldOptionObject read through here, so whichever of them runs first
			// triggers the call to BTFieldOption.GetAvailableOptions.
			get
			{
				if (m_OptionsAvailable == null)
				{
					m_OptionsAvailable = BTFieldOption.GetAvailableOptions(Data);
				}
				return m_OptionsAvailable;
			}
			set
			{
				// This is a reference comparison, so assigning the list that is already held
				// raises nothing.
				if (m_OptionsAvailable != value)
				{
					m_OptionsAvailable = value;
					NotifyPropertyChanged("OptionsAvailable");

					// Every flag derived from the option list is re-announced, so the bound
					// controls show or hide with the new categories.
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
					// The classification list is built from Data.Tag. It is dropped here and
					// fetched again on its next read, so it follows the current Data.
					m_ClassificationSelectionAvailable = null;
					NotifyPropertyChanged("ClassificationSelectionAvailable");
					NotifyPropertyChanged("IsMatterCustomSelectionAvailableVisible");
				}
			}
		}

		/// <summary>
		/// Writes the user's picks back into Data and returns it, or returns null when there is no
		/// Data. A category is applied only when it is in OptionsAvailable and its pick is neither
		/// null nor empty, so a pick that was never made, or that was left on a hidden category, is
		/// ignored. For example, with options {DateFormat} and both DateFormat and NameFormat set,
		/// only FillFieldOptionDateFormat is called. The helpers run in the fixed order below.
		/// </summary>
		public JDFieldOption FillFieldOptionObject()
		{
			if (Data == null)
			{
				return null;
			}

			// A field with no option categories is returned unchanged, and no choice list is read.
			if (OptionsAvailable.Count == 0)
			{
				return Data;
			}
			// Each helper receives the picked value together with the list it was picked from.
			// Reading that list here loads it if it was never shown.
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
				// Date and number formats also pass their .NET pattern field, which is sent
				// whatever entry was picked.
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

			// This is the same instance as Data, after each applicable helper has been given it.
			return Data;
		}

		private List<Tuple<string, string>> m_AddressFormatAvailable;//first = name, second = tag
		public List<Tuple<string, string>> AddressFormatAvailable
		{
			get
			{
				if (m_AddressFormatAvailable == null)
				{
					// These choices take no Context. Nothing in this class resets the list, so it
					// stays for the life of the model, even across a change of Data.
					m_AddressFormatAvailable = BTFieldOption.GetAddresseFormatChoice();
				}
				return m_AddressFormatAvailable;
			}
		}

		/// <summary>
		/// Tag of the picked entry, that is Item2 of AddressFormatAvailable. When it is null or
		/// empty, FillFieldOptionObject writes no address format.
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

		/// <summary>
		/// Reading this loads the options if needed. It is true when the list holds
		/// JDOptions.AddressFormat, and the other Is...Visible flags below work the same way with
		/// their own category.
		/// </summary>
		public bool IsAdressFormatAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.AddressFormat);
			}
		}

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
					// IsDateFormatDotNetSelected compares against this value, so it is
					// re-announced with it.
					NotifyPropertyChanged("IsDateFormatDotNetSelected");
				}
			}
		}

		/// <summary>
		/// Passed with DateFormat to FillFieldOptionDateFormat. Changing it alone does not affect
		/// IsDateFormatDotNetSelected.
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

		/// <summary>
		/// True when the picked tag equals the tag of the entry whose name is exactly "[.NET]".
		/// Reading it loads the date choices if needed. First throws InvalidOperationException if
		/// the list has no entry with that name.
		/// </summary>
		public bool IsDateFormatDotNetSelected
		{
			get 
			{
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
					// Re-announces the .NET flag, which compares against this value.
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

		/// <summary>
		/// Same rule as the date flag: it compares the picked tag with the tag of the number entry
		/// named "[.NET]", and it throws if no such entry exists.
		/// </summary>
		public bool IsNumberFormatDotNetSelected
		{
			get 
			{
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
					// Loaded through Context on first read. The sort is added to the WPF default
					// view of the list, so controls bound to it show the entries ordered by name
					// (Item2, ascending), while the List itself keeps the order it was returned
					// in.
					m_IdSelectionAvailable = BTFieldOption.GetIdSelectionChoice(Context);
					CollectionViewSource.GetDefaultView(m_IdSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
				}
				return m_IdSelectionAvailable;
			}
		}

		/// <summary>
		/// Holds Item1 of the picked entry, not the displayed name; it is passed to
		/// FillFieldOptionIdSelection as it is.
		/// </summary>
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
				if (m_IntervenorSelectionAvailable == null)
				{
					// Uses the same default-view sort by name as the ID choices. The underlying
					// list is left in the order it was fetched.
					m_IntervenorSelectionAvailable = BTFieldOption.GetIntervenorSelection(Context);
					CollectionViewSource.GetDefaultView(m_IntervenorSelectionAvailable).SortDescriptions.Add(new SortDescription("Item2", ListSortDirection.Ascending));
				}
				return m_IntervenorSelectionAvailable;
			}
		}

		/// <summary>
		/// Holds the id (Item1), not the name, and FillFieldOptionIntervenorSelection receives it
		/// together with the list.
		/// </summary>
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
					m_IntervenorRepSelectionAvailable = BTFieldOption.GetIntervenorRelationsSelection(Context);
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
					m_ContactSelectionAvailable = BTFieldOption.GetContactSelection(Context);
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
					m_CorpoTitleSelectionAvailable = BTFieldOption.GetCorpoActorTitleSelection(Context);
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

					// The function list is fetched for the current title. A new title therefore
					// drops it, and the announcement makes bound controls read it again, which
					// fetches it for the new title. The picked function itself is not cleared.
					m_CorpoFunctionSelectionAvailable = null;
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
					// Depends on CorpoTitleSelection as it is at the time of this read, and a null
					// title is passed on as it is.
					m_CorpoFunctionSelectionAvailable = BTFieldOption.GetCorpoActorFunctionSelection(Context, CorpoTitleSelection);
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

		/// <summary>
		/// The title and function lists therefore show or hide together, and FillFieldOptionObject
		/// writes a function pick only when the title category applies.
		/// </summary>
		public bool IsCorpoFunctionSelectionAvailableVisible
		{
			get
			{
				return OptionsAvailable.Any(x => x == JDOptions.CorpoTitleSelection);//same as previous here
			}
		}

		private List<Tuple<string, string>> m_ClassificationSelectionAvailable;//first = id, second = name
		public List<Tuple<string, string>> ClassificationSelectionAvailable
		{
			get
			{
				if (m_ClassificationSelectionAvailable == null)
				{
					// Built from Data.Tag, so Data must be non-null when this is first read. The
					// OptionsAvailable setter drops this list so that it follows the current Data.
					// Unlike the other Context lists, it gets no sort.
					m_ClassificationSelectionAvailable = BTFieldOption.GetClassificationSelectionChoice(Context, Data.Tag);
				}
				return m_ClassificationSelectionAvailable;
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
					// Sorted into a new list by name, ordinal and ignoring case, rather than
					// through the WPF view, so the list itself is in display order. For example,
					// names "b" and "A" come out as "A", "b".
					m_MatterCustomSelectionAvailable = BTFieldOption.GetMatterCustomKeySelectionChoice(Context).OrderBy(x => x.Item2, StringComparer.OrdinalIgnoreCase).ToList();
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

		FrameworkElement m_PreviewControl;
		public FrameworkElement PreviewControl
		{
			get
			{
				// Created once on first read and reused afterwards. Its DataContext is this model,
				// so it binds to the same picks as the main view.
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
		/// Builds a new, empty element on every call, carrying only this model as its DataContext.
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
