/*
 * Shows an actor's addresses in a grid with type, formatted address, start and end date columns,
 * plus commands to add, edit, stop, remove and hide ended items. Adding and opening both go
 * through one shared address model, created on first use and then reused with new data. When that
 * model returns a different object, it replaces the original at the same position. Items flagged
 * as deleted are dropped from the underlying address collection. The address type list and its
 * sort order depend on whether the parent actor is moral or physical, and on its class id.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace OBVATO.Core.UI
{
    public class JCAddressCollectionModel : JCLifetimeCollectionView<Address>
    {
        /// <summary>
        /// Null means permission has not been checked yet; the check runs on the first read and its
        /// result is kept for the life of this instance.
        /// </summary>
        private bool? m_IsModeConsultationOnly;
        /// <summary>
        /// Built on first access and reused after that.
        /// </summary>
        private DelegateComparer<LocalizableString> m_TypeListSort;

        /// <summary>
        /// Calls GetListTypeName while building columns, so the collection must already be an
        /// AddressCollection whose Parent is an Actor.
        /// </summary>
        public JCAddressCollectionModel(ObservableCollection<Address> collection, bool showSaveCancel = false)
            : base(collection, showSaveCancel)
        {
            AddEditItemCommand();

            ColumnDefinitions.Add(new JCStringListColumnDefinition(UIStrings.AddressType, "Type", GetListTypeName(),
                string.Empty, true, true, null, null) { Width = 150, ValidateOnError = true });

            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.AddressAddress, "FormatedAddress", true, false, null, null)
            {
                Width = 0,
                IsReadOnly = true
            });

            ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.AddressStartDate, "Start", Context, false, false)
            {
                Width = 150,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                ValidateOnError = true
            });

            // The inverse converter shows the end date column only while HideEndedItems is false.
            ColumnDefinitions.Add(new JCDateColumnDefinition(UIStrings.AddressEndDate, "End", Context, false, false)
            {
                Width = 150,
                ColumnVisibilityBinding = "HideEndedItems",
                VisibilityConverter = new JCInverseBooleanToVisibilityConverter(),
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                ValidateOnError = true
            });

            AddStopCommandColumn(UIStrings.TxtSetEndDateCmd);
            AddRemoveItemCommand();
            AddHideToggleButton();
        }

        ~JCAddressCollectionModel()
        {
        }


        protected override void OnCollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            base.OnCollectionItemModified(sender, e);

            // Acts only when IsDeleted has just changed to true, and only after the base handler
            // has run.
            if((e.PropertyName == "IsDeleted") && ((e.ModifiedItem as Address).IsDeleted))
            {
                Addresses.Remove(e.ModifiedItem as Address);
            }
        }

        public bool IsModeConsultationOnly
        {

            get
            {
                if(!m_IsModeConsultationOnly.HasValue)
                {
                    // No access means consultation only.
                    m_IsModeConsultationOnly = !Singleton<PermissionManager>.Instance.HasAccess(-1101, 2, this.Context);
                }

                return m_IsModeConsultationOnly.GetValueOrDefault();
            }
        }

        public override string Name
        {
            get { return UIStrings.AddressesTitle; }
        }

        public DelegateComparer<LocalizableString> TypeListSort
        {
            get
            {
                if (m_TypeListSort == null)
                {
                    m_TypeListSort = new DelegateComparer<LocalizableString>(
                                      (LocalizableString x, LocalizableString y) =>
                                      {
                                          // With no collection or parent, every pair counts as
                                          // equal. Otherwise types are ordered by the rank
                                          // BTAddress gives them for the parent's ClassId, so a
                                          // rank of 1 sorts before a rank of 3.
                                          return Addresses == null || Addresses.Parent == null ? 0 :
                                              Comparer.Default.Compare(
                                                      BTAddress.GetTypeRank(x.SystemId, Addresses.Parent.ClassId),
                                                      BTAddress.GetTypeRank(y.SystemId, Addresses.Parent.ClassId));
                                      }
                                  );
                }

                return m_TypeListSort;
            }
        }

        protected override object CreateNewItem(object parameter)
        {
            // The Parent is cast with as, so a parent that is not an Actor gives null here.
            NorthAmericanAddress address = new NorthAmericanAddress(Addresses.Parent as Actor);
            address.Rank = Addresses.NextRank();
            // Picks the first country whose abbreviation matches "ca", ignoring case, or null if
            // there is none.
            address.Country = CountryCollection.Get(Context).FirstOrDefault(x => x.Abbreviation.Equals("ca", System.StringComparison.InvariantCultureIgnoreCase));

            var infoBureau = Context.GetCurrentInfoBureau();
            // Copies the division only when the current info bureau's address is a
            // NorthAmericanAddress.
            if (infoBureau != null && infoBureau.AddressRef != null && infoBureau.AddressRef is NorthAmericanAddress)
            {
                address.DivisionId = (infoBureau.AddressRef as NorthAmericanAddress).DivisionId;
            }

            // The default type comes from the same list that GetListTypeName chooses for the type
            // column.
            if (address.Actor.Type == ActorType.Moral)
            {
                address.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("moral_address_type", MoralActorAddressSystemIds.Headquarters, Context, true);
            }
            else
            {
                address.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_address_type", PhysicalActorAddressSystemIds.Domicile, Context, true);
            }

            JCAddressModel addressModel = GetAddressModel(address);
            // Editing is closed on the draft before the model's create command runs.
            address.EndEdit();

            addressModel.CreateNewCommand.Execute(null);

            // The model's Data may be a different object from the draft; a null Data means nothing
            // is added.
            if (addressModel.Data != null)
                return addressModel.Data;

            return null;
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            if(parameter is Address address)
            {
                JCAddressModel addressModel = GetAddressModel(address);
                // BeginEdit runs before the dialog opens.
                address.BeginEdit();
                // Replaces the item only when the dialog is accepted, the model returned another
                // object, and the original is still listed. For example, an edited copy of the
                // item at index 2 goes back into index 2.
                if (addressModel.ShowDialog() && addressModel.Data != address && Collection.Contains(address))
                {
                    int idx = Collection.IndexOf(address);
                    Collection[idx] = addressModel.Data;
                    RefreshItem(addressModel.Data);
                }
            }
        }

        private AddressCollection Addresses
        {
            // Null when the collection is not an AddressCollection.
            get { return Collection as AddressCollection; }
        }

        private void StartEditAddress(object data, JCColumnDefinition columnDefinition)
        {
            ExecuteOpenItem(data);
        }

        protected string GetListTypeName()
        {
            if ((Addresses.Parent as Actor).Type == ActorType.Moral)
                return "moral_address_type";
            else
                return "physical_address_type";
        }

        private JCAddressModel GetAddressModel(Address address)
        {
            // One model serves every add and open; each later call only swaps its Data.
            if (m_AddressModel == null)
            {
                m_AddressModel = new JCAddressModel(address, null);
            }
            else
            {
                m_AddressModel.Data = address;
            }

            return m_AddressModel;
        }

        private JCAddressModel m_AddressModel;
    }
}
