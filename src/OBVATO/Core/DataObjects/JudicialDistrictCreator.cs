/*
 * Builds JudicialDistrict objects through the shared singleton, as IBusinessObjectCreator asks,
 * either reading one by id or wrapping attributes already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JudicialDistrictCreator : Singleton<JudicialDistrictCreator>, IBusinessObjectCreator<JudicialDistrict>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public JudicialDistrict Create(int id, Context context)
        {
            JudicialDistrict item = new JudicialDistrict(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public JudicialDistrict Create(JCAttributeCollection attributes, Context context)
        {
            // Unlike the id overload, no Load is called here, so nothing is read and no status is
            // checked.
            return new JudicialDistrict(attributes, context);
        }
    }
}
