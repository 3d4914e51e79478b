/*
 * Sends a plain-text message over SMTP to the addresses gathered in a MailDest, using the server,
 * sender address and optional credentials held by a MailSender. SendMail parses the server string
 * through AssignHost, attaches the text both as plain text and as HTML, and sends only when at
 * least one To or CC address exists. MailDest splits free-form address strings into its lists;
 * IsValidAddressFormat is a standalone format check.
 */
namespace OBVATO.Utilities.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Net.Mail;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;

    public class MailHelper
    {
        public static void SendMail(MailSender sender, MailDest dest, string subject, string message, MailPriority priority = MailPriority.Normal, bool useSSL = false)
        {
            SmtpClient smtpClient = new SmtpClient();
            AssignHost(smtpClient, sender.Server);

            smtpClient.EnableSsl = useSSL;
            if (!String.IsNullOrEmpty(sender.Login)) // authentication
            {
                smtpClient.UseDefaultCredentials = false;
                smtpClient.Credentials = new System.Net.NetworkCredential(sender.Login, sender.Password);
                // With a login, the sender's SSL flag overrides the useSSL argument. Without one,
                // useSSL applies and the process's default credentials are used.
                smtpClient.EnableSsl = sender.SSL;
            }
            else
            {
                smtpClient.UseDefaultCredentials = true;
            }

            MailMessage msg = new MailMessage();
            msg.From = new MailAddress(sender.FromAdress);
            msg.Subject = subject;
            AlternateView plainView = AlternateView.CreateAlternateViewFromString(message, Encoding.UTF8, "text/plain");
            msg.AlternateViews.Add(plainView);
            // The HTML view encodes the text and turns each \n into <br>, so "a<b\nc" becomes
            // "a&lt;b<br>c".
            AlternateView htmlView = AlternateView.CreateAlternateViewFromString(HttpUtility.HtmlEncode(message).Replace("\n", "<br>"), Encoding.UTF8, "text/html");
            msg.AlternateViews.Add(htmlView);
            msg.Priority = priority;

            foreach (string to in dest.SendTo)
            {
                msg.To.Add(to);
            }
            foreach (string cc in dest.SendCC)
            {
                msg.CC.Add(cc);
            }

            // Failed-recipient errors are swallowed below; other SMTP exceptions reach the caller.
            try
            {
                if ((msg.To.Count > 0) || (msg.CC.Count > 0))
                {
                    smtpClient.Send(msg);
                }
            }
            catch (SmtpFailedRecipientsException)
            {
            }
        }

        /// <summary>
        /// Retrieves the host name and port from the settings string and assignes it to the SMTPClient
        /// </summary>
        /// <param name="host">string with optional port number</param>
        protected static void AssignHost(SmtpClient smtpClient, string host)
        {
            // "server:25" sets Host to server and Port to 25. Parts after a second colon are
            // ignored, and a non-numeric port makes int.Parse throw.
            string[] splitHost = host.Split(':');
            if (splitHost.Length != 0)
            {
                smtpClient.Host = splitHost[0];
            }
            if (splitHost.Length > 1)
            {
                smtpClient.Port = int.Parse(splitHost[1]);
            }
        }

        /// <summary>
        /// Returns true if the email address is valid
        /// </summary>
        /// <param name="emailAddress">email address as string</param>
        public static bool IsValidAddressFormat(string emailAddress)
        {
            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                return false;
            }

            return Regex.IsMatch(emailAddress,
                "^[^@\\s]+@([^.@\\s]+\\.)+[^@.\\s]+$");
        }
    }

    public class MailSender
    {
        /// <summary>
        /// The two-argument form has no login and sets SSL to false, so SendMail uses its useSSL
        /// argument instead; the four-argument form sets SSL to true.
        /// </summary>
        public MailSender(string server, string from)
        {
            this.Server = server;
            this.FromAdress = from;
            this.SSL = false;
        }

        public MailSender(string server, string from, string login, string pwrd)
        {
            this.Server = server;
            this.FromAdress = from;
            this.Login = login;
            this.Password = pwrd;
            this.SSL = true;
        }

        public string Server
        {
            get;
            set;
        }
        public string Login
        {
            get;
            set;
        }
        public string Password
        {
            get;
            set;
        }

        public Boolean SSL
        {
            get;
            set;
        }

        public string FromAdress
        {
            get;
            set;
        }
    }
    public class MailDest
    {
        /// <summary>
        /// Addresses are kept in insertion order with no duplicate check.
        /// </summary>
        public List<String> SendTo = new List<String>();
        public List<String> SendCC = new List<String>();

        public MailDest()
        {

        }

        public MailDest(string to)
        {
            this.AddTo(to);
        }

        public void AddTo(string to)
        {
            AddToList(SendTo, to);
        }

        public void AddCC(string cc)
        {
            AddToList(SendCC, cc);
        }

        protected void AddToList(List<String> list, String add)
        {
            // Only the platform newline sequence becomes a separator. Then ';', space and ','
            // split the string and empty pieces are dropped, so "a, b" yields a and b. A null
            // argument throws here.
            add = add.Replace(System.Environment.NewLine, ";");
            foreach (String address in add.Split(new char[] { ';', ' ', ',' }))
            {
                if (!string.IsNullOrEmpty(address))
                {
                    list.Add(address);
                }
            }
        }
    }
}
