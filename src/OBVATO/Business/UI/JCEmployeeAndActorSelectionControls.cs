/*
 * Lets a user find an employee or an actor from search text and open the current actor for
 * editing. Each of the two subclasses of JCBusinessObjectSelectionControl overrides two methods:
 * GetBusinessObjectId turns search text into an id, and EditBusinessObject edits the current
 * BusinessObjectId and then reassigns it. Their dependency properties are read at lookup time, so
 * a value changed between searches is used on the next one.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.UI;
using System.Timers ;
using System.Windows ;
using System.Windows.Controls ;

namespace OBVATO.Business.UI
{
    public class JCEmployeeSelectionControl : JCBusinessObjectSelectionControl 
    {
        public JCEmployeeSelectionControl()
        {
        }

        #region Properties

        public static readonly DependencyProperty ViewTypeProperty = DependencyProperty.Register(nameof(ViewType), typeof(OBVATO.Core.BusinessTools.EmployeeViewType), typeof(JCEmployeeSelectionControl)
            , new FrameworkPropertyMetadata(null));
        public OBVATO.Core.BusinessTools.EmployeeViewType ViewType
        {
            get { return (OBVATO.Core.BusinessTools.EmployeeViewType)GetValue(ViewTypeProperty) ; }
            set { SetValue(ViewTypeProperty, value) ; }
        }

        /// <summary>
        /// Defaults to true. It decides whether GetBusinessObjectId returns the searched id as it
        /// is or the Id of the employee loaded for it, and whether EditBusinessObject does
        /// anything.
        /// </summary>
        public static readonly DependencyProperty ReturnActorIdProperty = DependencyProperty.Register(nameof(ReturnActorId), typeof(bool), typeof(JCEmployeeSelectionControl)
            , new FrameworkPropertyMetadata(true));
        public bool ReturnActorId
        {
            get { return (bool)GetValue(ReturnActorIdProperty) ; }
            set { SetValue(ReturnActorIdProperty, value) ; }
        }

        #endregion

        /// <summary>
        /// Returns true with id set on a hit, else false with id 0; with ReturnActorId true, a
        /// search result of 42 comes back as 42 without loading anything.
        /// </summary>
        protected override bool GetBusinessObjectId(string searchTxt, out int id, bool returnSingleResult)
        {
            int? emplId = EmployeeHelper.SelectEmployeeFromTimeSheet(searchTxt, ViewType, Context, returnSingleResult);
            if (emplId != null)
            {
                if (ReturnActorId)
                {
                    id = emplId.Value;
                    return true;
                }

                // If no employee loads for the found id, control falls through to the failure path
                // below.
                var oEmpl = OBVATO.Core.BusinessTools.BTEmployee.GetEmployee(emplId.Value, Context, true);
                if (oEmpl != null)
                {
                    id = oEmpl.Id;
                    return true;
                }
            }
            id = 0;
            return false;
        }

        protected override void EditBusinessObject()
        {
            int actorId = BusinessObjectId ?? 0;
            // When ReturnActorId is false, nothing is edited; otherwise a null BusinessObjectId is
            // passed to EditActor as 0.
            if (ReturnActorId)
            {
                ActorHelper.EditActor(BusinessObjectId ?? 0, Context);
                // Setting 0 before restoring the saved id makes the last assignment a change of
                // value, so code that reacts only to changes of BusinessObjectId sees the edited
                // data.
                BusinessObjectId = 0;
                BusinessObjectId = actorId;
            }
        }
    }

    public class JCActorSelectionControl : JCBusinessObjectSelectionControl
    {
        #region Properties

        public static readonly DependencyProperty ActorTypeProperty = DependencyProperty.Register(nameof(ActorType), typeof(OBVATO.Core.DataObjects.ActorType?), typeof(JCActorSelectionControl),
            new FrameworkPropertyMetadata(null));
        public OBVATO.Core.DataObjects.ActorType? ActorType
        {
            get { return (OBVATO.Core.DataObjects.ActorType?)GetValue(ActorTypeProperty) ; }
            set { SetValue(ActorTypeProperty, value) ; }
        }

        public static readonly DependencyProperty SelectedFiltersProperty = DependencyProperty.Register(nameof(SelectedFilters), typeof(string), typeof(JCActorSelectionControl),
            new FrameworkPropertyMetadata(null));
        public string SelectedFilters
        {
            get { return (string)GetValue(SelectedFiltersProperty) ; }
            set { SetValue(SelectedFiltersProperty, value) ; }
        }

        #endregion

        protected override bool GetBusinessObjectId(string searchTxt, out int id, bool returnSingleResult)
        {
            // ActorType and SelectedFilters, both null by default, go to the lookup unchanged; a
            // null result yields false with id 0.
            var oActor = ActorHelper.LookForSimilarActor(Context, searchTxt, ActorType, SelectedFilters, returnSingleResult);
            if (oActor != null)
            {
                id = oActor.Id;
                return true;
            }

            id = 0;
            return false;
        }

        protected override void EditBusinessObject()
        {
            int actorId = BusinessObjectId ?? 0;
            ActorHelper.EditActor(BusinessObjectId ?? 0, Context);
            // This is the same reset as in the employee control, done here without any condition.
            BusinessObjectId = 0;
            BusinessObjectId = actorId;
        }
    }
}
