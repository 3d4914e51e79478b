/*
 * Records per-attribute changes of a tracked object while tracking is running, keyed by an enum
 * attribute in a concurrent dictionary. Changes gives a read-only view of them, and Clear resets
 * both the base tracker and the recorded changes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace OBVATO.Core.DataObjects
{
    /// <summary>Changes tracker</summary>
    public class BOChangeTracker : ChangeTracker
    {
        ConcurrentDictionary<Enum, Change> m_Changes = new ConcurrentDictionary<Enum, Change>();

        /// <summary> Constructor </summary>
        public BOChangeTracker(INotifyPropertyChanged trackedObject) : base(trackedObject) {}

        public override IReadOnlyDictionary<Enum, Change> Changes
        {
            get
            {
                // The wrapper is a live view over the concurrent dictionary, not a copy, so later
                // AddChange calls show through it.
                return new ReadOnlyDictionary<Enum, Change>(m_Changes);
            }
        }

        /// <summary>
        /// The first change of an attribute stores value as the old value. Later changes keep that
        /// first old value and replace only New. Example: A to B, then B to C, leaves Change(A, C).
        /// Nothing is recorded while IsRunning() is false.
        /// </summary>
        public void AddChange(Enum attribute, object value, object newValue)
        {
            if (IsRunning())
            {
                m_Changes.AddOrUpdate(attribute, (k) =>
                {
                    return new Change(value, newValue);
                }, (k, o) =>
                {
                    o.New = newValue;
                    return o;
                });
            }
        }

        public override void Clear()
        {
            base.Clear();
            m_Changes.Clear();
        }
    }
}
