/*
 * Creates CorporateBookMatter objects for the matter factory. Register adds this creator to
 * MatterCreator's derived creators and records CorporateBookMatter as a child class of Matter.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class CorporateBookMatterCreator : IDerivedBusinessObjectCreator<Matter>, IRegister
    {
        public Matter Create(JCAttributeCollection attributes, Context context)
		{
			return new CorporateBookMatter(attributes, context);
		}

		public void Register()
		{
			Singleton<MatterCreator>.Instance.DerivedCreators.Add(this);
			ClassIds.RegisterParent(typeof(CorporateBookMatter), typeof(Matter));
		}

        public bool CanCreate(JCAttributeCollection attributes)
        {
            // Equals on objects compares boxed values, so the type attribute must match the id
            // from ClassIds.Get in both type and value.
            if (Equals(attributes[MatterAttributes.Type], ClassIds.Get(typeof(CorporateBookMatter))))
            {
                return true;
            }
            return false;
        }
    }
}
