using System.Collections.Generic;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.Types
{
    /// <summary>
    /// Core library for loading Field
    /// </summary>
    public interface IFieldLoader
    {
        /// <summary>
        /// When all is false, only a subset of the fields is returned.
        /// </summary>
        IEnumerable<IField> GetFieldList(bool all);

        bool IsFrench { get; set; }

        void SetReportValue(JCAttributeCollection values);

        /// <summary>
        /// Sets the values of a whole group directly from the given objects, in place of loading
        /// them.
        /// </summary>
        void ForceValue(string group, params object[] Objs);

        void LoadAllValue();

        object GetValue(IFieldOption code);
    }

    /// <summary>
    /// Fusion field option interface
    /// </summary>
    public interface IFieldOption
    {
        string Tag { get; }
        string Code { get; }

        string GetResult(object replaceBy);
    }

    /// <summary>
    /// The fusion repeter interface
    /// </summary>
    public interface IFieldRepeater
    {
        /// <summary>
        /// Starts iteration over records of the given repeat type and returns their count.
        /// </summary>
        int InitRepeater(string repeatType, string name = "");
        /// <summary>
        /// Advances to the next record; returns false once there are no more.
        /// </summary>
        bool NextRepeatRecord(bool isNextField = false);
        IEnumerable<FusionRepeaterData> GetRepeaterData();
    }
}
