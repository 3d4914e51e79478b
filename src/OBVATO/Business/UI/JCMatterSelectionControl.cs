/*
 * Provides a selection control that turns typed text into a matter id and opens the selected
 * matter for editing. Lookup goes through MatterHelper.LookForSimilarMatterNumber, filtered by
 * SupplierMatterOnly. Editing hands a new container manager to MatterHelper.EditMatter, and when
 * that container closes, the selected id is reassigned so the shown matter is reloaded.
 */
using System;
using System.Windows;

using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{

    public class JCMatterSelectionControl : JCBusinessObjectSelectionControl
    {
        public JCMatterSelectionControl() : base()
        {
        }

        /// <summary>
        /// On a match, the matter's Id is returned with true; with no match, id is 0 and the result
        /// is false.
        /// </summary>
        protected override bool GetBusinessObjectId(string searchTxt, out int id, bool returnSingleResult)
        {
            var m = OBVATO.Business.UI.MatterHelper.LookForSimilarMatterNumber(Context, searchTxt, returnSingleResult,null,SupplierMatterOnly, true);
            if (m != null)
            {
                id = m.Id;
                return true;
            }
            else
            {
                id = 0;
                return false;
            }
        }
        protected override void EditBusinessObject()
        {
            // With nothing selected, this yields 0, which is still passed to EditMatter.
            int selected_id = BusinessObjectId.GetValueOrDefault();
            var ncm = new JCContainerManager(null);
            // The weak subscription keeps the container model from holding this control alive.
            WeakEventManager<ContainerModel, EventArgs>.AddHandler(ncm.ContainerModel, "OnContainerClosed", (s, e) =>
            {
                //force to reload search matter 
                var id = BusinessObjectId;
                // Passing through 0 makes the reassignment a real change, so the reload runs even
                // when the id is the same.
                BusinessObjectId = 0;
                BusinessObjectId = id;
            });
            OBVATO.Business.UI.MatterHelper.EditMatter(selected_id, Context, ncm);
        }


        #region Dependency properties
        public bool SupplierMatterOnly
        {
            get { return (bool)GetValue(SupplierMatterOnlyProperty); }
            set { SetValue(SupplierMatterOnlyProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SupplierMatterOnly.  This enables animation, styling, binding, etc...
        /// <summary>
        /// Filter only supplier matter 
        /// </summary>
        public static readonly DependencyProperty SupplierMatterOnlyProperty =
            DependencyProperty.Register("SupplierMatterOnly", typeof(bool), typeof(JCBusinessObjectSelectionControl), new FrameworkPropertyMetadata(false) { });



        #endregion
    }
}
