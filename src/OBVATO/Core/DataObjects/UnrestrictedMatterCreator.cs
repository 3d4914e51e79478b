using OBVATO.Core.DataAccess;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Builds a matter as MatterCreator does, but read in the unrestricted context of the given
    /// context, so that the current user's permissions do not hide it.
    /// </summary>
    public class UnrestrictedMatterCreator : Singleton<UnrestrictedMatterCreator>, IBusinessObjectCreator<Matter>, IBusinessObjectCreator
    {
        public Matter Create(int id, Context context)
        {
            return Singleton<MatterCreator>.Instance.Create(id, PermissionManager.Instance.GetUnrestrictedContext(context));
        }

        public Matter Create(JCAttributeCollection attributes, Context context)
        {
            return Singleton<MatterCreator>.Instance.Create(attributes, PermissionManager.Instance.GetUnrestrictedContext(context));
        }

        BusinessObject IBusinessObjectCreator.Create(int id, Context context)
        {
            return Create(id, context);
        }

        BusinessObject IBusinessObjectCreator.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
