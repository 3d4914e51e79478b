/*
 * Makes BusinessObjectLoggingDetail objects. One way reads a detail by id with Load and returns
 * null on any status but Success. The other wraps attributes already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class BusinessObjectLoggingDetailCreator : Singleton<BusinessObjectLoggingDetailCreator>, IBusinessObjectCreator<BusinessObjectLoggingDetail>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public BusinessObjectLoggingDetail Create(int id, Context context)
        {
            BusinessObjectLoggingDetail item = new BusinessObjectLoggingDetail(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        /// <summary>
        /// No Load happens here. The detail is built only from the given attributes.
        /// </summary>
        public BusinessObjectLoggingDetail Create(JCAttributeCollection attributes, Context context)
        {
            return new BusinessObjectLoggingDetail(attributes, context);
        }
    }
}
