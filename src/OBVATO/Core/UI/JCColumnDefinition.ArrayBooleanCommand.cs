/*
 * Defines three column kinds that differ only in the ColumnType they pass to JCColumnDefinition.
 * Array and command columns are set read-only after the base constructor runs, while boolean
 * columns keep whatever the base constructor sets.
 */
using OBVATO.Core.DataObjects;
using System;
using System.Windows.Data;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
    public class JCArrayColumnDefinition : JCColumnDefinition
    {
        public JCArrayColumnDefinition(string name, string bindingName, bool canBeFiltered = false, bool isCustomFilter = false, IValueConverter converter = null, object converterParameter = null)
            : base(name, bindingName, JCColumnDefinition.ColumnType.Array, canBeFiltered, isCustomFilter, converter, converterParameter)
        {
            IsReadOnly = true;
        }
    }

    public class JCBooleanColumnDefinition : JCColumnDefinition
    {
        public JCBooleanColumnDefinition(string name, string bindingName, bool canBeFiltered = false, bool isCustomFilter = false, IValueConverter converter = null, object converterParameter = null)
            : base(name, bindingName, JCColumnDefinition.ColumnType.Bool, canBeFiltered, isCustomFilter, converter, converterParameter)
        { }
    }

    public class JCCommandColumnDefinition : JCColumnDefinition
    {
        /// <summary>
        /// A command column has no header or bound property, so its name and binding are empty
        /// strings. The supplied ICommand is kept in Command.
        /// </summary>
        public JCCommandColumnDefinition(ICommand command) : 
            base(string.Empty, string.Empty, JCColumnDefinition.ColumnType.Command)
        { 
            Command = command;
            IsReadOnly = true;
        }

        public ICommand Command { get; set; }
    }
}
