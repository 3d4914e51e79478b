using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The dependencies of one form: which of its group's combinations of classification items the
    /// form answers. Saving writes the chosen ones as the form's own dependencies.
    /// </summary>
    public class FormDependencyFormModel : FormDependencyModel
    {
        private FormDependencyCollection m_GroupDependencies;

        public FormDependencyFormModel(FormGroup formGroup, Form form)
            : base(formGroup)
        {
            Form = form;
        }

        public Form Form { get; private set; }

        public void LoadFormDependencyCollection()
        {
            m_GroupDependencies = LoadGroupDependencies();
            FormDependencyCollection formDependencies = Form.FormDependencies;
            FillSelections(m_GroupDependencies, x => formDependencies.Any(y => SameItems(y.ClassificationItemIds, x.ClassificationItemIds)));
        }

        /// <summary>
        /// The form's dependencies become the chosen combinations: the others are removed, the new
        /// ones added with the texts and quantity of the group's combination.
        /// </summary>
        public Status Save()
        {
            if (m_GroupDependencies == null)
                return Status.Success;

            FormDependencyCollection formDependencies = Form.FormDependencies;
            foreach (FormDependency dependency in formDependencies.ToList())
            {
                if (!GetSelections().Any(x => SameItems(x.Values, dependency.ClassificationItemIds)))
                    formDependencies.Remove(dependency);
            }

            foreach (FormDependencySelectionModel selection in GetSelections())
            {
                if (formDependencies.Any(x => SameItems(x.ClassificationItemIds, selection.Values)))
                    continue;

                FormDependency groupDependency = m_GroupDependencies.First(x => SameItems(x.ClassificationItemIds, selection.Values));
                FormDependency dependency = new FormDependency(Context);
                dependency.ObjectClassId = Form.ClassId;
                dependency.ObjectId = Form.Id;
                dependency.FormGroupId = FormGroup.Id;
                dependency.ClassificationItemIds = selection.Values;
                dependency.ClassificationItemTextIds = groupDependency.ClassificationItemTextIds;
                dependency.Quantity = groupDependency.Quantity;
                formDependencies.Add(dependency);
            }
            return formDependencies.Save();
        }
    }
}
