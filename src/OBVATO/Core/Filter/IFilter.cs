using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace OBVATO.Core.Filter
{
    public interface IFilter : INotifyPropertyChanged
    {
        /// <summary>
        /// The Friendly name for the filter
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Key must be unique
        /// </summary>
        string Key { get; }

        /// <summary>
        /// The group key
        /// </summary>
        string GroupKey { get; }

        /// <summary>
        /// The group name
        /// </summary>
        string GroupName { get; }

        /// <summary>
        /// Filter Type
        /// </summary>
        string FilterType { get; }

        /// <summary>
        /// Indicate if this filter has input values
        /// </summary>
        bool HasInput { get; }

        /// <summary>
        /// Indicate if this filter has output values
        /// </summary>
        bool HasMatches { get; }

        /// <summary>
        /// Indicate if the input control are displayed or not
        /// </summary>
        bool IsOpen { get; set; }

        /// <summary>
        /// Indicate if the filter can have a correspondance with IsNot flag
        /// </summary>
        bool CanExclude { get; set; }

        /// <summary>
        /// Convert the filter to the criteria
        /// </summary>
        ICriteria ToCriteria();

        /// <summary>
        /// These identify the entity and attribute the filter targets and the alias used when it is
        /// turned into criteria.
        /// </summary>
        Enum Entity { get; }
        Enum Attribute { get; }
        Enum AsAlias { get; }

        /// <summary>
        /// Table alias under which the attribute is addressed in the generated query.
        /// </summary>
        string TableAlias { get; }

        /// <summary>
        /// Sets HasMatches from the result rows of a query, so the filter can show whether it
        /// matched anything.
        /// </summary>
        void SetHasMatches(List<Core.DataAccess.JCAttributeCollection> results);

        void SetHasMatches(bool hasMatch);

        /// <summary>
        /// Copies the attribute settings of another filter into this one.
        /// </summary>
        void CopyAttributes(IFilter filter);
    }
}
