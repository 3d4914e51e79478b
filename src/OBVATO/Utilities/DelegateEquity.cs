/*
 * Builds an equality comparer from an equality delegate and a hash delegate and exposes it through
 * both the generic and the non-generic interfaces. For dictionaries and sets to behave, the hash
 * delegate must return equal codes for any two values the equality delegate calls equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace OBVATO.Utilities
{
    public class DelegateEquity<T> : IEqualityComparer, IEqualityComparer<T>
    {
        public delegate bool EquityMethod(T x, T y);
        public delegate int HashMethod(T x);

        public DelegateEquity( EquityMethod comparer, HashMethod hasher )
        {
            m_Comparer = comparer;
            m_Hasher = hasher;
        }

        /// <summary>
        /// Obsolete: Use Equals( T x, T y )
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public bool Equals( object x, object y )
        {
            // The object overloads cast their arguments to T before calling the same delegates as
            // the typed overloads.
            return m_Comparer( ( T )x, ( T )y );
        }

        /// <summary>
        /// Obsolete: Use GetHashCode( T obj )
        /// </summary>
        public int GetHashCode( object obj )
        {
            return m_Hasher( ( T )obj );
        }

        public bool Equals( T x, T y )
        {
            return m_Comparer( x, y );
        }

        public int GetHashCode( T obj )
        {
            return m_Hasher( obj );
        }

        private EquityMethod m_Comparer;
        private HashMethod   m_Hasher;
    }
}
