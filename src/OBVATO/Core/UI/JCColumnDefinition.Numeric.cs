using OBVATO.Core.DataObjects;
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Column definition for a decimal column in a typical view based list. Most of its members are simple
    /// properties to easy apply this column in a JCTabelView definition. 
    /// The member <see cref="JCColumnDefinition.CellTemplateObjectID"/> will only be used if <see cref="JCColumnDefinition.CellTemplate"/> is null.
    /// </summary>
    public class JCDecimalColumnDefinition : JCColumnDefinition
    {
        /// <summary>
        /// Minimum and maximum are optional; null leaves that side open.
        /// </summary>
        public JCDecimalColumnDefinition(string name, string bindingName, bool canBeFiltered = false, bool isCustomFilter = false, IValueConverter converter = null, object converterParameter = null)
            : base(name, bindingName, JCColumnDefinition.ColumnType.Decimal, canBeFiltered, isCustomFilter, converter, converterParameter)
        { }

        /// <summary>
        /// Returns/Sets the minValue associated with the Decimal Column
        /// definition.
        /// </summary>
        public decimal? MinValue { get; set; }

        /// <summary>
        /// Returns/Sets the maxValue associated with the Decimal Column
        /// definition.
        /// </summary>
        public decimal? MaxValue { get; set; }
    }

    /// <summary>
    /// Column definition for a integer column in a typical view based list. Most of its members are simple
    /// properties to easy apply this column in a JCTabelView definition. 
    /// The member <see cref="JCColumnDefinition.CellTemplateObjectID"/> will only be used if <see cref="JCColumnDefinition.CellTemplate"/> is null.
    /// </summary>
    public class JCIntegerColumnDefinition : JCColumnDefinition
    {
        public JCIntegerColumnDefinition(string name, string bindingName, bool canBeFiltered = false, bool isCustomFilter = false, IValueConverter converter = null, object converterParameter = null)
            : base(name, bindingName, JCColumnDefinition.ColumnType.Integer, canBeFiltered, isCustomFilter, converter, converterParameter)
        { }
        
        /// <summary>
        /// Returns/Sets the minValue associated with the Int Column
        /// definition.
        /// </summary>
        public int? MinValue { get; set; }

        /// <summary>
        /// Returns/Sets the maxValue associated with the int Column
        /// definition.
        /// </summary>
        public int? MaxValue { get; set; }        		
    }

    /// <summary>
    /// Column definition for IdNumber Type columns. In addition to its own properties, 
    /// its members are simple properties to easy apply this column in a JCTabelView definition.
    /// </summary>
    public class JCIdNumberDescColumnDefinition : JCColumnDefinition
    {
        /// <summary>
        /// Descriptors and type are kept so the column can resolve id number descriptions for the
        /// associated object type.
        /// </summary>
        public JCIdNumberDescColumnDefinition(string name, string bindingName, IEnumerable<IdNumberDescriptor> descriptors, Type associatedType, bool canBeFiltered = false, bool isCustomFilter = false, IValueConverter converter = null, object converterParameter = null)
            : base(name, bindingName, JCColumnDefinition.ColumnType.IdNumberDesc, canBeFiltered, isCustomFilter, converter, converterParameter)
        {
            Descriptors = descriptors;
            AssociatedType = associatedType;           
        }

        /// <summary>
        /// Returns/Sets the descriptors associated with the IdNumberDescColumn
        /// </summary>
        public IEnumerable<IdNumberDescriptor> Descriptors { get; set; }
        
        /// <summary>
        /// Returns/sets the type associated with
        /// </summary>
        public Type AssociatedType { get; set; }        
    }
}
