using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The description of a system classification item that a schema update creates
    /// (Data_JEContentieux_Schema_1_0.CreateClassificationItem): its code, its French and English
    /// values (passed through FormatFunction when given), its system id, the system ids of the
    /// items it depends on and its parent item.
    /// </summary>
    public class ClassificationItemCreatorHelper
    {
        private readonly string m_FRValue;
        private readonly string m_ENValue;

        public ClassificationItemCreatorHelper(string systemIdent = null, string displayValueFR = null, string displayValueEn = null, int itemSystemId = 0,
            int[] dependancyTypes = null, int? parentId = null, string color = null, Func<string, string> FormatFunction = null)
        {
            Code = systemIdent;
            m_FRValue = displayValueFR;
            m_ENValue = displayValueEn;
            SystemId = itemSystemId;
            DependancyTypes = dependancyTypes ?? new int[0];
            ParentId = parentId;
            Color = color;
            this.FormatFunction = FormatFunction;
        }

        public string Code { get; private set; }

        public string FRValue
        {
            get { return FormatFunction != null && m_FRValue != null ? FormatFunction(m_FRValue) : m_FRValue; }
        }

        public string ENValue
        {
            get { return FormatFunction != null && m_ENValue != null ? FormatFunction(m_ENValue) : m_ENValue; }
        }

        public int SystemId { get; private set; }

        /// <summary>
        /// The system ids of the items (matter types...) the created item depends on.
        /// </summary>
        public int[] DependancyTypes { get; private set; }

        public int? ParentId { get; private set; }

        public string Color { get; private set; }

        /// <summary>
        /// Applied to both values (to fix their letter case...).
        /// </summary>
        public Func<string, string> FormatFunction { get; private set; }
    }
}
