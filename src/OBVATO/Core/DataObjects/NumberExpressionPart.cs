using System.ComponentModel;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A part of a number built from a versioned number expression: a fixed text, or a part that
    /// the user may edit (written between brackets in the stored expression).
    /// </summary>
    public class NumberExpressionPart : INotifyPropertyChanged
    {
        private string m_Part;

        public NumberExpressionPart(string part, bool isEditable)
        {
            m_Part = part;
            IsEditable = isEditable;
        }

        public string Part
        {
            get { return m_Part; }
            set
            {
                if (m_Part != value)
                {
                    m_Part = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Part)));
                }
            }
        }

        public bool IsEditable { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
