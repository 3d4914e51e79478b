/*
 * Delegate receiving the next HTTP response and a cancel flag.
 */
using System.Net;

namespace OBVATO.Business.UI
{
    public delegate void NextResponseCallback(HttpWebResponse nextResponse, bool cancel);
}
