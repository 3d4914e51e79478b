using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.ValriRio.Word
{
    /// <summary>
    /// Guards a merge against circular blocs: while the fields of a range are read in order, each
    /// merged field is recorded with the span its result covers. A field met again inside the span
    /// of the same field code (a bloc that holds itself) may not be merged. Positions are those of
    /// the document story; growth of the story while merging stretches the open spans.
    /// </summary>
    public class WordCircularFieldChecker
    {
        private class OpenField
        {
            public string Text;
            public int Start;
            public int End;
        }

        private readonly List<OpenField> m_Open = new List<OpenField>();
        private int m_Position;

        public void Clear()
        {
            m_Open.Clear();
            m_Position = 0;
        }

        /// <summary>
        /// The position of the field being read; spans that end before it are closed.
        /// </summary>
        public void MoveTo(int position)
        {
            m_Position = position;
            m_Open.RemoveAll(x => x.End < position);
        }

        /// <summary>
        /// The story grew (or shrank) by delta inside the open spans.
        /// </summary>
        public void MoveBy(int delta)
        {
            foreach (OpenField field in m_Open) field.End += delta;
        }

        /// <summary>
        /// False when the same field code is already open around the current position.
        /// </summary>
        public bool CanMerge(string fieldText)
        {
            string text = Normalize(fieldText);
            return !m_Open.Any(x => x.Text == text && x.Start <= m_Position && m_Position <= x.End);
        }

        /// <summary>
        /// Records a merged field whose result spans start to end (end already moved by delta);
        /// the spans around it grow by delta too.
        /// </summary>
        public void AddField(string fieldText, int start, int end, int delta)
        {
            MoveBy(delta);
            m_Open.Add(new OpenField { Text = Normalize(fieldText), Start = start, End = end });
        }

        private static string Normalize(string fieldText)
        {
            return string.Join(" ", (fieldText ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).ToUpperInvariant();
        }
    }
}
