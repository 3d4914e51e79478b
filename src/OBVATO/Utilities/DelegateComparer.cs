/*
 * Wraps one comparison delegate in both the generic and the non-generic comparer interfaces, so
 * one lambda can drive APIs that expect either; both Compare overloads call the same delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace OBVATO.Utilities
{
    public class DelegateComparer<T> : IComparer, IComparer<T>
    {
        public delegate int CompareMethod( T x, T y );

        public DelegateComparer( CompareMethod comparer )
        {
            m_Comparer = comparer;
        }

        public int Compare( T x, T y )
        {
            return m_Comparer( x, y );
        }

        /// <summary>
        /// Obsolete call to Compare(T x, T y)
        /// </summary>
        public int Compare( object x, object y )
        {
            // Both arguments are cast to T, so they must be T, or null when T is a reference type.
            return m_Comparer( ( T )x, ( T ) y );
        }

        private CompareMethod m_Comparer;
    }
}
