/*
 * Filters items by business-object properties. The delegate maps each item to the SystemIds of the
 * properties it has, and each matching definition becomes a filter option that carries that
 * definition. The constructor creates options for the preset ids and marks them selected, Add
 * grows the options as items arrive, and DoFilter lets an item through when the definition id of
 * any checked option is among the item's ids.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.UI
{
    public class JCBOPropertyFilter : JCFilter, IJCFilter
    {
        private BusinessObjectPropertyDefCollection m_definitions;
        private GetPropertiesFunc m_getPropertiesFunction;

        /// <summary>
        /// Returns the property SystemIds of one item; null is allowed and then matches no option.
        /// </summary>
        public delegate IEnumerable<int> GetPropertiesFunc(object item);

        public JCBOPropertyFilter(string name, BusinessObjectPropertyDefCollection definitions, IEnumerable<int> presetProperties, GetPropertiesFunc getPropertiesFunction)
        {
            Name = name;
            m_definitions = definitions;
            m_getPropertiesFunction = getPropertiesFunction;
            // Must come after the field assignments, since PresetProperties walks m_definitions.
            PresetProperties(presetProperties);
        }

        public void Add(object item)
        {
            var properties = (IEnumerable<int>) GetValue(item);
            if (properties != null)
            {
                // Options follow the order of m_definitions, not the order of the item's ids, and
                // ids with no definition are ignored.
                foreach (var definition in m_definitions)
                {
                    if (Contains(definition.SystemId, properties))
                    {
                        AddFilterItem(definition, definition.Description.Value, m_ItemsLookup, definition);
                    }
                }
            }
        }

        /// <summary>
        /// One checked match is enough to pass; returns false when no option is checked or when the
        /// item yields no ids.
        /// </summary>
        protected override bool DoFilter(object item)
        {
            var properties = (IEnumerable<int>)GetValue(item);
            foreach (var filterItem in Items)
            {
                if (filterItem.Checked)
                {
                    var definition = filterItem.AssociatedObject as BusinessObjectPropertyDef;
                    if (Contains(definition.SystemId, properties))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        protected override object GetValue(object item)
        {
            // Without a delegate every item yields null, so it adds no options and DoFilter
            // rejects it.
            IEnumerable<int> properties = null;
            if (m_getPropertiesFunction != null)
            {
                properties = m_getPropertiesFunction(item);
            }
            return properties;
        }

        private void PresetProperties(IEnumerable<int> properties)
        {
            List<string> values = new List<string>();
            foreach (var definition in m_definitions)
            {
                if (Contains(definition.SystemId, properties))
                {
                    AddFilterItem(definition, definition.Description.Value, m_ItemsLookup, definition);
                    values.Add(definition.Description.Value);
                }
            }
            // Items is rebuilt from the lookup, so it holds every option added so far, not only
            // the preset ones.
            Items.Clear();
            foreach (var item in m_ItemsLookup)
            {
                Items.Add(item.Value);
            }
            if(values.Count > 0)
            {
                // For example, presets matching definitions described Color and Size give
                // Color;Size; if no preset matches, SelectedValues is left unchanged.
                SelectedValues = string.Join(";", values);
            }
        }      

        /// <summary>
        /// Linear scan; a null list contains nothing.
        /// </summary>
        private bool Contains(int systemId, IEnumerable<int> systemIds)
        {
            if (systemIds != null)
            {
                foreach (int id in systemIds)
                {
                    if (id == systemId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
