using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Builds FormMatter instances for MatterCreator when the attributes carry this class's type id
    /// (types 16, 17 and 19).
    /// </summary>
    public class FormMatterCreator : IDerivedBusinessObjectCreator<Matter>, IRegister
    {
        public Matter Create(JCAttributeCollection attributes, Context context)
        {
            return new FormMatter(attributes, context);
        }

        public void Register()
        {
            Singleton<MatterCreator>.Instance.DerivedCreators.Add(this);
            ClassIds.RegisterParent(typeof(FormMatter), typeof(Matter));
        }

        public bool CanCreate(JCAttributeCollection attributes)
        {
            return Equals(attributes[MatterAttributes.Type], ClassIds.Get(typeof(FormMatter)));
        }
    }
}
