using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Builds EmployeeMatter instances for MatterCreator when the attributes carry this class's type id
    /// (type system id 18).
    /// </summary>
    public class EmployeeMatterCreator : IDerivedBusinessObjectCreator<Matter>, IRegister
    {
        public Matter Create(JCAttributeCollection attributes, Context context)
        {
            return new EmployeeMatter(attributes, context);
        }

        public void Register()
        {
            Singleton<MatterCreator>.Instance.DerivedCreators.Add(this);
            ClassIds.RegisterParent(typeof(EmployeeMatter), typeof(Matter));
        }

        public bool CanCreate(JCAttributeCollection attributes)
        {
            return Equals(attributes[MatterAttributes.Type], ClassIds.Get(typeof(EmployeeMatter)));
        }
    }
}
