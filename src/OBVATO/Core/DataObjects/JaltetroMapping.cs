/*
 * Holds one mapping row: which object, given by ObjectClassId and ObjectId, keeps its documents
 * under which Path, with a display Name. Every property reads and writes straight through the
 * attribute collection, and storage goes through a DAJaltetroMapping on the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The directory of the file system where the documents of an object (its class and id) are
    /// kept.
    /// </summary>
    public class JaltetroMapping : BusinessObject
    {
        public JaltetroMapping(Context context = null) : base(context)
        {
        }

        public JaltetroMapping(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public JaltetroMapping(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAJaltetroMapping(Context.Storage);
        }

        public override string ToString()
        {
            // A mapping without a path shows as an empty string, never as null.
            return Path ?? string.Empty;
        }

        public int ObjectClassId
        {
            // Convert.ToInt32 turns a null value into 0, so an unset class or object id reads as 0
            // instead of throwing.
            get { return Convert.ToInt32(Attributes[JaltetroMappingAttributes.ObjectClassId]); }
            set { SetAttribute(JaltetroMappingAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[JaltetroMappingAttributes.ObjectId]); }
            set { SetAttribute(JaltetroMappingAttributes.ObjectId, value); }
        }

        public string Path
        {
            // The as cast yields null for a missing or non-string value, so callers must allow for
            // a null path.
            get { return Attributes[JaltetroMappingAttributes.Path] as string; }
            set { SetAttribute(JaltetroMappingAttributes.Path, value); }
        }

        /// <summary>
        /// The name shown for the mapped folder.
        /// </summary>
        public string Name
        {
            get { return Attributes[JaltetroMappingAttributes.Name] as string; }
            set { SetAttribute(JaltetroMappingAttributes.Name, value); }
        }
    }
}
