/*
 * Edit model for a single postal address, driving an edit control, a modal dialog and a right-hand
 * toolbar. The address being edited lives in Data. Attaching new Data rebuilds the country list,
 * sets a default country on new international addresses, folds extra international lines into the
 * first line, and discards the toolbar so bindings rebuild it for the current format. Toolbar
 * buttons convert between North American and international formats by replacing Data with a
 * converted object that is marked dirty. Save only validates and closes the container; cancel
 * either abandons a new address or restores the object the model was constructed with.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

using System.Windows;
using System.Windows.Data;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.View;
using System.Xml.Serialization;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace OBVATO.Core.UI
{
    public class JCAddressModel : JCBusinessObjectModel<Address>, IJCToolbarMenu
    {
        #region MEMBERS

        /// <summary>
        /// Built once on first read, but it reads Data at comparison time, so it follows whichever
        /// address is currently attached.
        /// </summary>
        DelegateComparer<LocalizableString> m_TypeListSort;
        List<Country> m_Countries;
        ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        /// <summary>
        /// Both conversion buttons are created once and reused each time the right toolbar is
        /// rebuilt.
        /// </summary>
        JCStandardToolbarItemModel m_ConvertToNAButton;
        JCStandardToolbarItemModel m_ConvertToINTButton;
        /// <summary>
        /// The address passed to the constructor; cancel restores Data to this object even after a
        /// format conversion has replaced Data.
        /// </summary>
        Address m_OriginalAddress;
        /// <summary>
        /// Starts true, so the international conversion button is offered unless a caller turns it
        /// off.
        /// </summary>
        bool m_CanConvertToINT = true; 
        bool m_CanEditType = true; 
       
        #endregion

        #region CTOR
        /// <summary>
        /// DO NOT DELETE
        /// CTOR is required so that the view can see it.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="containerManager"></param>
        public JCAddressModel(Address address, JCContainerManager containerManager = null) : base(address?.Context, address, false, containerManager) 
        {
            // The base call receives a null context when address is null; countries are built here
            // from the constructor's address.
            m_OriginalAddress = address;
            BuildCountries();
            ContainerManager.CanCloseParentWindow = true;
        }
        #endregion

        #region PROPERTIES

        /// <summary>
        /// Indicates whether the create International button should be enabled
        /// </summary>
        public bool CanConvertToINT
        {
            // Read only while the right toolbar is being built, so a change made after the toolbar
            // exists shows no effect until AttachData discards the toolbar.
            get { return m_CanConvertToINT; }
            set
            {
                if (m_CanConvertToINT != value)
                {
                    m_CanConvertToINT = value;
                    NotifyPropertyChanged("CanConvertToINT");
                }
            }
        }

        /// <summary>
        /// Backed by m_CanEditType; like the other flags, it raises a change only when the value
        /// actually differs.
        /// </summary>
        public bool ShowType
        {
            get { return m_CanEditType; }
            set
            {
                if (m_CanEditType != value)
                {
                    m_CanEditType = value;
                    NotifyPropertyChanged("ShowType");
                }
            }
        }


        public DelegateComparer<LocalizableString> TypeListSort
        {
            get
            {
                // Orders address types by BTAddress.GetTypeRank for the actor's ClassId, compared
                // with Comparer.Default; without Data or an Actor every pair compares as equal
                // (0).
                if (m_TypeListSort == null)
                    m_TypeListSort = new DelegateComparer<LocalizableString>(
                    delegate(LocalizableString x, LocalizableString y)
                    {
                        if (Data != null && Data.Actor != null)
                            return Comparer.Default.Compare(BTAddress.GetTypeRank(x.SystemId, Data.Actor.ClassId),
                                  BTAddress.GetTypeRank(y.SystemId, Data.Actor.ClassId));
                        else return 0;
                    }
                    );
                return m_TypeListSort;
            }
        }

        /// <summary>
        /// Get the list of division in the selected country
        /// </summary>
        public ObservableCollection<Division> Divisions 
        {
            get
            {
                // Null when there is no address or no country; OnDataPropertyChanged raises this
                // property whenever Country changes, so the division list follows the selected
                // country.
                if (Data != null && Data.Country != null)
                    return Data.Country.Divisions;
                else return null;
            }
        }

        /// <summary>
        /// The list of country
        /// </summary>
        public List<Country> Countries
        {
            get
            {
                // Reads never return null, because an empty list is created on first access; the
                // setter notifies only on a new reference, which BuildCountries always supplies.
                if (m_Countries == null)
                    m_Countries = new List<Country>();
                return m_Countries;
            }
            set
            {
                if (m_Countries != value)
                {
                    m_Countries = value;
                    NotifyPropertyChanged("Countries");
                }
            }
        }

        #endregion

        #region IJCToolbarMenu IMPLEMENTATION

        public System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                    m_LeftToolbarItems = new System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem>();

                return m_LeftToolbarItems;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                // The toolbar is built lazily from the current Data.Format and then cached;
                // AttachData sets the field back to null and raises a change so the next read
                // rebuilds it. The confidentiality toggle is always the first item.
                if (m_RightToolbarItems == null)
                {
                        m_RightToolbarItems = new System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem>();
                        m_RightToolbarItems.Add(new JCStandardToolbarItemModel(GetIsConfidentialCommandButton()));

                        // An international address offers conversion to North American, and the
                        // reverse; each button is named after the format it converts to.
                        if (Data.Format == AddressFormat.International)
                        {
                            if (m_ConvertToNAButton == null)
                            {
                                m_ConvertToNAButton= new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["NorthAmericanButton"] as Style,
                                                                                    new RelayCommand((x) => { CreateNewNAFromThis(); }), UIStrings.AddressAddNA, null);

                            }
                            m_RightToolbarItems.Add(m_ConvertToNAButton);
                        }
                        else if (CanConvertToINT)
                        {
                            if (m_ConvertToINTButton == null)
                            {
                                m_ConvertToINTButton = new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["InternationalButton"] as Style,
                                                                                      new RelayCommand((x) => { CreateNewINTFromThis(); }), UIStrings.AddressAddIN);
                            }
                            m_RightToolbarItems.Add(m_ConvertToINTButton);
                        }

                }

                return m_RightToolbarItems;
            }
        }

        #endregion

        #region OVERRIDE
        protected override bool ExecuteSave(object parameter)
        {
            bool retVal = true;
            // Invalid data shows an error listing the data errors and returns false, leaving the
            // container open; valid data closes it with true, and this method saves nothing
            // itself.
            if (!Data.IsValid())
            {
                JCMsgBox.ShowError(UIStrings.ErrInvalidData + Environment.NewLine + GetDataErrorMsg(), "");
                retVal = false;
            }
            else
            {
                CloseContainer(true);
            }

            return retVal;
        }

        protected override void ExecuteCancel(object parameter)
        {
            // A new address still in edit mode has its edits cancelled and its edit session ended
            // before the container closes with false.
            if (Data.IsNew && Data.IsEditing())
            {
                Data.CancelEdit();
                Data.EndEdit();
                CloseContainer(false);
            }
            else
            {
                // Otherwise Data goes back to the constructor's address before the base cancel
                // runs, undoing any format conversion that replaced Data.
                Data = m_OriginalAddress;
                base.ExecuteCancel(parameter);
            }
        }

        protected override bool ExecuteCreateNew(object parameter)
        {
            // Without an address there is nothing to initialize, so no dialog opens.
            if (Data == null)
                return false;


            InitializeNewAddress();
            // Returns whatever the modal dialog returns.
            return ShowDialog();
        }
        

        public override void OnDataPropertyChanged(string propertyName)
        {
            // Divisions is derived from Country and raises no change of its own, so it is raised
            // here.
            if (propertyName == nameof(Address.Country))
            {
                NotifyPropertyChanged("Divisions");
            }

            base.OnDataPropertyChanged(propertyName);
        }
        #endregion

        #region METHODS

        private void BuildCountries()
        {
            //1.Build list of countries
            List<Country> allCountries = new List<Country>();

            // For a NorthAmericanAddress the list holds exactly two entries: the "ca" match, then
            // the "us" match, either of which is null if not found. Any other address gets every
            // country sorted by Name.Value.
            var countries = CountryCollection.Get(Context);

            if (Data is NorthAmericanAddress)
            {
                //Canada and USA are always at the top
                allCountries.Add(countries.FirstOrDefault(x => x.Abbreviation.Equals("ca", StringComparison.InvariantCultureIgnoreCase)));
                allCountries.Add(countries.FirstOrDefault(x => x.Abbreviation.Equals("us", StringComparison.InvariantCultureIgnoreCase)));
              
            }
            else
            {
                foreach (Country aCountry in countries.OrderBy(x => x.Name.Value))//note that the countries are set to be sorted in the Country Controller add more the alphabethical order of the project just to be sure
                {
                    allCountries.Add(aCountry);
                }
            }

            // Assigning a new list raises Countries; Divisions is raised too because the attached
            // address may have changed.
            Countries = allCountries;

            NotifyPropertyChanged("Divisions");
        }

        private void InitializeNewAddress()
        {
            //Set Canada as the default country for any new address
            if (Data.Format == AddressFormat.International && Data.Country == null)
            {
                Data.Country = Countries.FirstOrDefault(x => x.Abbreviation.Equals("ca", StringComparison.InvariantCultureIgnoreCase));
            }
        }

        public bool ShowDialog()
        {
            string title;
            if (Data.IsNew)
                title = UIStrings.AddressNew;
            else
                title = UIStrings.AddressEdit;

            // SizeToContent.Height lets the height follow the content while the width stays at
            // 500.
            JCEmptyWindow window = new JCEmptyWindow()
            {
                    Width = 500,
                    Height = 100,
                    SizeToContent = System.Windows.SizeToContent.Height
            };
            window.Closing += window_Closing;

            // Passes the window, the title, ControlView and this model to the container manager;
            // the returned value is the dialog result.
            return ContainerManager.ShowModal(window, title, ControlView, this);
        }   

        private void CreateNewNAFromThis()
        {
            // Data is cast to InternationalAddress, because this command is only placed on the
            // toolbar of an international address.
            AddressValidator oValidator = new AddressValidator(Data as InternationalAddress);
            RefreshOnAttach = false; // recreating the id manually, we must prevent the refresh otherwize the addressModel.attachData() will refresh the data of the control ...
            Data = oValidator.ConvertedAddress();
            // Countries are rebuilt because the North American list holds only two entries, unlike
            // the full sorted international list.
            BuildCountries();
            InitializeNewAddress();
            // Both flags are set so the converted object counts as changed even though the user
            // edited no field.
            Data.IsDirty = true;
            Data.Tracker.IsDirty = true;
        }

        private void CreateNewINTFromThis()
        {
            // Does nothing unless Data is a NorthAmericanAddress.
            if (Data is NorthAmericanAddress)
            {
                NorthAmericanAddress naAdress = Data as NorthAmericanAddress;
                RefreshOnAttach = false; // recreating the id manually, we must prevent the refresh otherwize the addressModel.attachData() will refresh the data of the control ...
                // Mirrors CreateNewNAFromThis: the converted object replaces Data, the country
                // list and default country are rebuilt for the international format, and both
                // dirty flags are set.
                Data = BTAddress.ConvertToInternationalAddress(naAdress);
                BuildCountries();
                InitializeNewAddress();
                Data.IsDirty = true;
                Data.Tracker.IsDirty = true;
            }
        }

        /// <summary>
        /// Get ToggleButton to select IsConfidential object propertie for the address
        /// </summary>
        /// <returns></returns>
        private FrameworkElement GetIsConfidentialCommandButton()
        {
            ToggleButton oToggleIsConfidential = new ToggleButton();
            Style oStyle = Singleton<JCCoreResource>.Instance.Dictionary["IsConfidentialToggleButton"] as Style;
            // A two-way binding with UpdateSourceTrigger.PropertyChanged writes each click
            // straight to Data.IsConfidential; because the path starts at Data, it follows a new
            // address after a conversion.
            Binding oBinding = new System.Windows.Data.Binding("Data.IsConfidential")
            {
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            oToggleIsConfidential.SetBinding(ToggleButton.IsCheckedProperty, oBinding);
            oToggleIsConfidential.SetValue(ToggleButton.StyleProperty, oStyle);
            oToggleIsConfidential.SetValue(ToggleButton.BackgroundProperty, Brushes.Transparent);
            oToggleIsConfidential.SetValue(ToggleButton.ToolTipProperty, UIStrings.IsConfidential);

            //Set toggle DataContext
            oToggleIsConfidential.DataContext = this;

            return oToggleIsConfidential;
        }
        
        protected override FrameworkElement GetDefaultControl()
        {
            // The tag ends in "NA" or "Int", so North American and international edits get
            // separate tags, for example "JCAddressModelNA".
            ModelUniqueTag = "JCAddressModel" + (Data is NorthAmericanAddress ? "NA" : "Int");
            return new JCAddressEditControl() { DataContext = this };
        }

        public override void DetachData()
        {
            // After the base detach the right toolbar is emptied; reading the property creates it
            // first if it was never built.
            base.DetachData();
            // Clear + RaisePropertyChange
            RightToolbarItems.Clear();
        }
        
         protected override void AttachData()
         {
            base.AttachData();
            
            // Countries are rebuilt on every attach because the format of the new Data decides
            // which list is shown.
            BuildCountries();

            if (Data.IsNew)
            {
                this.InitializeNewAddress();
            }
            else
            {
                // For existing international addresses, a non-blank SecondLine and ThirdLine are
                // appended to FirstLine, each after a line break, and then emptied. For example,
                // "12 Main", "Apt 3", "" becomes FirstLine "12 Main", a line break, "Apt 3", with
                // SecondLine "".
                if (Data != null && Data is InternationalAddress)
                {
                    InternationalAddress d = (InternationalAddress)Data;
                    if (!string.IsNullOrWhiteSpace(d.SecondLine))
                    {
                        d.FirstLine += Environment.NewLine + d.SecondLine;
                        d.SecondLine = "";
                    }
                    if (!string.IsNullOrWhiteSpace(d.ThirdLine))
                    {
                        d.FirstLine += Environment.NewLine + d.ThirdLine;
                        d.ThirdLine = "";
                    }
                }
            }

            // if new clean previous toolbar reset then clean ... maybe data previously attached, removed and attached just after that ...
            if (m_RightToolbarItems != null)
            {
                // Dropping the cached toolbar and raising a change makes bindings re-read
                // RightToolbarItems, which rebuilds it for the new format; if the toolbar was
                // never built there is nothing to reset.
                m_RightToolbarItems = null;
                NotifyPropertyChanged("RightToolbarItems"); // this will regenerate the toolbar
            }
        }


       

        #endregion
    }
}
