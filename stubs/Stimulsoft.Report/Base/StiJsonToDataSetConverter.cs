// Stand-in for Stimulsoft's StiJsonToDataSetConverter (Stimulsoft reporting, not served): turns JSON of the
// form {"table": [ {row}, ... ], ...} into a DataSet, through Newtonsoft.Json's DataSet converter.
using System.Data;

namespace Stimulsoft.Base
{
    public static class StiJsonToDataSetConverter
    {
        public static DataSet GetDataSet(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return new DataSet();
            return Newtonsoft.Json.JsonConvert.DeserializeObject<DataSet>(json);
        }
    }
}
