namespace OBVATO.Core.BusinessTools
{
    public partial class BTMatter
    {
        /// <summary>
        /// System ids of the predefined matter types that MatterTypeSystemIds does not list
        /// (they go on from its last id, 24). Batonnat: the matters of the bar (bâtonnat),
        /// which the work-in-progress aging leaves out.
        /// </summary>
        public enum PredefinedMatterType
        {
            Batonnat = 25
        }
    }
}
