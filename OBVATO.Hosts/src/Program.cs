using System;
using System.Linq;

namespace OBVATO.Hosts
{
    /// <summary>
    /// "OBVATO.Hosts.exe services [settings file]", "OBVATO.Hosts.exe webapi settings-file request.json"
    /// or "OBVATO.Hosts.exe office [word|excel|powerpoint|outlook|addin] [ribbon id]": one host example each (see the classes beside this one).
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            string[] rest = args.Skip(1).ToArray();
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "services":
                    return ServicesHost.Run(rest);
                case "webapi":
                    return WebApiHost.Run(rest);
                case "office":
                    return OfficeHost.Run(rest);
                default:
                    Console.Error.WriteLine("usage: OBVATO.Hosts services [settings file] | webapi settings-file request.json | office [word|excel|powerpoint|outlook|addin] [ribbon id]");
                    return 2;
            }
        }
    }
}
