using System;
using System.IO;
using Newtonsoft.Json;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.WebAPI.Core;

namespace OBVATO.Hosts
{
    /// <summary>
    /// The web API of OBVATO.WebAPI.Core (an ASP.NET service, not in this source) receives a CreateAccountInfo as
    /// JSON, checks it, stores the account's actor and login in the database of its settings file and answers
    /// the account as it is stored. This example reads the request from a file and writes the answer out.
    /// </summary>
    public static class WebApiHost
    {
        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: OBVATO.Hosts webapi settings-file request.json");
                return 2;
            }
            CreateAccountInfo request = JsonConvert.DeserializeObject<CreateAccountInfo>(File.ReadAllText(args[1]));
            if (request == null || request.Account == null || !request.Account.IsValid())
            {
                Console.Error.WriteLine("Invalid account request.");
                return 1;
            }
            Context context = ContextHelper.CreateContext(args[0], x => new JCDb(x, true), null, false);
            if (context == null)
            {
                Console.Error.WriteLine("No database with " + args[0] + ".");
                return 1;
            }
            UserLogin login = request.Account.ToUserLogin(new Role[0], context, true);
            // The login keeps its actor's id, taken when the actor is set: the new actor is stored first,
            // then the login points at it (as the program's other callers store an actor before its login);
            // a login its own checks refuse (a user name already used) stores nothing.
            Status status = login.IsValid() ? login.Actor.Save() : Status.InvalidObject;
            if (status == Status.Success)
            {
                login.ActorId = login.Actor.Id;
                status = login.Save();
            }
            if (status != Status.Success)
            {
                Console.Error.WriteLine("The account was not created: " + status + " " + string.Join(" ", login.ValidationManager.GetErrorMessages()));
                return 1;
            }
            AccountInfo answer = new AccountInfo();
            answer.FromUserLogin(login);
            Console.WriteLine(JsonConvert.SerializeObject(answer));
            return 0;
        }
    }
}
