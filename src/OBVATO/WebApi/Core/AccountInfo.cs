/*
 * Carries account data between a request body and the domain model. IsValid checks the required
 * fields, ToUserLogin builds a UserLogin with a new moral or physical Actor plus role links, and
 * FromUserLogin fills the fields back from an existing UserLogin. The IsMoralActor flag picks the
 * branch in all three, with FirstName holding a moral actor's name.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Web;

namespace OBVATO.WebAPI.Core
{
    public class AccountInfo
    {
        public bool IsMoralActor { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int Title { get; set; }
        public Gender Gender { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Language { get; set; }
        public string ExternalValidation { get; set; }

        public bool IsValid()
        {
            if (string.IsNullOrWhiteSpace(this.Email))
                return false;

            if(string.IsNullOrWhiteSpace(this.FirstName))
                return false;

            // LastName is required only for physical actors; for example, IsMoralActor true,
            // FirstName "Acme" and a blank LastName passes.
            if(!this.IsMoralActor && string.IsNullOrWhiteSpace(this.LastName))
                    return false;

            return true;
        }

        public UserLogin ToUserLogin(IEnumerable<Role> roles, Context context, bool isActive)
        {
            Actor actor = this.CreateActor(context);

            // The email serves as both UserCode and UserName, which is why FromUserLogin reads it
            // back from UserName.
            UserLogin userLogin = new UserLogin(context) { Actor = actor, 
                                                           Password = Password, 
                                                           UserCode = Email, 
                                                           UserName = Email, 
                                                           ExternalValidation = ExternalValidation, 
                                                           IsEnabled = isActive };
            
            // Each role becomes one RoleLink; a null roles sequence throws here, and an empty one
            // leaves the login without links.
            foreach(Role role in roles)
                userLogin.RoleLinks.Add(new RoleLink(context) { Role = role});

           
            return userLogin;
        }

        public void FromUserLogin(UserLogin userLogin)
        {
            // Both checks run before any Actor member is read, so a null login or actor fails here
            // rather than deeper in the mapping.
            Preconditions.Create().Requires(userLogin != null, "userLogin is not defined!")
                                  .Requires(userLogin.Actor != null, "userLogin.Actor is not defined!")
                                  .Check();

            // Any actor type other than Physical is treated as moral.
            this.IsMoralActor = userLogin.Actor.Type != ActorType.Physical;

            if(this.IsMoralActor)
                this.FirstName = userLogin.Actor.CastTo<MoralActor>().Name;
            else
            {
                this.FirstName = userLogin.Actor.CastTo<PhysicalActor>().FirstName;
                this.LastName = userLogin.Actor.CastTo<PhysicalActor>().LastName;
                this.Gender = userLogin.Actor.CastTo<PhysicalActor>().Gender;
                // Gender is assigned on the line above first because the fallback title reads it:
                // with no stored title, Male or Other gives Mister and any other gender gives
                // Madame.
                this.Title = userLogin.Actor.CastTo<PhysicalActor>().Title != null ? userLogin.Actor.CastTo<PhysicalActor>().Title.SystemId
                                                                                   : (Gender == Gender.Male || Gender == Gender.Other ? PhysicalActorTitleSystemIds.Mister
                                                                                                                                      : PhysicalActorTitleSystemIds.Madame);
            }

            // Without a language on the actor, the code falls back to "fr".
            this.Language = userLogin.Actor.Language != null ? userLogin.Actor.Language.Code
                                                             : "fr";

            this.Email = userLogin.UserName;


            this.ExternalValidation = userLogin.ExternalValidation;
        }


        /// <summary>
        /// Builds the actor from IsMoralActor: a moral actor takes FirstName as its name and
        /// ignores LastName, Gender and Title, while a physical actor resolves Title as a
        /// localizable string under the physical_actor_title key. The account email is attached in
        /// either case with the office email type.
        /// </summary>
        private Actor CreateActor(Context context)
        {
            Actor actor = null;
            if (IsMoralActor)
            {
                MoralActor moralActor = new MoralActor(context, ActorType.Moral);
                moralActor.Name = this.FirstName;
                actor = moralActor;
            }
            else
            {
                PhysicalActor physicalActor = new PhysicalActor(context);
                physicalActor.FirstName = FirstName;
                physicalActor.LastName = LastName;
                physicalActor.Gender = Gender;
                physicalActor.Title = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_actor_title", Title, context, true);
                actor = physicalActor;
            }

            actor.Language = new JCLanguage(Language);
            actor.Emails.Add(new Email(actor, context)
            {
                Address = Email,
                Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("physical_email_type", PhysicalActorEmailSystemIds.Office, actor.Context, true),
                Rank = actor.Emails.NextRank()
            });

            return actor;
        }
    }
}
