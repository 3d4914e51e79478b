namespace OBVATO.Utilities.Helpers
{
    public class Kernel32
    {
        /// <summary>
        /// The longest path the Windows file functions take.
        /// </summary>
        public const int MAX_PATH = 260;
    }
}
