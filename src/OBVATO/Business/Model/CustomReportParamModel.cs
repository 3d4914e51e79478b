using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Base of the models that edit one custom parameter of a report (ReportParams.CustomParams):
    /// the parameter itself, with its key, title and input type, and its value in Data.
    /// Create gives the model that matches a stored parameter's input type.
    /// </summary>
    public abstract class CustomReportParamModel : JCBaseModel
    {
        private readonly CustomReportParam m_CustomReportParam;

        protected CustomReportParamModel(CustomReportParam customReportParam, Context context)
        {
            m_CustomReportParam = customReportParam;
            Context = context;
        }

        protected CustomReportParamModel(string key, string title, string inputType, Type dataType, bool dataIsArray, Context context)
            : this(new CustomReportParam { Key = key, ParamTitle = title, InputType = inputType, DataType = dataType, DataIsArray = dataIsArray }, context)
        {
        }

        public Context Context { get; private set; }

        public CustomReportParam CustomReportParam
        {
            get { return m_CustomReportParam; }
        }

        public string Key
        {
            get { return m_CustomReportParam.Key; }
        }

        public string Title
        {
            get { return m_CustomReportParam.ParamTitle; }
        }

        /// <summary>
        /// The model of a stored parameter, by its input type; null (or an exception when asked)
        /// for an input type that no model edits.
        /// </summary>
        public static CustomReportParamModel Create(CustomReportParam param, Context context, bool throwException = false)
        {
            switch (param.InputType)
            {
                case ClassificationDefReportParamModel.c_InputType:
                    return new ClassificationDefReportParamModel(param, context);
                case ClassificationDefArrayReportParamModel.c_InputType:
                    return new ClassificationDefArrayReportParamModel(param, context);
            }
            if (throwException)
                throw new NotSupportedException(string.Format("Report parameter '{0}' has an unknown input type '{1}'.", param.Key, param.InputType));
            return null;
        }

        /// <summary>
        /// Data as int values, whether stored as one value or a list (a parameter read back from
        /// its saved form holds other numeric types).
        /// </summary>
        protected static int[] ToIntArray(object data)
        {
            if (data == null)
                return null;
            if (data is int[] ints)
                return ints;
            if (data is IEnumerable list && !(data is string))
                return list.Cast<object>().Where(x => x != null).Select(x => Convert.ToInt32(x)).ToArray();
            return new[] { Convert.ToInt32(data) };
        }
    }

    /// <summary>
    /// Base of the parameters that choose classification definitions among those of some business
    /// object types.
    /// </summary>
    public abstract class ClassificationDefParamModelBase : CustomReportParamModel
    {
        private List<KeyValuePair<int, string>> m_AvailableClassificationDefs;

        protected ClassificationDefParamModelBase(CustomReportParam param, Context context) : base(param, context)
        {
        }

        protected ClassificationDefParamModelBase(string key, string title, string inputType, bool dataIsArray, Context context)
            : base(key, title, inputType, typeof(int), dataIsArray, context)
        {
        }

        /// <summary>
        /// The definitions that may be chosen (id, name); null until SetAvailableClassificationDefs.
        /// </summary>
        public List<KeyValuePair<int, string>> AvailableClassificationDefs
        {
            get { return m_AvailableClassificationDefs; }
        }

        public void SetAvailableClassificationDefs(params Type[] types)
        {
            m_AvailableClassificationDefs = BTClassification.GetClassificationDef(Context, types)
                .Select(x => new KeyValuePair<int, string>(x.Id, x.Name != null ? x.Name.ToString() : string.Empty))
                .ToList();
            NotifyPropertyChanged(nameof(AvailableClassificationDefs));
        }
    }

    /// <summary>
    /// A parameter that chooses one classification definition.
    /// </summary>
    public class ClassificationDefReportParamModel : ClassificationDefParamModelBase
    {
        public const string c_InputType = "classificationdef";

        public ClassificationDefReportParamModel(CustomReportParam param, Context context) : base(param, context)
        {
        }

        public ClassificationDefReportParamModel(string key, string title, Context context)
            : base(key, title, c_InputType, false, context)
        {
        }

        public int? ClassificationDefId
        {
            get
            {
                int[] ids = ToIntArray(CustomReportParam.Data);
                return ids != null && ids.Length > 0 ? ids[0] : (int?)null;
            }
            set
            {
                CustomReportParam.Data = value;
                NotifyPropertyChanged(nameof(ClassificationDefId));
            }
        }
    }

    /// <summary>
    /// A parameter that chooses several classification definitions.
    /// </summary>
    public class ClassificationDefArrayReportParamModel : ClassificationDefParamModelBase
    {
        public const string c_InputType = "classificationdefarray";

        public ClassificationDefArrayReportParamModel(CustomReportParam param, Context context) : base(param, context)
        {
        }

        public ClassificationDefArrayReportParamModel(string key, string title, Context context)
            : base(key, title, c_InputType, true, context)
        {
        }

        public int[] ClassificationDefIds
        {
            get { return ToIntArray(CustomReportParam.Data); }
            set
            {
                CustomReportParam.Data = value;
                NotifyPropertyChanged(nameof(ClassificationDefIds));
            }
        }
    }
}
