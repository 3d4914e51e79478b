using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// The combinations of classification items of a subject (form group) among which a new matter
    /// of the form wizard chooses; none is chosen at first.
    /// </summary>
    public class FormDependencyChosenModel : FormDependencyModel
    {
        public FormDependencyChosenModel(FormGroup formGroup)
            : base(formGroup)
        {
            FillSelections(LoadGroupDependencies(), x => false);
        }
    }
}
