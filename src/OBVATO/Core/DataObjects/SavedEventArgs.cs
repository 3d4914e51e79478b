using System;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Sent by BusinessObject.SavedEvent once the object's row is written: Created on its first
    /// save (it has its id from then on), Updated afterwards.
    /// </summary>
    public class SavedEventArgs : EventArgs
    {
        public SavedEventArgs(SavedState state)
        {
            State = state;
        }

        public SavedState State { get; private set; }
    }
}
