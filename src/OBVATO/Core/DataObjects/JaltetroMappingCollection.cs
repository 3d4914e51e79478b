/*
 * Gives the generic BusinessObjectCollection what it needs for JaltetroMapping: the
 * JaltetroMappingCreator singleton to build items and a DAJaltetroMapping on the context's storage
 * to read them. The parent constructor passes the parent, the attribute that holds its id and
 * assignParentTracker straight to the base.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroMappingCollection : BusinessObjectCollection<JaltetroMapping>
    {
        public JaltetroMappingCollection(Context context = null) : base(context)
        {
        }

        public JaltetroMappingCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<JaltetroMapping> InstanceCreator
        {
            get { return Singleton<JaltetroMappingCreator>.Instance; }
        }

        /// <summary>
        /// An item read by the collection carries its own values only.
        /// </summary>
        protected override void InitializeInstance(JaltetroMapping instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAJaltetroMapping(Context.Storage);
        }
    }
}
