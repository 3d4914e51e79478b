/*
 * Shows a model's colleagues as a WPF collection view grouped by employee. It adds two lists: one
 * active entry per employee, and a cached list of selectable colleague roles. AttachCollection
 * sets the grouping and subscribes to the model's Changed event, which re-announces
 * DistinctColleagueCollection; DetachCollection removes that handler, so the two calls go in
 * pairs. New entries are built either from an existing item's employee id or from an employee
 * search dialog, and take the next rank from the model.
 */
namespace OBVATO.Business.UI
{
    using OBVATO.Business.Model;
    using OBVATO.Classes;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Filter;
    using OBVATO.Core.UI;
    using OBVATO.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Data;

    public class ColleagueCollectionView : LifetimeModelCollectionView
    {
        /// <summary>
        /// Filled on the first read of ColleagueRoles; once set, even to an empty list, it is not
        /// reloaded for the life of the view.
        /// </summary>
        List<ClassificationItem> m_ColleagueRoles;
        public ColleagueCollectionView(ColleagueCollectionModel colleagues, Context context = null, JCContainerManager containerManager = null)
            : base(colleagues, context, containerManager)
        {
        }

        public List<ColleagueCollectionItemModel> DistinctColleagueCollection
        {
            get
            {
                // Keeps entries with no end date or an end after today, then the first remaining
                // entry per EmployeeId in collection order. For example, employee 7 with one ended
                // and one open entry yields only the open one. The list is rebuilt on every read.
                return Colleagues.Where(x => x.End == null || x.End > DateTime.Today).GroupBy(x => x.EmployeeId).Select(group => group.First()).ToList();
            }
        }

        public List<ClassificationItem> ColleagueRoles
        {
            get
            {
                if (m_ColleagueRoles == null)
                {
                    m_ColleagueRoles = new List<ClassificationItem>();
                    ClassificationDef def = new ClassificationDef(Context);
                    // Loads the classification definition whose system id is the colleague role
                    // system.
                    def.Load(new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId,
                                                        ClassificationSystemIds.ColleagueRole, Criterion.Operators.EQUAL));
                    if (def.Items.Count > 0)
                    {
                        // Flattens the item tree, keeps only selectable items and sorts them by
                        // PathValue.
                        m_ColleagueRoles.AddRange(def.Items
                            .GetFlatDictionaryItems().Select(x => x.Value).Where(x => x.IsSelectable)
                            .OrderBy(x => x.PathValue));
                    }
                }

                // Returns a new list on each read, so callers cannot change the cache.
                return m_ColleagueRoles.ToList();

            }
        }

        protected override object GetId(object item)
        {
            return ((ColleagueCollectionItemModel)item).Id;
        }

        public override void AttachCollection()
        {
            // The base call comes first because it is what makes CollectionView available for
            // grouping.
            base.AttachCollection();

            if (CollectionView != null)
            {
                // DeferRefresh merges the clear and the add into a single refresh when the using
                // block ends.
                using (CollectionView.DeferRefresh())
                {
                    CollectionView.GroupDescriptions.Clear();
                    CollectionView.GroupDescriptions.Add(new PropertyGroupDescription("EmployeeId"));
                }
            }

            if (Colleagues != null)
            {
                Colleagues.Changed += Colleagues_Changed;
            }
        }

        public override void DetachCollection()
        {
            base.DetachCollection();

            if (Colleagues != null)
            {
                Colleagues.Changed -= Colleagues_Changed;
            }
        }

        protected override object CreateNewItem(object parameter)
        {
            Employee employee = null;
            // A null parameter, or any parameter that is not an item model, opens the employee
            // search dialog. An item model whose EmployeeId is zero or less leaves employee null,
            // so the method returns null.
            if (parameter != null && parameter is ColleagueCollectionItemModel)
            {
                int employeeId = ((ColleagueCollectionItemModel)parameter).EmployeeId;
                if (employeeId > 0)
                {
                    employee = Singleton<EmployeeCreator>.Instance.Create(employeeId, Context);
                }
            }
            else
            {
                EmployeeReportView browser = new EmployeeReportView(null, Context);
                browser.InitializeFind();
                if (browser.ShowDialog() == true && browser.SelectedItem != null)
                {
                    employee = browser.GetSelectedEmployee();
                }
            }

            if (employee != null)
            {
                // The rank comes from the model's NextRank, and the new colleague is tied to the
                // collection's Parent.
                int rank = Colleagues.NextRank();
                return new ColleagueCollectionItemModel(new Colleague(employee, this.Colleagues.Parent, Context) { Rank = rank });
            }

            return null;
        }

        protected override void ExecuteOpenItem(object parameter)
        {
            // If the view was opened for selection, opening an item closes the container with a
            // true result instead of editing the employee.
            if (!CloseOnSelect)
            {
                ColleagueCollectionItemModel collItem = parameter as ColleagueCollectionItemModel;
                if (collItem != null)
                {
                    EmployeeHelper.EditEmployee(collItem.EmployeeId, Context);
                }
            }
            else
            {
                ContainerManager.CloseContainer(true);
            }
        }

        protected override bool CanExecuteRemoveItem(object parameter)
        {
            return parameter != null;
        }

        protected ColleagueCollectionModel Colleagues
        {
            get
            {
                // Null when Collection is not a ColleagueCollectionModel, which is why Attach and
                // Detach check it.
                return Collection as ColleagueCollectionModel;
            }
        }

        private void Colleagues_Changed(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged("DistinctColleagueCollection");
        }
    }
}
