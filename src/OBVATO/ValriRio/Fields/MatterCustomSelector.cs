/*
 * Formats the value of a custom matter metadata item chosen by the option's SelectedMatterCustom.
 * The definition is found by that name and the stored value by the definition's Key; the
 * definition's DataType then picks the formatting. Dates and numbers are handed on to
 * DateFormatter and AmountFormatter under the same option. An empty selection or an unknown name
 * gives an empty string, which still goes through info.GetResult.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;

namespace OBVATO.ValriRio.Fields
{
    public class MatterCustomSelector : IFieldFormatter
    {
        public MatterCustomSelector(Context context, Dictionary<string, CustomMatterMetaDataDef> defs, Dictionary<string, CustomMatterMetaDataKeyValue> data)
        {
            m_Context = context;
            // Null dictionaries become empty, so every lookup simply misses.
            m_CustomMatterMetaDataDefs = defs ?? new Dictionary<string, CustomMatterMetaDataDef>();
            m_CustomMatterMetaDataKeyValues = data ?? new Dictionary<string, CustomMatterMetaDataKeyValue>();
        }

        public string GetValue(JDFieldOption info)
        {

            string xResult = "";
            if (!string.IsNullOrEmpty(info.SelectedMatterCustom))
            {
                CustomMatterMetaDataDef xMetaDef=null;
                if (m_CustomMatterMetaDataDefs.TryGetValue(info.SelectedMatterCustom, out xMetaDef))
                {
                    CustomMatterMetaDataKeyValue xMetaValue = null;
                    // The value may be absent; each case below decides what a missing value
                    // yields.
                    m_CustomMatterMetaDataKeyValues.TryGetValue(xMetaDef.Key, out xMetaValue);
                    switch (xMetaDef.DataType)
                    {
                        case CustomMatterMetaDataType.Boolean:
                            // A missing boolean gives an empty string rather than No.
                            if (xMetaValue?.BoolValue != null)
                            {
                                bool? xBool = xMetaValue.BoolValue;
                                xResult = xBool == true ? CoreStrings.TxtYes : CoreStrings.TxtNo;
                            }
                            break;
                        case CustomMatterMetaDataType.Date:
                            if (xMetaValue?.DateValue != null)
                            {
                                DateTime xDate = (DateTime)xMetaValue.DateValue;
                                xResult = new DateFormatter(xDate, "", m_Context).GetValue(info);
                            }
                            break;
                        case CustomMatterMetaDataType.Decimal:
                            // A missing decimal is formatted as 0, and GetValueInteger does the
                            // same for integers.
                            decimal xDecimal = xMetaValue?.DecimalValue ?? 0;
                            xResult = new AmountFormatter(xDecimal, "", m_Context).GetValue(info);
                            break;
                        case CustomMatterMetaDataType.Integer:
                            xResult = GetValueInteger(info, xMetaValue);
                            break;
                        case CustomMatterMetaDataType.Text:
                        case CustomMatterMetaDataType.Hyperlink:
                            // Text and hyperlinks are output as stored, with no formatting.
                            xResult = xMetaValue != null ? xMetaValue.StringValue : "";
                            break;
                        case CustomMatterMetaDataType.Classification:
                            // The definition's ObjectId names the classification and the stored
                            // integer names the item; the item's PathValue is output, and a
                            // missing item gives an empty string.
                            if (xMetaDef.ObjectId != null && xMetaValue?.IntegerValue != null)
                            {
                                ClassificationDef xClassDef = ClassificationDefCreator.Instance.Create((int)xMetaDef.ObjectId, m_Context);
                                ClassificationItem xClassItem = OBVATO.Core.BusinessTools.BTClassification.GetClassificationItem(xClassDef, xMetaValue.IntegerValue.Value);
                                if (xClassItem != null)
                                {
                                    xResult = xClassItem.PathValue;
                                }
                            }
                            break;
                        case CustomMatterMetaDataType.MatterLink:
                            // The matter id is read back from the text that GetValueInteger
                            // formats, so Convert.ToInt32 succeeds only when that text is a plain
                            // integer.
                            int xMatterId = Convert.ToInt32(GetValueInteger(info, xMetaValue));
                            Matter xMatter = MatterCreator.Instance.Create(xMatterId, m_Context);
                            xResult = xMatter.Number;
                            break;
                    }
                }
            
            }

            return info.GetResult(xResult);
        }

        /// <summary>
        /// A missing value or integer formats as 0, using the option's formatting through
        /// AmountFormatter.
        /// </summary>
        private string GetValueInteger(JDFieldOption info, CustomMatterMetaDataKeyValue value)
        {
            string xResult;
            int xInt = value?.IntegerValue ?? 0;
            xResult = new AmountFormatter(xInt, "", m_Context).GetValue(info);
            return xResult;
        }

        #region Private Properties
        private Dictionary<string, CustomMatterMetaDataKeyValue> m_CustomMatterMetaDataKeyValues { get; set; }
        private Dictionary<string, CustomMatterMetaDataDef> m_CustomMatterMetaDataDefs { get; set; }
        private Context m_Context { get; set; }
        #endregion
    }
}
