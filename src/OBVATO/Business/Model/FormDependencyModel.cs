using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The form dependencies of a form group: the combinations of classification items that the
    /// group offers (its FormDependencyCollection), as selections.
    /// </summary>
    public abstract class FormDependencyModel : JCBaseModel
    {
        private readonly ObservableCollection<FormDependencySelectionModel> m_Selections = new ObservableCollection<FormDependencySelectionModel>();

        protected FormDependencyModel(FormGroup formGroup)
        {
            FormGroup = formGroup;
        }

        public FormGroup FormGroup { get; private set; }

        public Context Context
        {
            get { return FormGroup.Context; }
        }

        /// <summary>
        /// Every combination of the group, chosen or not.
        /// </summary>
        public ObservableCollection<FormDependencySelectionModel> Selections
        {
            get { return m_Selections; }
        }

        /// <summary>
        /// The chosen combinations.
        /// </summary>
        public IEnumerable<FormDependencySelectionModel> GetSelections()
        {
            return m_Selections.Where(x => x.IsSelected).ToList();
        }

        /// <summary>
        /// The dependencies of the group, loaded from the storage.
        /// </summary>
        protected FormDependencyCollection LoadGroupDependencies()
        {
            FormDependencyCollection dependencies = new FormDependencyCollection(FormGroup, Context);
            dependencies.Load();
            return dependencies;
        }

        /// <summary>
        /// Fills the selections with the combinations of the dependencies, the ones that isSelected
        /// tells chosen.
        /// </summary>
        protected void FillSelections(IEnumerable<FormDependency> dependencies, System.Func<FormDependency, bool> isSelected)
        {
            m_Selections.Clear();
            foreach (FormDependency dependency in dependencies)
                m_Selections.Add(new FormDependencySelectionModel(dependency.ClassificationItemIds, isSelected(dependency)));
        }

        /// <summary>
        /// The same classification items, in whatever order.
        /// </summary>
        protected static bool SameItems(int[] first, int[] second)
        {
            if (first == null || second == null)
                return first == second;
            return first.Length == second.Length && !first.Except(second).Any();
        }
    }
}
