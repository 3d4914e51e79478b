/*
 * Maps phone data contracts to Phone business objects and back inside the base converter's
 * load-or-create flow. Import copies rank, number and type after the base id step, and a phone
 * that fails validation makes the step return false, so the base Convert discards it. Export
 * copies the id, rank, type system id and number text.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;
using OBVATO.DataContracts;
using OBVATO.Utilities;

namespace OBVATO.ImportExport
{
    public class PhoneConverter : ObjectConverter<DCPhone, Phone>
    {
        public PhoneConverter(ConverterContext context) : base(context)
        {
        }

        protected override Phone CreateObject(DCPhone dcPhone, BusinessObject parent)
        {
            // A parent that is not an Actor gives the new phone a null actor.
            return new Phone(parent as Actor, Context);
        }

        protected override DCPhone CreateObject(Phone businessObject)
        {
            return new DCPhone();
        }

        protected override Phone LoadObject(int id)
        {
            return Singleton<PhoneCreator>.Instance.Create(id, Context);
        }

        protected override bool DoConvert(DCPhone dcPhone, Phone phone, BusinessObject parent)
        {
            var retVal = base.DoConvert(dcPhone, phone, parent);
            phone.Rank = dcPhone.Rank;
            // The number is built from the raw text together with the default regional prefix from
            // the context's application settings.
            phone.Number = new JCPhoneNumber(dcPhone.Number, Context.ApplicationSettings.DefaultIndicatifRegional);
            phone.Type = ConvertHelpers.ConvertLocalizableString(dcPhone.TypeSystemId, phone.ListTypeName, Context);

            if (phone.IsValid() == false)
            {
                // The error goes on the phone's actor because the phone itself is discarded when
                // this returns false.
                ConvertHelpers.AddNotification(phone.Actor, NotificationLevel.Error, ImportExportStrings.PhoneNotValid, dcPhone.Number);
                retVal = false;
            }

            return retVal;
        }

        protected override void DoConvert(Phone phone, DCPhone dcPhone)
        {
            base.DoConvert(phone, dcPhone);
            dcPhone.Rank = phone.Rank;

            // A phone without a type leaves TypeSystemId at the new contract's default.
            if (phone.Type != null)
            {
                dcPhone.TypeSystemId = phone.Type.SystemId;
            }
            dcPhone.Number = phone.Number.ToString();
        }
    }
}
