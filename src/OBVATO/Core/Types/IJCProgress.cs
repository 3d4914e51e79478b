/*
 * A progress indicator with a long Maximum and Value, Description and Details texts, and change
 * notification.
 */
using System;
using System.ComponentModel;

namespace OBVATO.Core.Types
{
    /// <summary>
    /// Encapsule Progress bar like object
    /// </summary>
    public interface IJCProgress : INotifyPropertyChanged
    {
        /// <summary>
        /// Both texts are optional and default to null.
        /// </summary>
        void IncrementValue(string description = null, string details = null);

        void Reset(string description = null);

        long Maximum { get; set; }

        long Value { get; set; }
        
        string Description { get; set; }
        
        string Details { get; set; }
    }
}
