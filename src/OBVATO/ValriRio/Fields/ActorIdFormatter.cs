using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// Gives one identification number of a party, picked by the field option's SelectedIdValue
    /// (see BTFieldOption.GetIdSelectionChoice): "P"/"M" plus a descriptor SystemId ("P3"), or
    /// "P#"/"M#" plus a descriptor Id ("M#12"); P is for a person, M for a company. Without a
    /// selection the first number is given; a selection with no match gives an empty field.
    /// </summary>
    public class ActorIdFormatter : IFieldFormatter
    {
        public ActorIdFormatter(Actor actor)
        {
            m_IdNumbers = actor != null ? actor.IdNumbers.ToList() : new List<IdNumber>();
        }

        public string GetValue(JDFieldOption info)
        {
            IdNumber number = Select(info != null ? info.SelectedIdValue : null);
            string result = number != null && !string.IsNullOrWhiteSpace(number.Value) ? number.Value : "";
            return info != null ? info.GetResult(result) : result;
        }

        private IdNumber Select(string selection)
        {
            if (string.IsNullOrEmpty(selection)) return m_IdNumbers.FirstOrDefault();
            if (selection.Length < 2) return null;

            int value;
            if (selection[1] == '#')
            {
                if (!int.TryParse(selection.Substring(2), out value)) return null;
                return m_IdNumbers.FirstOrDefault(x => x.DescriptorId == value);
            }
            if (!int.TryParse(selection.Substring(1), out value)) return null;
            return m_IdNumbers.FirstOrDefault(x => x.Descriptor != null && x.Descriptor.SystemId == value);
        }

        /// <summary>
        /// The first number, with no selection.
        /// </summary>
        public override string ToString()
        {
            IdNumber number = m_IdNumbers.FirstOrDefault();
            return number != null ? number.Value ?? "" : "";
        }

        private readonly List<IdNumber> m_IdNumbers;
    }
}
