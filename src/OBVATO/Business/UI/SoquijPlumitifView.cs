using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Core.SOQUIJ;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// The plumitif or the roll of a matter's court file, as SOQUIJ returned it.
    /// </summary>
    public class SoquijPlumitifView : SoquijResponseView
    {
        public SoquijPlumitifView(JCSoquijResponse response, OBVATO.Business.Model.MatterModel matterModel, Context context) : base(response, context)
        {
            MatterModel = matterModel;
            Title = JCSoquijStrings.SoquijPlumitifTitle;
            SubTitle = matterModel != null ? matterModel.Number : null;
        }

        public OBVATO.Business.Model.MatterModel MatterModel { get; private set; }
    }
}
