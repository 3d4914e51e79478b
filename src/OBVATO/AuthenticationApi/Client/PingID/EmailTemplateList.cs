/*
 * Wraps a list of EmailTemplate items under Emailconfigurations. The list is null until it is set.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace OBVATO.AuthenticationApi.Client.PingID
{
	public class EmailTemplateList
	{
        public List<EmailTemplate> Emailconfigurations { get; set; }
    }
}
