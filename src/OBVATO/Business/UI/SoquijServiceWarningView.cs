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
    /// The notice of the SOQUIJ service (interruptions, maintenance) shown before a request.
    /// </summary>
    public class SoquijServiceWarningView : SoquijResponseView
    {
        public SoquijServiceWarningView(JCSoquijResponse response, Context context) : base(response, context)
        {
            Title = JCSoquijStrings.TxtWarning;
        }
    }
}
