/*
 * Shows the given persons as a read-only list with one name column, identifies rows by actor Id
 * and opens the clicked or selected person in the actor editor.
 */
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The persons whose company is the edited moral actor (BTActor.GetEmployeesFromMoralActorId),
    /// shown read-only on the company's card; opening a row edits that person.
    /// </summary>
    public class JCActorEmployeeCollectionModel : JCCollectionView
    {
        public JCActorEmployeeCollectionModel(List<PhysicalActor> employees, Context context)
            : base(employees, context)
        {
            ModelUniqueTag = "JCActorEmployeeCollectionModel";
            ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorName, "DisplayName", true)
            {
                Width = 0,
                IsReadOnly = true,
                IsSortable = true,
                UniqueTag = ModelUniqueTag + ".Name"
            });
        }

        public string Name
        {
            get { return UIStrings.Employees; }
        }

        protected override object GetId(object item)
        {
            // The cast throws InvalidCastException for any item that is not a PhysicalActor.
            return ((PhysicalActor)item).Id;
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            // A PhysicalActor passed as the command parameter wins over the selection. Any other
            // parameter falls back to SelectedItem, and with neither, nothing opens.
            PhysicalActor employee = (parameter as PhysicalActor) ?? (SelectedItem as PhysicalActor);
            if (employee != null)
            {
                ActorHelper.EditActor(employee.Id, Context);
            }
        }
    }
}
