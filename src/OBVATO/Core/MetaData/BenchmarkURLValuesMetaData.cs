/*
 * Keeps an ordered list of string key/value pairs as metadata and registers a factory that builds
 * empty instances. The getter creates the list on first read, so callers never receive null.
 */
using System.Collections.Generic;

namespace OBVATO.Core.MetaData
{
    public class BenchmarkURLValues : BaseMetaData
    {
	    private List<KeyValuePair<string, string>> m_URLValues;
        public List<KeyValuePair<string, string>> URLValues
	    {
		    get
		    {
                // If the list is set to null, the next read creates a new empty list without
                // raising a property change.
                if (m_URLValues == null)
                {
                    m_URLValues = new List<KeyValuePair<string, string>>();
                }
                return m_URLValues;
		    }
		    set
		    {
                // Only the list reference is compared, so assigning a different list raises
                // URLValues even if its contents are equal. Adding or removing pairs in the
                // current list raises nothing.
                if (value != m_URLValues)
			    {
				    m_URLValues = value;
				    NotifyPropertyChanged("URLValues");
			    }
		    }
	    }

    }

    public class BenchmarkURLValuesFactory : MetaDataFactoryRegister<BenchmarkURLValues>
    {
        public BenchmarkURLValuesFactory()
            : base(() => new BenchmarkURLValues())
        {
        }
    }
}
