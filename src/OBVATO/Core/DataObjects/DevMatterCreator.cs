using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Builds DevMatter instances for MatterCreator when the attributes carry this class's type id
    /// (type system id 12).
    /// </summary>
    public class DevMatterCreator : IDerivedBusinessObjectCreator<Matter>, IRegister
    {
        public Matter Create(JCAttributeCollection attributes, Context context)
        {
            return new DevMatter(attributes, context);
        }

        public void Register()
        {
            Singleton<MatterCreator>.Instance.DerivedCreators.Add(this);
            ClassIds.RegisterParent(typeof(DevMatter), typeof(Matter));
        }

        public bool CanCreate(JCAttributeCollection attributes)
        {
            return Equals(attributes[MatterAttributes.Type], ClassIds.Get(typeof(DevMatter)));
        }
    }
}
