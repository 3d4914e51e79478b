/*
 * Collects document versions, either standalone or under a parent. JaltetroDocVersionCreator
 * builds each item and DAJaltetroDocVersion reads them. Items read under a JaltetroDoc get that
 * document set as their reference.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroDocVersionCollection : BusinessObjectCollection<JaltetroDocVersion>
    {
        public JaltetroDocVersionCollection(Context context = null) : base(context)
        {
        }

        public JaltetroDocVersionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<JaltetroDocVersion> InstanceCreator
        {
            get { return Singleton<JaltetroDocVersionCreator>.Instance; }
        }

        /// <summary>
        /// A version read under its document refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(JaltetroDocVersion instance)
        {
            // Under a JaltetroDoc, the parent itself is handed over through the JaltetroDocRef
            // setter. Any other parent, or none, leaves JaltetroDocRef to its lazy reference on
            // JaltetroDocId.
            if (Parent is JaltetroDoc)
                instance.JaltetroDocRef = (JaltetroDoc)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAJaltetroDocVersion(Context.Storage);
        }
    }
}
