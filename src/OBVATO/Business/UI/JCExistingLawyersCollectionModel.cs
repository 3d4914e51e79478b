/*
 * Shows a read-only grid of Lawyer records with last name, first name, email and activity sector
 * columns, gender and role filters, and one toolbar item, a JCExistingLawyersSearchModel that is
 * given this model so it can replace the Collection with web-service results. AttachCollection
 * adds an ascending last-name sort each time the view is attached. The preview pane reuses one
 * cached control and swaps the selected lawyer into its data model. Opening a selected lawyer
 * closes the hosting container with true.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.LawyerInfoWebAccess;
using OBVATO.Core.UI;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Collection of existing lawyers.
    /// </summary>
    public class JCExistingLawyersCollectionModel : JCCollectionView
    {
        /// <summary>
        /// Cached preview control, created on the first Lawyer selection and kept afterwards, so
        /// later selections only change its data model.
        /// </summary>
        protected JCCoreControl m_ExistingLawyerControl;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="collection">Set of existing lawyers</param>
        public JCExistingLawyersCollectionModel(System.Collections.ObjectModel.ObservableCollection<Lawyer> collection)
            : base(collection, null, null, false)
        {
            // ModelUniqueTag is the prefix of every column UniqueTag below, so changing it changes
            // all four column tags.
            ModelUniqueTag = "JCExistingLawyersCollectionModel";

            //===========================================================
            // Columns Definition
            //===========================================================
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorLastName, "LastName")
            {
                Width = 200,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = ModelUniqueTag + ".LastName"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorFirstName, "FirstName")
            {
                Width = 200,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = ModelUniqueTag + ".FirstName"
            });
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.EmailTitle, "Email")
            {
                Width = 200,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = ModelUniqueTag + ".Email"
            });
            // The sector column is displayed through JCLawyerSectionConverter and also sorted
            // through a JCLawyerSectionConverter instance, not by the raw Section value.
            ColumnDefinitions.Add(new JCTextColumnDefinition(ModelStrings.ActorActivitySectors, "Section", true, true, new JCLawyerSectionConverter(), null)
            {
                Converter = new JCLawyerSectionConverter(),
                SortConverter = new JCLawyerSectionConverter(),
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = ModelUniqueTag + ".Section"
            });

            //===========================================================
            // Custom Filters Definition
            //===========================================================
            this.InitializeCustomFilters(typeof(Lawyer));
            // Sex "M" maps to the male label and any other value, null included, maps to the
            // female label; items that are not Lawyer give an empty string.
            this.CustomFilters.Add(new JCDelegateFilter(CoreStrings.ActorGenderFilterName, x => x is Lawyer ? (x as Lawyer).Sex == "M" ? UIStrings.GenderMale : UIStrings.GenderFemale : string.Empty));
            // The roles filter takes the list built by GetRolesFunc, so a lawyer can appear under
            // several role values or under none.
            this.CustomFilters.Add(new JCDelegateFilter("Roles", x => GetRolesFunc(x.CastTo<Lawyer>())));

            // Both base toolbars are emptied first, so the search model added next is the only
            // toolbar entry.
            RightToolbarItems.Clear();
            LeftToolbarItems.Clear();

            RightToolbarItems.Add(new JCExistingLawyersSearchModel(this));
        }

        /// <summary>
        /// Sort connected to CollectionView
        /// </summary>
        public override void AttachCollection()
        {
            // The base call runs first because it sets up CollectionView; the null check covers
            // the case where it did not create one.
            base.AttachCollection();
            if (CollectionView != null)
            {
                // This sort is added on each attach; the search model clears SortDescriptions
                // before adding its own so that sorts do not accumulate there.
                CollectionView.SortDescriptions.Add(new SortDescription("LastName", ListSortDirection.Ascending));
            }
        }

        /// <summary>
        /// Opening selected lawyer
        /// </summary>
        /// <param name="parameter">parameter</param>
        protected override void ExecuteOpenItem(object parameter)
        {
            // Only a selected Lawyer closes the container, and it closes with true; with no
            // selection or another item type nothing happens.
            if (SelectedItem != null && SelectedItem is Lawyer)
            {
                ContainerManager.CloseContainer(true);
            }
        }

        /// <summary>
        /// Get id on existing laywer
        /// </summary>
        /// <param name="item">object</param>
        /// <returns>id</returns>
        protected override object GetId(object item)
        {
            // Direct cast, so an item that is not a Lawyer throws InvalidCastException.
            return ((Lawyer)item).Id;
        }

        /// <summary>
        /// Linke the preview (right window)
        /// </summary>
        public override FrameworkElement SelectedItemPreviewControl
        {
            get
            {
                if (SelectedItem is Lawyer)
                {
                    m_ExistingLawyerControl = m_ExistingLawyerControl ?? new JCExistingLawyerPreviewControl();
                    // An existing JCExistingLawyerModel is reused by replacing its Data; any other
                    // DataContext, or none, is replaced by a new model.
                    if (m_ExistingLawyerControl.DataContext != null && m_ExistingLawyerControl.DataContext is JCExistingLawyerModel)
                    {
                        (m_ExistingLawyerControl.DataContext as JCExistingLawyerModel).Data = SelectedItem as Lawyer;
                    }
                    else
                    {
                        m_ExistingLawyerControl.DataContext = new JCExistingLawyerModel(SelectedItem as Lawyer);
                    }
                    m_SelectedItemPreviewControl = m_ExistingLawyerControl;
                }
                else
                {
                    // A non-Lawyer selection clears the preview but keeps the cached control for
                    // later.
                    m_SelectedItemPreviewControl = null;
                }

                return m_SelectedItemPreviewControl;
            }
        }

        /// <summary>
        /// Get Roles
        /// </summary>
        /// <param name="lawyer"></param>
        /// <returns>List of roles</returns>
        private List<string> GetRolesFunc(Lawyer lawyer)
        {
            // Roles are added in fixed order, civil, family, small-claim; a null lawyer gives an
            // empty list, never null. Example: a civil and small-claim mediator yields
            // [CivilMediator, SmallClaimMediator].
            List<string> roles = new List<string>();
            if (lawyer is null)
            {
                return roles;
            }

            if (lawyer.IsCivilMediator)
            {
                roles.Add(ModelStrings.CivilMediator);
            }
            if (lawyer.IsFamilyMediator)
            {
                roles.Add(ModelStrings.FamilyMediator);
            }
            if (lawyer.IsSmallClaimMediator)
            {
                roles.Add(ModelStrings.SmallClaimMediator);
            }

            return roles;
        }
    }
}
