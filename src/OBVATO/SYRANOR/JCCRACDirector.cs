/*
 * Models the director section of a filing. The user picks functions from a fixed catalogue into an
 * observable collection. Validation checks that at least one function is picked, and that picking
 * "AU" brings a description of at most 50 characters. UpdateFunctionsBeforeSendingToSYRANOR turns
 * the picks into the de-duplicated string list Functions. Setting REQExclude to true turns both
 * validation rules off. The collection's CollectionItemModified event is re-raised as a
 * SelectedFunctions property change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Core.DataObjects;
using OBVATO.SYRANOR;

using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

using OBVATO.SYRANOR.Resources;

namespace OBVATO.SYRANOR
{
    /// <summary>
    /// Class réprésentant l'objet directeur
    /// </summary>
    public class JCCRACDirector : REQObject
    {
        #region Members
                        
        /// <summary>
        /// Built on the first read of AvailableFunctions and then reused; null until that read.
        /// </summary>
        private Dictionary<SYRANORAdministrateurFunction, String> m_AvailableFunctions;
        /// <summary>
        /// Null until SelectedFunctions is first set; after any set it holds a collection, which is
        /// empty when null was assigned.
        /// </summary>
        private ObservableItemCollection<JCCRACFunctionName> m_SelectedFunctions;
        
        /// <summary>
        /// Filled by UpdateFunctionsBeforeSendingToSYRANOR with the distinct names of the selected
        /// functions.
        /// </summary>
        private List<String> m_Functions;
        
        private Boolean m_REQExclude;
        #endregion

        #region Properties

        /// <summary>
        /// The base registration runs first so its rules stay in place. The "Functions" rule checks
        /// SelectedFunctions, not the Functions string list.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("Functions", ValidateFunctions);
            ValidationManager.Register("OtherDescription", ValidateOtherDescription);
        }

        public void ValidateFunctions(ValidationResult result)
        {
            // Null and empty both count as nothing picked. With REQExclude true no error is set,
            // whatever the selection.
            if (!REQExclude && (SelectedFunctions == null || SelectedFunctions.Count == 0))
            {
                result.ErrorMessage = SYRANORStrings.Functions + " " + SYRANORStrings.IsMandatory;
            }
        }

        public void ValidateOtherDescription(ValidationResult result)
        {
            // Only an item whose Name is exactly "AU" makes the description required; with no such
            // item any OtherDescription passes.
            if (!REQExclude && SelectedFunctions != null && SelectedFunctions.Where(x => x.Name == "AU").FirstOrDefault() != null)
            {
                if (string.IsNullOrEmpty(OtherDescription))
                {
                    result.ErrorMessage = SYRANORStrings.OtherDescriptionFromOtherFunction + " " + SYRANORStrings.IsMandatory;
                }
                else if (OtherDescription.Length > 50)
                {
                    // Example: a 51-character description gets the IsCharacterMax message
                    // formatted with 50; exactly 50 characters passes.
                    result.ErrorMessage = SYRANORStrings.OtherDescriptionFromOtherFunction + " " + string.Format(SYRANORStrings.IsCharacterMax, 50);
                }
            }
        }

        /// <summary>
        /// Prélever les functions du directeur (partie affichage)
        /// </summary>
        public Dictionary<SYRANORAdministrateurFunction, String> AvailableFunctions
        {
            get
            {
                // The seven entries are added only once. Every later read returns the same
                // dictionary instance, so edits made through it persist.
                if (m_AvailableFunctions == null)
                {
                    m_AvailableFunctions = new Dictionary<SYRANORAdministrateurFunction, string>();

                    // Each value is the text GetEnumDescription returns for its key.
                    m_AvailableFunctions.Add(SYRANORAdministrateurFunction.AD, SYRANORAdministrateurFunction.AD.GetEnumDescription());
                    m_AvailableFunctions.Add(SYRANORAdministrateurFunction.AU, SYRANORAdministrateurFunction.AU.GetEnumDescription());
                    m_AvailableFunctions.Add(SYRANORAdministrateurFunction.PR, SYRANORAdministrateurFunction.PR.GetEnumDescription());
                    m_AvailableFunctions.Add(SYRANORAdministrateurFunction.SE, SYRANORAdministrateurFunction.SE.GetEnumDescription());
                    m_AvailableFunctions.Add(SYRANORAdministrateurFunction.ST, SYRANORAdministrateurFunction.ST.GetEnumDescription());
                    m_AvailableFunctions.Add(SYRANORAdministrateurFunction.TR, SYRANORAdministrateurFunction.TR.GetEnumDescription());
                    m_AvailableFunctions.Add(SYRANORAdministrateurFunction.VP, SYRANORAdministrateurFunction.VP.GetEnumDescription());
                }
                return m_AvailableFunctions;
            }
        }

        /// <summary>
        /// Propriété des functions séléctionnées
        /// partie affichage
        /// </summary>
        public IList<JCCRACFunctionName> SelectedFunctions
        {
            get { return m_SelectedFunctions; }
            set
            {
                // Reference comparison: assigning the same list instance does nothing, while
                // another instance with equal contents still rebuilds the collection and notifies.
                if (m_SelectedFunctions != value)
                {
                    if (m_SelectedFunctions != null)
                    {
                        // Detaching from the old collection stops its item edits from raising
                        // SelectedFunctions here once it has been replaced.
                        m_SelectedFunctions.CollectionItemModified -= m_SelectedFunctions_CollectionItemModified;
                    }

                    // The stored object is always a new ObservableItemCollection, never the list
                    // passed in, and a null value yields an empty collection rather than null.
                    m_SelectedFunctions = value != null ? new ObservableItemCollection<JCCRACFunctionName>(value) : new ObservableItemCollection<JCCRACFunctionName>();

                    if (m_SelectedFunctions != null)
                    {
                        // Forwards item-level edits in the new collection as a SelectedFunctions
                        // change.
                        m_SelectedFunctions.CollectionItemModified += m_SelectedFunctions_CollectionItemModified;
                    }

                    NotifyPropertyChanged("SelectedFunctions");
                }
            }
        }

        private void m_SelectedFunctions_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            NotifyPropertyChanged("SelectedFunctions");
        }

        /// <summary>
        /// Liste des functions pour le webservice..ça va etre encodé en code
        /// </summary>
        public List<string> Functions
        {
            get { return m_Functions; }
            set
            {
                // Only a different list reference notifies; adding to the current list in place
                // raises nothing.
                if (m_Functions != value)
                {
                    m_Functions = value;
                    NotifyPropertyChanged("Functions");
                }
            }
        }

        /// <summary>
        /// Read by REQNewEntity.AllFunctions, which concatenates its entries; nothing in this class
        /// fills it.
        /// </summary>
        public List<string> JEFunctions { get; set; }

        public DateTime? EffectiveDate { get; set; }

        public string OtherDescription { get; set; }

        public Boolean REQExclude
        {
            get { return m_REQExclude; }
            set
            {
                if (m_REQExclude != value)
                {
                    m_REQExclude = value;
                    NotifyPropertyChanged("REQExclude");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Walks SelectedFunctions in order and keeps the first occurrence of each Name, e.g. picks
        /// AD, AU, AD give ["AD", "AU"]. A null selection gives an empty list. The new list always
        /// differs by reference, so the Functions setter always notifies.
        /// </summary>
        public void UpdateFunctionsBeforeSendingToSYRANOR()
        {
            var temp = new List<string>();

            if (SelectedFunctions != null)
            {
                foreach (var funct in SelectedFunctions)
                {
                    if (temp.Any(x => x == funct.Name))
                    {
                        continue;
                    }
                    temp.Add(funct.Name);
                }
            }

            Functions = temp;
        }

        #endregion
    }
}
