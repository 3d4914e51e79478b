/*
 * Extends User with a list of Device objects, which is null until set.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace OBVATO.AuthenticationApi.Client.PingID
{
	public class UserWithDevices : User
	{
        public List<Device> Devices { get; set; }
    }
}
