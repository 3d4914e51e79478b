/*
 * Links one GLPosting to one GLConciliation and records whether, and when, it was checked off.
 * Each link is held twice: as an id attribute and as a lazy reference built in Initialize and
 * loaded through the shared creator. Setting an id resets its reference and raises a change for
 * the reference property, so the next read loads the object that matches the new id.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A posting of a reconciliation: checked (Concilied) on the date it was found on the
    /// statement.
    /// </summary>
    public class GLConciliationPosting : BusinessObject
    {
        private LazyBusinessObject<GLConciliation> m_ConciliationRef;
        private LazyBusinessObject<GLPosting> m_PostingRef;

        public GLConciliationPosting(Context context = null) : base(context)
        {
        }

        public GLConciliationPosting(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public GLConciliationPosting(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Each reference reads its id from the attribute named here, which is the same
            // attribute the id property writes, so id and reference stay on one value.
            m_ConciliationRef = new LazyBusinessObject<GLConciliation>(Singleton<GLConciliationCreator>.Instance, this, GLConciliationPostingAttributes.ConciliationId, false, Context);
            m_PostingRef = new LazyBusinessObject<GLPosting>(Singleton<GLPostingCreator>.Instance, this, GLConciliationPostingAttributes.PostingId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAGLConciliationPosting(Context.Storage);
        }

        public int ConciliationId
        {
            // A null attribute converts to 0, the value the id has before it is set; PostingId
            // reads the same way.
            get { return Convert.ToInt32(Attributes[GLConciliationPostingAttributes.ConciliationId]); }
            set
            {
                // The reset and the notice happen only when SetAttribute returns true; otherwise
                // the already loaded conciliation is kept.
                if (SetAttribute(GLConciliationPostingAttributes.ConciliationId, value))
                {
                    m_ConciliationRef.Reset();
                    NotifyPropertyChanged(nameof(ConciliationRef));
                }
            }
        }

        public GLConciliation ConciliationRef
        {
            get { return m_ConciliationRef.Value; }
            set { SetObjectProperty(nameof(ConciliationRef), m_ConciliationRef, value); }
        }

        public int PostingId
        {
            get { return Convert.ToInt32(Attributes[GLConciliationPostingAttributes.PostingId]); }
            set
            {
                // Same rule as ConciliationId: only when SetAttribute returns true is the posting
                // reference dropped and reloaded on next read.
                if (SetAttribute(GLConciliationPostingAttributes.PostingId, value))
                {
                    m_PostingRef.Reset();
                    NotifyPropertyChanged(nameof(PostingRef));
                }
            }
        }

        public GLPosting PostingRef
        {
            get { return m_PostingRef.Value; }
            set { SetObjectProperty(nameof(PostingRef), m_PostingRef, value); }
        }

        public bool Concilied
        {
            // Convert.ToBoolean turns an unset (null) attribute into false.
            get { return Convert.ToBoolean(Attributes[GLConciliationPostingAttributes.Concilied]); }
            set { SetAttribute(GLConciliationPostingAttributes.Concilied, value); }
        }

        public DateTime? ConciliedDate
        {
            // Null when unset or when the stored value is not a DateTime.
            get { return Attributes[GLConciliationPostingAttributes.ConciliedDate] as DateTime?; }
            set { SetNullableAttribute(GLConciliationPostingAttributes.ConciliedDate, value); }
        }
    }
}
