using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Builds ClientMatter instances for MatterCreator when the attributes carry this class's type id
    /// (type system id 23).
    /// </summary>
    public class ClientMatterCreator : IDerivedBusinessObjectCreator<Matter>, IRegister
    {
        public Matter Create(JCAttributeCollection attributes, Context context)
        {
            return new ClientMatter(attributes, context);
        }

        public void Register()
        {
            Singleton<MatterCreator>.Instance.DerivedCreators.Add(this);
            ClassIds.RegisterParent(typeof(ClientMatter), typeof(Matter));
        }

        public bool CanCreate(JCAttributeCollection attributes)
        {
            return Equals(attributes[MatterAttributes.Type], ClassIds.Get(typeof(ClientMatter)));
        }
    }
}
