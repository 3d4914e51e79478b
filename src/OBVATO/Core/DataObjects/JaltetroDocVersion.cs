/*
 * A stored version keeps its own file location, date, size and change comments. It refers to its
 * document through JaltetroDocId, paired with a LazyBusinessObject. Setting the id resets that
 * reference and raises JaltetroDocRef, while setting JaltetroDocRef goes through
 * SetObjectProperty. The other attributes are plain values read from Attributes and written with
 * SetAttribute. Initialize creates the lazy field, so it must run before the reference is used.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A former content of a document, kept when a new version replaces it: its file in the
    /// storage (PhysicalKey, BucketKey), its date and size, and the comments of the change.
    /// </summary>
    public class JaltetroDocVersion : BusinessObject
    {
        private LazyBusinessObject<JaltetroDoc> m_JaltetroDocRef;

        public JaltetroDocVersion(Context context = null) : base(context)
        {
        }

        public JaltetroDocVersion(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public JaltetroDocVersion(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The reference follows the JaltetroDocId attribute and builds its document with
            // JaltetroDocCreator.
            m_JaltetroDocRef = new LazyBusinessObject<JaltetroDoc>(Singleton<JaltetroDocCreator>.Instance, this, JaltetroDocVersionAttributes.JaltetroDocId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAJaltetroDocVersion(Context.Storage);
        }

        public int JaltetroDocId
        {
            get { return Convert.ToInt32(Attributes[JaltetroDocVersionAttributes.JaltetroDocId]); }
            set
            {
                // Only a real change of id drops the held document and notifies JaltetroDocRef;
                // writing the same id keeps it.
                if (SetAttribute(JaltetroDocVersionAttributes.JaltetroDocId, value))
                {
                    m_JaltetroDocRef.Reset();
                    NotifyPropertyChanged(nameof(JaltetroDocRef));
                }
            }
        }

        public JaltetroDoc JaltetroDocRef
        {
            get { return m_JaltetroDocRef.Value; }
            set { SetObjectProperty(nameof(JaltetroDocRef), m_JaltetroDocRef, value); }
        }

        public string PhysicalKey
        {
            // Both keys are plain strings, and the as cast gives null when a key is unset or is
            // not a string.
            get { return Attributes[JaltetroDocVersionAttributes.PhysicalKey] as string; }
            set { SetAttribute(JaltetroDocVersionAttributes.PhysicalKey, value); }
        }

        public string BucketKey
        {
            get { return Attributes[JaltetroDocVersionAttributes.BucketKey] as string; }
            set { SetAttribute(JaltetroDocVersionAttributes.BucketKey, value); }
        }

        /// <summary>
        /// The date of the file of that version.
        /// </summary>
        public DateTime FileTimestamp
        {
            // Convert.ToDateTime of a missing value gives DateTime.MinValue, not null, because the
            // property is not nullable.
            get { return Convert.ToDateTime(Attributes[JaltetroDocVersionAttributes.FileTimestamp]); }
            set { SetAttribute(JaltetroDocVersionAttributes.FileTimestamp, value); }
        }

        public string Comments
        {
            get { return Attributes[JaltetroDocVersionAttributes.Comments] as string; }
            set { SetAttribute(JaltetroDocVersionAttributes.Comments, value); }
        }

        public long Size
        {
            // Size is a long read with Convert.ToInt64, so sizes past the int range fit; an unset
            // size reads 0.
            get { return Convert.ToInt64(Attributes[JaltetroDocVersionAttributes.Size]); }
            set { SetAttribute(JaltetroDocVersionAttributes.Size, value); }
        }
    }
}
