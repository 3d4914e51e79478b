/*
 * Holds one value change as a pair: the value captured at construction, which stays fixed, and a
 * new value that can be replaced later.
 */
namespace OBVATO.Core.DataObjects
{
    public class Change
    {
        object m_initialVersion;
        object m_newVersion;

        public Change(object initialValue, object newValue)
        {
            m_initialVersion = initialValue;
            m_newVersion = newValue;
        }

        public object Initial { get { return m_initialVersion; } }
        public object New { get { return m_newVersion; } set { m_newVersion = value; } }
    }

}
