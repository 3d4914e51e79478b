using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Classes;
using System.Windows;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Model for editing a single keyword; new keywords take the class and group ids given here.
    /// </summary>
    public class KeywordModel : JCBusinessObjectModel<Keyword>
    {
        #region Getters/Setters
         /// <summary>
        /// Returns/Sets the keyword type associated with the KeywordModel.
        /// </summary>
        public int ClassId { get; set; }

        /// <summary>
        /// Returns/Sets the group id associated with the keywordmodel.
        /// </summary>
        public int GroupId { get; set; }


        public KeywordModel(Context context, Keyword data, int classId, int groupId, bool refreshOnAttach = true)
            : base(context, data, refreshOnAttach)
        {
            // These ids are only used when a new keyword is created, not applied to the keyword
            // passed in.
            ClassId = classId;
            GroupId = groupId;
        }
        #endregion

        /// <summary>
        /// Creates a new Keyword.
        /// </summary>
        /// <param name="parameter">Parameter passed through the command.</param>
        /// <returns>True if successful, otherwise false.</returns>
        protected override bool ExecuteCreateNew(object parameter)
        {
            //Create a new Keyword and set its class id and group id
            Data = new Keyword(Context) { BOClassId = ClassId, GroupId = GroupId };
            return true;
        }

        /// <summary>
        /// The KeywordModel uses a JCKeywordControl.
        /// </summary>
        /// <returns></returns>
        protected override FrameworkElement GetDefaultControl()
        {
            // The control binds to this model, not to the keyword itself.
            return new JCKeywordControl() { DataContext = this };            
        }
    }
}
