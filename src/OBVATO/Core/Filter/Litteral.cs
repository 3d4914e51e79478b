namespace OBVATO.Core.Filter
{
    /// <summary>
    /// A piece of SQL written by the code itself (never user input), used where a filter needs an
    /// expression instead of a mapped column: the query builder writes it as is.
    /// </summary>
    public class Litteral
    {
        private readonly string m_Text;

        public Litteral(string text)
        {
            m_Text = text;
        }

        public string Text => m_Text;

        public override string ToString()
        {
            return m_Text;
        }
    }
}
