/*
 * Implements ICSRHandler to let the user pick a document field fetched through the AlvoBex client
 * and return a text to insert. FindCSR loads the field list, shows it in a selection dialog and
 * reads the chosen field's options. It returns the option code either as is or reduced to a
 * brace-wrapped name, depending on ResultIsMerged. ProcessText hands its input back unchanged.
 */
using OBVATO.Core.DataObjectsUI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.ValriRio.Fields;
using AlvoBex.Client;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace OBVATO.Business.UI.ValriRio
{
    public class WebDocSelectFieldHandler : ICSRHandler
    {
        public WebDocSelectFieldHandler(AlvoBexClient api, bool automerge)
        {
            API = api;
            ResultIsMerged = automerge;
        }

        private AlvoBexClient API { get; set; }
        private bool m_ResultIsMerged = false;
        public bool ResultIsMerged {get{ return m_ResultIsMerged;} set{ if (m_ResultIsMerged != value) { m_ResultIsMerged = value; } } }
        /// <summary>
        /// Returns the text unchanged and does not touch caretIndex.
        /// </summary>
        public string ProcessText(string text, ref int caretIndex)
        {
            return text;
        }

        public string FindCSR()
        {
            // The empty string is returned when there is no client, no field list, the dialog is
            // cancelled, nothing is selected or no option object is produced.
            string result = "";
            if (API != null)
            {
                List<JDFieldViewModel> fieldsList = ATDocGenerator.GetFieldsList(API);
                if (fieldsList != null)
                {
                    
                        WebDocFieldCollectionModel model = new WebDocFieldCollectionModel(new ObservableCollection<JDField>(fieldsList.ConvertAll<JDField>(x => new JDField() { Code = x.Code, Description = x.Description })), API);
                    
                    if (model.ShowDialog() && model.SelectedItem != null)
                    {
                        JDFieldOption opt = model.JDocFieldOptionModel.FillFieldOptionObject();
                        if (opt != null)
                        {
                          if (ResultIsMerged)  
                          {
                            result = opt.Code;
                            }
                            else
                            {
                            // Every "MERGEFIELD" occurrence is removed and the rest is trimmed and
                            // braced; for example, "MERGEFIELD Name" becomes "{Name}".
                            result = "{"+opt.Code.Replace("MERGEFIELD", "").Trim()+"}";
                        }
                    }
                }
            }
            }
            return result;
        }
    }
}
