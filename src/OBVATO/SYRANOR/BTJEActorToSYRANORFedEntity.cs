/*
 * Fills federal entity records for administrator, shareholder and incorporator roles. Common
 * fields come from the provincial converter's ConvertGeneralData overloads, and a phone number is
 * added on top.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using System;
using System.Linq;

namespace OBVATO.SYRANOR
{
    public class BTJEActorToSYRANORFedEntity
    {
        /// <summary>
        /// Creates the entity when none is passed and always replaces Director; unlike the
        /// provincial version, moral actors are accepted and no functions are recorded.
        /// </summary>
        public static JCCRACFedNewEntity ConvertAdministrateurToEntity(CorpoActor admin, Context context, JCCRACFedNewEntity entity = null)
        {
            if (entity == null)
                entity = new JCCRACFedNewEntity();
            
            ConvertGeneralData(entity, admin.Actor, context);

            entity.Director = new JCCRACFedDirector();
            if (admin.Start.HasValue)
                entity.Director.EffectiveDate = admin.Start;

            return entity;
        }

        public static JCCRACFedNewEntity ConvertActionnaireToEntity(CorpoActor actionnaire, Context context, JCCRACFederalIncorporation Incorporation, JCCRACFedNewEntity entity = null)
        {
            if (entity == null)
                entity = new JCCRACFedNewEntity();
            
            entity.Shareholder = new JCCRACFedShareholder(actionnaire.Actor);
            ConvertGeneralData(entity, actionnaire.Actor, context);

            // Here the rank is the plain count of shareholder entities already listed, with no
            // plus one; for example, two existing shareholders give rank 2.
            if (Incorporation != null)
                entity.Shareholder.Rank = Incorporation.NewEntity.Where(x => x.Shareholder != null).Count();

            return entity;
        }

        public static JCCRACFedNewEntity ConvertIncorporatorToEntity(Core.Corporate.DataObjects.Incorporator incorporator, Context context)
        {
            JCCRACFedNewEntity entity = new JCCRACFedNewEntity();
            
            ConvertGeneralData(entity, incorporator.Actor, context);
            entity.IsIncorporator = true;

            return entity;
        }

        /// <summary>
        /// The cast back works because the provincial overloads return the same object they
        /// receive. The phone is the first domicile or main phone, and each phone must have a
        /// non-null Type. Any non-physical actor is treated as moral.
        /// </summary>
        private static JCCRACFedNewEntity ConvertGeneralData(JCCRACFedNewEntity Entity, Actor Actor, Context context)
        {
            if (Actor is PhysicalActor)
            {
                JCCRACFedNewEntity tempEntity = BTJEActorToSYRANOREntity.ConvertGeneralData(Entity, Actor as PhysicalActor) as JCCRACFedNewEntity;
                Phone Telephone = (Actor as PhysicalActor).Phones.FirstOrDefault(x => x.Type.SystemId == PhysicalPhoneSystemIds.Domicile);
                if (Telephone != null)
                    tempEntity.PhoneNumber = Telephone.Number.ToString();
                return tempEntity;
            }
            else
            {
                // remplir les bonnes informations d'une entreprise
                JCCRACFedNewEntity tempEntity = BTJEActorToSYRANOREntity.ConvertGeneralData(Entity, Actor as MoralActor, context) as JCCRACFedNewEntity;
                Phone Telephone = (Actor as MoralActor).Phones.FirstOrDefault(x => x.Type.SystemId == MoralPhoneSystemIds.Phone);
                if (Telephone != null)
                    tempEntity.PhoneNumber = Telephone.Number.ToString();
                return tempEntity;
            }
        }
    }
}
