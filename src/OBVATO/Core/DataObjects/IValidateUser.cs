/*
 * Checks a user name in a context and returns a flag together with a text.
 */
using System;

namespace OBVATO.Core.DataObjects
{
    public interface IValidateUser
    {
        Tuple<bool, string> IsValid(string userName, Context context);
    }
}
