/*
 * Collects failed-requirement messages through chained Requires calls, then Check throws one
 * PreconditionFailedException whose message joins all failures with newlines;
 * CheckNoThrowException and GetMessage let callers test and report without throwing.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Utilities
{
    public class Preconditions
    {
        private List<string> m_Messages = new List<string>();

        /// <summary>
        /// Private, so instances come only from Create.
        /// </summary>
        private Preconditions()
        {

        }

        public static Preconditions Create()
        {
            return new Preconditions();
        }

        public Preconditions Requires(bool precondition, string message)
        {
            // Messages are kept in call order; a true precondition adds nothing, and with no
            // failed requirements Check never throws.
            if (!precondition)
            {
                m_Messages.Add(message);
            }

            return this;
        }

        public void Check()
        {
            if (!CheckNoThrowException())
            {
                throw new PreconditionFailedException(GetMessage());
            }
        }

        public bool CheckNoThrowException()
        {
            if (m_Messages.Count == 0)
            {
                return true;
            }
            return false;
        }

        public string GetMessage()
        {
            return string.Join(Environment.NewLine, m_Messages);
        }

    }


    [Serializable]
    public class PreconditionFailedException : Exception
    {
        public PreconditionFailedException(string message)
            : base(message)
        {
        }
    }
}
