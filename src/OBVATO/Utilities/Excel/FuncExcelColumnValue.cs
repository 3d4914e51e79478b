using System;

namespace OBVATO.Utilities.Excel
{
    /// <summary>
    /// Reads the value of a spreadsheet column from an item.
    /// </summary>
    public class FuncExcelColumnValue<T>
    {
        private readonly Func<T, object> m_Func;

        public FuncExcelColumnValue(Func<T, object> func)
        {
            m_Func = func;
        }

        public object GetValue(T item)
        {
            return m_Func(item);
        }
    }
}
