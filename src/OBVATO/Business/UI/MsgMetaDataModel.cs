/*
 * Holds the displayed metadata of one message (title, date, sender, To pairs and CC list) and
 * fills it from a string dictionary. SetMetaData resets every field before copying the known keys,
 * so a null or sparse dictionary leaves nothing from the previous message. To names and addresses
 * are paired by position only when their counts match. OpenEmailCommand starts the system mail
 * handler for a clicked address.
 */
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Metadata Model
    /// </summary>
    public class MsgMetaDataModel:JCBaseModel
    {
        private string m_MsgTitle;
        private string m_MsgDate;
        private string m_MsgFromName;
        private string m_MsgFromEmail;
        /// <summary>
        /// Each entry pairs a recipient name (Item1) with its address (Item2).
        /// </summary>
        private List<Tuple<string,string>> m_MsgTo;
        private List<string> m_MsgCc;

        /// <summary>
        /// Constructor
        /// </summary>
        public MsgMetaDataModel()
        {
        }

        /// <summary>
        /// Set Metadata
        /// </summary>
        /// <param name="metaData">Meta data dictionay representing meta informations on message</param>
        public void SetMetaData(Dictionary<string, string> metaData)
        {
            MsgTitle = "";
            MsgDate = "";
            MsgFromName = "";
            MsgFromEmail = "";
            // The lists are cleared in place; they are plain lists, so clearing or filling them
            // raises no change notification.
            MsgTo.Clear();
            MsgCc.Clear();

            //no metadata to display
            if (metaData == null) return;

            if(metaData.ContainsKey("MsgTitle"))
            {
                MsgTitle = metaData["MsgTitle"];
            }
            if (metaData.ContainsKey("MsgDate"))
            {
                MsgDate = metaData["MsgDate"];
            }
            if (metaData.ContainsKey("MsgFromAddress"))
            {
                // The key MsgFromAddress feeds MsgFromEmail.
                MsgFromEmail = metaData["MsgFromAddress"];
            }
            if (metaData.ContainsKey("MsgFromName"))
            {
                MsgFromName = metaData["MsgFromName"];
            }
            // A missing sender key leaves the empty string set above, which trims to empty.
            MsgFromEmail = MsgFromEmail.Trim();
            MsgFromName = MsgFromName.Trim();

            List<string> emailList = new List<string>();
            if (metaData.ContainsKey("MsgToAddress"))
            {
                // Split keeps empty entries: "a@x;b@y;" gives three entries, the last one empty.
                foreach(string t in metaData["MsgToAddress"].Split(";".ToArray()))
                {
                    emailList.Add(t);
                }
            }
            if (metaData.ContainsKey("MsgToName"))
            {
                string[] toNames = metaData["MsgToName"].Split(";".ToArray());
                // Pairing needs equal counts: "Ann;Bob" with "a@x;b@y" gives (Ann, a@x) and (Bob,
                // b@y), while "Ann" with two addresses leaves MsgTo empty; without MsgToAddress
                // the address list is empty and nothing is added.
                if (toNames.Count() == emailList.Count)
                {
                    for(int i = 0; i < toNames.Count(); i++)
                    {
                        MsgTo.Add(new Tuple<string, string>(toNames[i], emailList[i]));
                    }
                }
            }
            if (metaData.ContainsKey("MsgCC"))
            {
                string[] emailCc = metaData["MsgCC"].Split(";".ToArray());
                // Split returns at least one element, so an empty MsgCC value adds one empty
                // entry.
                if (emailCc.Any())
                {
                    MsgCc.AddRange(emailCc);
                }
            }
        }


        public string MsgTitle
        {
            get {
                return m_MsgTitle;
            }
            set
            {
                // PropertyChanged is raised only on an actual change; the other string properties
                // follow the same rule.
                if (m_MsgTitle != value)
                {
                    m_MsgTitle = value;
                    NotifyPropertyChanged("MsgTitle");
                }
            }
        }
        public string MsgDate
        {
            get
            {
                return m_MsgDate;
            }
            set
            {
                if (m_MsgDate != value)
                {
                    m_MsgDate = value;
                    NotifyPropertyChanged("MsgDate");
                }
            }
        }
        public string MsgFromName
        {
            get
            {
                return m_MsgFromName;
            }
            set
            {
                if (m_MsgFromName != value)
                {
                    m_MsgFromName = value;
                    NotifyPropertyChanged("MsgFromName");
                }
            }
        }
        public string MsgFromEmail
        {
            get
            {
                return m_MsgFromEmail;
            }
            set
            {
                if (m_MsgFromEmail != value)
                {
                    m_MsgFromEmail = value;
                    NotifyPropertyChanged("MsgFromEmail");
                }
            }
        }
        public List<Tuple<string,string>> MsgTo
        {
            get
            {
                // Created on first read and never replaced, so callers keep the same list
                // instance.
                if (m_MsgTo == null) m_MsgTo = new List<Tuple<string,string>>();
                return m_MsgTo;
            }            
        }
        public List<string> MsgCc
        {
            get
            {
                if (m_MsgCc == null) m_MsgCc = new List<string>();                
                return m_MsgCc;
            }
        }

        /// <summary>
        /// Open List of EMail
        /// </summary>
        public static ICommand OpenEmailCommand
        {
            get
            {
                // A new command is built on each read; null and non-string parameters are ignored,
                // otherwise "mailto:" plus the address is passed to Process.Start.
                return new RelayCommand(x =>
                {
                    if (x != null && x is string)
                    {
                        string email = x as string;
                        Process.Start("mailto:" + email);
                    }
                });
            }
        }
    }
}
