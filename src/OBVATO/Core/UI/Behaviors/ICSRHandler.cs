namespace OBVATO.Core.UI.Behaviors
{
    /// <summary>
    /// This interface represents an object that is able to indicate a current search region
    /// </summary>
    public interface ICSRHandler
    {
        /// <summary>
        /// Find the current search region
        /// </summary>
        /// <returns>A string that represents the current search region</returns>
        string FindCSR();

        /// <summary>
        /// Parse a string and modifies it according to the current search region
        /// </summary>
        /// <param name="text">The text to parse</param>
        /// <param name="caretIndex">Current caret index position</param>
        /// <returns>A string that has been modified according to the current search region</returns>
        string ProcessText(string text, ref int caretIndex);
    }
}
