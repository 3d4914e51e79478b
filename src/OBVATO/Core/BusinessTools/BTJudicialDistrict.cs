/*
 * Looks up Quebec judicial districts by the district part of a court number, and imports districts
 * with their courthouses from a semicolon-delimited CSV. The path-based import opens the file and
 * hands the stream to the stream import. The stream import parses every row whose field count
 * matches the header into a CSVJudicialDistrict before anything is written. It then saves the rows
 * one at a time through SaveDistrictAndCourtHouse inside a single storage transaction. That method
 * reuses or creates the district and builds one courthouse actor per courthouse through
 * CreateCourthouseActor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using System.IO;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools
{
    public static class BTJudicialDistrict
    {
        /// <summary>
        /// Parses the string into a partial Quebec court number; an invalid number yields null
        /// without querying storage.
        /// </summary>
        public static JudicialDistrict GetFromQCCourtNumber(string number, Context context, string language = null)
        {
            var partialQuebecNumber = new JCQuebecPartialCourtNumber(number);

            if (!partialQuebecNumber.IsValid)
                return null;

            return GetFromQCCourtNumber(partialQuebecNumber, context, language);
        }

        /// <summary>
        /// Loads the districts whose code equals the number's district part; a failed load or no
        /// match yields null, otherwise the first match is returned.
        /// </summary>
        public static JudicialDistrict GetFromQCCourtNumber(JCQuebecPartialCourtNumber number, Context context, string language = null)
        {
            var districtCollection = new JudicialDistrictCollection(context);

            var criteria = new Criteria();

            criteria.Add(new Criterion(MatterEntity.JudicialDistrict,
                                JudicialDistrictAttributes.JudicialDistrictCode,
                                number.JudicialDistrictNumber, Filter.Criterion.Operators.Equal),
                    Criteria.LogicalOperartors.And);

            if (districtCollection.Load(criteria) != Status.Success
                || districtCollection.Count == 0)
                return null;

            return districtCollection.First();
        }


        /// <summary>
        /// Reads the file with code page 1252; any exception, such as a missing file, is turned
        /// into Status.UnknownError instead of propagating.
        /// </summary>
        public static Status ImportFromCSV(string fileName, Context context)
        {
            var result = Status.Success;

            try
            {
                using (FileStream readStream = File.OpenRead(fileName))
                {
                    result = ImportFromCSV(readStream, context, Encoding.GetEncoding(1252));
                }
            }
            catch (Exception)
            {
                result = Status.UnknownError;
            }

            return result;
        }


        public static Status ImportFromCSV(Stream stream, Context context, Encoding encoding)
        {
            var result = Status.Success;
            // Finds Canada by its "ca" abbreviation, compared in lowercase; it is passed to every
            // save, which reads its Context and Divisions.
            var canadaCountry = new CountryCollection(context);

            canadaCountry.Load();

            var canada = canadaCountry.FirstOrDefault(x => x.Abbreviation.ToLower() == "ca");

            List<CSVJudicialDistrict> csvDistrict = new List<CSVJudicialDistrict>();

            try
            {

                using (CsvReader csv = new CsvReader(stream, true, encoding: encoding, delimiter: ';'))
                {
                    var districts = new JudicialDistrictCollection(context);

                    // A failed load returns its status before any row is read, so nothing is
                    // imported.
                    result = districts.Load();

                    if (result != Status.Success)
                    {
                        return result;
                    }

             

                    CsvRow row = null;
                    do
                    {
                        row = csv.ReadRow();

                        // A row whose field count differs from the header's is skipped silently;
                        // for the null row, continue jumps to the while condition, which ends the
                        // loop.
                        if (row == null || row.Count != row.Header.Count)
                            continue;

                        csvDistrict.Add(new CSVJudicialDistrict(row));
                    } while (row != null);

                  
                }
            }
            catch (System.Exception)
            {
                // On a read error, every parsed row is dropped: the transaction below runs only on
                // Success, so nothing is saved.
                result = Status.UnknownError;
            }

            if (result == Status.Success)
            {
                // The per-district saves run in one storage transaction. The first failing status,
                // or success, is returned from it and passed back to the caller.
                result = context.Storage.Transaction(() =>
                {
                    var r = Status.Success;

                    foreach (var districtCSV in csvDistrict)
                    {                       
                        // After the break, no later rows are attempted and the failing status
                        // becomes the transaction's result.
                        r = SaveDistrictAndCourtHouse(districtCSV, canada);
                        if (r != Status.Success)
                            break;
                    }

                    return r;
                }, true);
              
            }

            return result;


        }

        /// <summary>
        /// Reuses the district with the same code or creates it with French and English names. It
        /// then adds a single courthouse with no jurisdiction when the juridictions field is "*".
        /// Otherwise it adds one courthouse per listed jurisdiction code found in storage. Each
        /// courthouse gets its own newly saved actor.
        /// </summary>
        private static Status SaveDistrictAndCourtHouse(CSVJudicialDistrict districtCSV, Country canada)
        {
            Status r = Status.Success;
            var context = canada.Context;


            var districts = new JudicialDistrictCollection(context);

            var nameDic = new Dictionary<string,string>(){ {"fr",districtCSV.NomComplete }, { "en", districtCSV.NomCompleteEN } };

            JudicialDistrict district = null;

            // An existing district keeps its stored name; the CSV names are used only when the
            // district is created here.
            districts.Load(new Criterion(MatterEntity.JudicialDistrict,
                                  JudicialDistrictAttributes.JudicialDistrictCode,
                                districtCSV.Code, Filter.Criterion.Operators.Equal));

            if (districts.Count > 0)
            {
                district = districts.First();
            }
            else
            {
                district = new JudicialDistrict(context);

                district.Code = districtCSV.Code;

                district.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("judicial_district_name",nameDic,context);
                
                r = district.Save();
                if (r != Status.Success)
                    return r;
            }

            // Surrounding whitespace is ignored, so " * " also creates the single courthouse, and
            // the code list below is not processed.
            if (districtCSV.Juridictions.Trim() == "*")
            {
                var jc = CreateCourthouseActor(districtCSV, canada, context);

                r = jc.Save();

                if (r != Status.Success)
                    return r;

                var c = new Courthouse(context);

                c.JurisdictionId = null;

                c.Actor = jc;

                c.JudicialDistrict = district;

                r = c.Save();

                return r;
            }

            // Pieces are not trimmed; each is left-padded with zeros to two characters, so "5" is
            // searched as "05" and "12" stays "12".
            foreach (var juridictionCode in districtCSV.Juridictions.Split(','))
            {

                var juridictions = new JurisdictionCollection(context);

                juridictions.Load(new Criterion(MatterEntity.Jurisdiction, JurisdictionAttributes.JurisdictionCode, juridictionCode.PadLeft(2, '0'), Filter.Criterion.Operators.Equal));

                // An unknown code is skipped without error, so a row whose codes all fail to match
                // saves only the district and returns Success.
                if (juridictions.Count == 0)
                    continue;

                // The actor is saved before the courthouse that refers to it; any failure returns
                // at once, and the earlier saves are left to the enclosing transaction.
                var jc = CreateCourthouseActor(districtCSV, canada, context);

                r = jc.Save();

                if (r != Status.Success)
                    return r;

                var courthouse = new Courthouse(context);
                courthouse.Jurisdiction = juridictions.First();
                courthouse.Actor = jc;
                courthouse.JudicialDistrict = district;

                r = courthouse.Save();

                if (r != Status.Success)
                    return r;
            }

            return r;
        }

        /// <summary>
        /// Builds an unsaved French-language courthouse actor with a Canadian headquarters address,
        /// a phone and a fax taken from the CSV row; the caller saves it.
        /// </summary>
        private static MoralActor CreateCourthouseActor(CSVJudicialDistrict districtCSV, Country canada, Context context)
        {
            MoralActor jc = new MoralActor(context, ActorType.Courthouse);
            jc.Name = districtCSV.NomPalaisJustice;
            jc.NameEn = districtCSV.NomPalaisJusticeEN;
            jc.Language = new JCLanguage("fr");

            var moralAddress = new NorthAmericanAddress(jc, context);

            moralAddress.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("moral_address_type", MoralActorAddressSystemIds.Headquarters, context, true);

            moralAddress.CivicAddress = districtCSV.AdresseCivic;
            moralAddress.City = districtCSV.Ville;

            moralAddress.Country = canada;

            // The CSV province is matched case-insensitively against division abbreviations; with
            // no match, Division stays null.
            moralAddress.Division = canada.Divisions.FirstOrDefault(x => x.Abbreviation.Equals(districtCSV.Province, StringComparison.InvariantCultureIgnoreCase));

            // The postal code is built with the lowercase country abbreviation, for example "ca".
            moralAddress.PostalCode = new JCPostalCode(districtCSV.CodePostal, moralAddress.Country.Abbreviation.ToLower());

            jc.Addresses.Add(moralAddress);

            var phone = new Phone(jc, context);
            phone.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("moral_phone_type", MoralPhoneSystemIds.Phone, context, true);

            phone.Number = new JCPhoneNumber(districtCSV.Telephone, "");

            jc.Phones.Add(phone);

            var fax = new Phone(jc, context);
            fax.Type = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("moral_phone_type", MoralPhoneSystemIds.Fax, context, true);

            fax.Number = new JCPhoneNumber(districtCSV.Fax, "");

            jc.Phones.Add(fax);

            // No classification is added to the actor, and the obligatory rule on Classifications
            // is turned off before the caller saves it.
            jc.Classifications.DisableObligatoryRule = true;

            return jc;
        }
    }

    public class CSVJudicialDistrict
    {
        public string Code { get; set; }
        public string NomComplete { get; set; }
        public string NomCompleteEN { get; set; }
        public string NomPalaisJustice { get; set; }
        public string AdresseCivic { get; set; }
        public string Ville { get; set; }
        public string Province { get; set; }
        public string CodePostal { get; set; }
        public string Juridictions { get; set; }
        public string Telephone { get; set; }
        public string Fax { get; set; }
        public string NomPalaisJusticeEN { get; set; }

        /// <summary>
        /// Reads each field by its header name; "juridictions" holds either "*" or a
        /// comma-separated list of jurisdiction codes.
        /// </summary>
        public CSVJudicialDistrict(CsvRow row)
        {
            Code = row["code"];
            NomComplete = row["nom_complet"];
            NomCompleteEN = row["nom_complet_en"];
            NomPalaisJustice = row["nom_palais_justice"];
            NomPalaisJusticeEN = row["nom_palais_justice_en"];
            AdresseCivic = row["adresse_civique"];
            Ville = row["ville"];
            Province = row["province"];
            CodePostal = row["code_postal"];
            Juridictions = row["juridictions"];
            Telephone = row["telephone"];
            Fax = row["fax"];
        }
    }
}
