/*
 * Flag set of rights on a function, where All is the same bit as Execute.
 */
using System;

namespace OBVATO.Core.DataObjects
{
    [Flags]
    public enum FunctionPrivileges
    {
        None = 0x00,
        Execute = 0x01,
        All = 0x01
    }
}
