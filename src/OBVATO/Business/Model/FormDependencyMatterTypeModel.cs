using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The dependencies of a subject (form group): the combinations of classification items that
    /// its forms may depend on. A combination that is no longer chosen is removed on save.
    /// </summary>
    public class FormDependencyMatterTypeModel : FormDependencyModel
    {
        public FormDependencyMatterTypeModel(FormGroup formGroup)
            : base(formGroup)
        {
        }

        /// <summary>
        /// The group's dependencies (null until LoadFormDependencyCollection).
        /// </summary>
        public FormDependencyCollection Dependencies { get; private set; }

        public void LoadFormDependencyCollection()
        {
            Dependencies = LoadGroupDependencies();
            FillSelections(Dependencies, x => true);
        }

        public Status Save()
        {
            if (Dependencies == null)
                return Status.Success;

            foreach (FormDependencySelectionModel selection in Selections.Where(x => !x.IsSelected))
            {
                FormDependency dependency = Dependencies.FirstOrDefault(x => SameItems(x.ClassificationItemIds, selection.Values));
                if (dependency != null)
                    Dependencies.Remove(dependency);
            }
            return Dependencies.Save();
        }
    }
}
