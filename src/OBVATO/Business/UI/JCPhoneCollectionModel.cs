/*
 * Shows an actor's phone list as an editable grid with a type column and a number column, plus a
 * remove-item command. The type choices come from a localized list picked by whether the parent
 * actor is moral or physical, and TypeListSort orders them by rank. New rows get that list's
 * default type and the collection's next rank. Opening a row hands the number to the system's tel:
 * handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Properties;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Liste des téléphones
    /// </summary>
    public class JCPhoneCollectionModel : JCBusinessObjectCollectionView<Phone>
    {
        #region Fields

        private bool? m_IsModeConsultationOnly;
        private DelegateComparer<LocalizableString> m_TypeListSort;
        private bool? m_CanExecuteOpenItem;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="collection">Liste des téléphones</param>
        /// <param name="showSaveCancel">Ajoute les entrées du menu contextuel sauvegardé et annulé</param>
        public JCPhoneCollectionModel(ObservableCollection<Phone> collection, bool showSaveCancel = false)
            : base(collection, showSaveCancel)
        {
            this.ModelUniqueTag = "JCPhoneCollectionModel";
            // GetListTypeName reads the parent actor, so the collection passed in must be a
            // PhoneCollection whose Parent is an Actor before these columns can be built.
            this.ColumnDefinitions.Add(new JCStringListColumnDefinition(UIStrings.PhoneType, "Type", GetListTypeName(), string.Empty) { Width = 150, ValidateOnError = true });
            this.ColumnDefinitions.Add(new JCPhoneColumnDefinition(UIStrings.PhoneNumber, "Number", this.Context, true, false) { Width = 0, ValidateOnError = true });
            this.AddRemoveItemCommand();
        }

        #endregion

        #region Properties
       
        /// <summary>
        /// Indique en lecture seule
        /// </summary>
        public bool IsModeConsultationOnly
        {
            get
            {
                // Cached on the first read. True means the user has no Write access on
                // PeopleCRUDFeature.
                if (!this.m_IsModeConsultationOnly.HasValue)
                    this.m_IsModeConsultationOnly = !Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.PeopleCRUDFeature, BTFeaturePermission.Actions.Write, this.Context);
                return this.m_IsModeConsultationOnly.Value;
            }
        }

        public DelegateComparer<LocalizableString> TypeListSort
        {
            get 
            {
                // Compares two phone types by their rank for the parent's ClassId. When there is
                // no PhoneCollection or no parent, every pair compares equal.
                if (m_TypeListSort == null)
                    m_TypeListSort = new DelegateComparer<LocalizableString>((x, y) => 
                    {
                        if (Phones == null || Phones.Parent == null) 
                            return 0;
                        return Comparer.Default.Compare(BTPhone.GetTypeRank(x.SystemId, Phones.Parent.ClassId),
                                                        BTPhone.GetTypeRank(y.SystemId, Phones.Parent.ClassId));
                    });
                return m_TypeListSort; 
            }
        }

        #endregion

        #region Overrides

        protected override object CreateNewItem(object parameter)
        {
            LocalizableString type = null;
            // Moral actors default to the moral list's Phone entry and all others to the physical
            // list's Domicile entry. The list names here must match GetListTypeName so the default
            // is one of the column's choices.
            if ((this.Phones.Parent as Actor).Type == ActorType.Moral)
            {
                type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("moral_phone_type", MoralPhoneSystemIds.Phone, Context, true);
            }
            else
            {
                type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_phone_type", PhysicalPhoneSystemIds.Domicile, Context, true);
            }
            int rank = Phones.NextRank();
            return new Phone(this.Phones.Parent as Actor, null)
            {
                Type = type,
                Rank = rank
            };
        }

        private PhoneCollection Phones
        {
            get
            {
                // Null when the wrapped collection is not a PhoneCollection.
                return this.Collection as PhoneCollection;
            }
        }
        public override string Name
        {
            get
            {
                return UIStrings.PhonesTitle;
            }
        }

        #endregion
        #region Propiétés

        /// <summary>
        /// Dossier en référence
        /// </summary>
        public Matter MatterRef { get; set; }
        #endregion

        #region methodes Private

        private string GetListTypeName()
        {
            if ((this.Phones.Parent as Actor).Type == ActorType.Moral)
            {
                return "moral_phone_type";
            }
            else
            {
                return "physical_phone_type";
            }
        }

        #endregion
          
        #region methodes Protected

        /// <summary>
        /// Permet de composer le numéro de téléphone
        /// </summary>
        /// <param name="parameter">téléphone à composer</param>
        protected override void ExecuteOpenItem(object parameter)
        {
            // Non-Phone parameters and phones without a number are ignored.
            Phone phone = parameter as Phone;
            if (phone != null && phone.Number != null)
            {
                JCPhoneNumber number = phone.Number;
                string newNumber = null;
                try
                {
                    // Tries the E.164 form first. If that conversion throws, the plain ToString
                    // text is dialled instead.
                    newNumber = number.ToE164();
                }
                catch
                {
                    newNumber = number.ToString();
                }
                try
                {
                    // Dialling is left to whatever handler the system has registered for tel:
                    // URIs. A missing handler or other failure shows the exception message instead
                    // of propagating.
                    System.Diagnostics.Process.Start("tel:" + newNumber);
                }
                catch (Exception e)
                {
                    JCMsgBox.ShowError(e.Message);
                }
            }
        }

        /// <summary>
        /// Open is always enabled, because ExecuteOpenItem itself ignores parameters it cannot
        /// dial.
        /// </summary>
        protected override bool CanExecuteOpenItem(object paramter)
        {
            return true;
        }

        #endregion
    }
}
