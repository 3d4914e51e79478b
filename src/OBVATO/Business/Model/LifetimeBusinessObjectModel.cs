/*
 * Base model for data objects that have a start and an end date. It exposes both dates as bindable
 * nullable values and forwards liveness checks to the wrapped LifetimeBusinessObject. The object
 * reference is stored in its own field by the constructor, and every member here reads that field
 * instead of Data.
 */
using System;
using OBVATO.Core;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class LifetimeBusinessObjectModel : BusinessObjectModel, ILifetimeObject
    {
        private LifetimeBusinessObject m_lifetimeBusinessObject;

        #region construvtors

        public LifetimeBusinessObjectModel(LifetimeBusinessObject lifetimeBusinessObject) : base(lifetimeBusinessObject)
        {
            // Only checked in debug builds; in other builds a null object leads to a
            // NullReferenceException on the first member access.
            System.Diagnostics.Debug.Assert(lifetimeBusinessObject != null, "lifetimeBusinessObject mustn't be null");
            m_lifetimeBusinessObject = lifetimeBusinessObject;
        }

        #endregion

        #region Methods

        public bool IsAlive(DateTime? dateTime = null)
        {
            // A missing date means the current local time.
            if (dateTime == null)
            {
                dateTime = DateTime.Now;
            }
            return m_lifetimeBusinessObject.IsAlive(dateTime.HasValue ? dateTime.Value : DateTime.Now);
        }

        public DateTime? Start
        {
            get { return m_lifetimeBusinessObject.Start; }
            set
            {
                // Nullable comparison, so setting null when the value is already null raises no
                // notification.
                if (m_lifetimeBusinessObject.Start != value)
                {
                    m_lifetimeBusinessObject.Start = value;
                    NotifyPropertyChanged("Start");
                }
            }
        }

        public DateTime? End
        {
            get { return m_lifetimeBusinessObject.End; }
            set
            {
                if (m_lifetimeBusinessObject.End != value)
                {
                    m_lifetimeBusinessObject.End = value;
                    NotifyPropertyChanged("End");
                }
            }
        }

        #endregion
    }
}
