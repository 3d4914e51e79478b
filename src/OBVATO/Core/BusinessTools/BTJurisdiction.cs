/*
 * Looks up a jurisdiction by the jurisdiction part of a Quebec court number, and imports
 * jurisdictions from a semicolon-delimited CSV with one row per code and language. The stream
 * import first loads every stored jurisdiction. It then passes each complete row to Sync, which
 * either writes the row's language text into a matching jurisdiction or adds a new one to the
 * in-memory collection. The whole collection is saved once at the end, so later rows for a code
 * find the jurisdiction added by earlier rows.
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
    public static class BTJurisdiction
    {
        /// <summary>
        /// An invalid court number yields null without querying storage.
        /// </summary>
        public static Jurisdiction GetFromQCCourtNumber(string number, Context context, string language = null)
        {
            var partialQuebecNumber = new JCQuebecPartialCourtNumber(number);

            if (!partialQuebecNumber.IsValid)
                return null;

            return GetFromQCCourtNumber(partialQuebecNumber, context, language);
        }

        /// <summary>
        /// Matches on the jurisdiction code taken from the number; a failed load or no match yields
        /// null, otherwise the first match is returned.
        /// </summary>
        public static Jurisdiction GetFromQCCourtNumber(JCQuebecPartialCourtNumber number, Context context, string language = null)
        {
            var collection = new JurisdictionCollection(context);
            language = language ?? context.Culture.TwoLetterISOLanguageName;

            var criteria = new Criteria();

            criteria.Add(new Criterion(MatterEntity.Jurisdiction,
                                JurisdictionAttributes.JurisdictionCode,
                                number.JurisdictionNumber, Filter.Criterion.Operators.Equal),
                    Criteria.LogicalOperartors.And);

            if (collection.Load(criteria) != Status.Success || collection.Count == 0)
                return null;

            return collection.First();
        }


        /// <summary>
        /// Reads the file with code page 1252; any exception becomes Status.UnknownError.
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

            try
            {

                using (CsvReader csv = new CsvReader(stream, true, encoding: encoding, delimiter: ';'))
                {
                    var jurisdictionCollection = new JurisdictionCollection(context);
                    
                    // All stored jurisdictions are loaded first so that Sync can match row codes
                    // against them; a failed load returns before any row is read.
                    result = jurisdictionCollection.Load();

                    if (result != Status.Success)
                    {
                        return result;
                    }

                    List<CSVJurisdiction> jurisReaded = new List<CSVJurisdiction>();
 
                    CsvRow row = null;
                    do
                    {
                        row = csv.ReadRow();

                        if (row == null || row.Count != row.Header.Count)
                            continue;

                        Sync(row, jurisdictionCollection,ref jurisReaded);
                    } while (row != null);

                    // The single save happens only after every row is read; an exception while
                    // reading skips it and returns UnknownError.
                    result = jurisdictionCollection.Save();
                }
            }
            catch (System.Exception)
            {
                result = Status.UnknownError;
            }


            return result;
        }

        /// <summary>
        /// Merges one row into the collection. For example, rows "01;fr;..." then "01;en;..." first
        /// create jurisdiction 01 with a French name. The second row then finds 01 in the
        /// collection and sets only the English name.
        /// </summary>
        private static void Sync(CsvRow row, JurisdictionCollection jurisdictions,ref List<CSVJurisdiction> jurisReaded)
        {
            CSVJurisdiction jurisCSV = new CSVJurisdiction(row);

            jurisReaded.Add(jurisCSV);

            // A row whose code already exists in the collection, loaded or added earlier in this
            // import, updates that jurisdiction instead of creating another.
            if(jurisReaded.FirstOrDefault(x=> x.Code == jurisCSV.Code && x.Langue != jurisCSV.Langue) != null
                || jurisdictions.FirstOrDefault(x => x.Code == jurisCSV.Code) != null)
            {
                var juris = jurisdictions.FirstOrDefault(x => x.Code == jurisCSV.Code);
                if(juris != null)
                {
                   // The language key is lowercased, so "FR" and "fr" write the same entry, and a
                   // repeated code and language overwrites the earlier name.
                   juris.CourtName[jurisCSV.Langue.ToLower()] = jurisCSV.Nom;
                   if(!string.IsNullOrEmpty(jurisCSV.Chambre))
                   {
                       // A missing Chamber is created with this one language; an existing one gets
                       // this language set. An empty chambre leaves the chamber untouched.
                       if(juris.Chamber == null)
                           {
                               var chambreDic = new Dictionary<string, string>() { { jurisCSV.Langue.ToLower(), jurisCSV.Chambre } };
                               juris.Chamber = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("jurisdiction_court_name",chambreDic, jurisdictions.Context);
                           }
                        else
                            juris.Chamber[jurisCSV.Langue.ToLower()] = jurisCSV.Chambre;
                   }
                }
                
            }
            else
            {
                // A new jurisdiction gets a Chamber only when the row's chambre is non-empty; it
                // is saved later with the whole collection.
                var courtNameDic = new Dictionary<string, string>() { {jurisCSV.Langue.ToLower(),jurisCSV.Nom } };

                var juris = new Jurisdiction(jurisdictions.Context);
                juris.Code = jurisCSV.Code;
                juris.CourtName = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("jurisdiction_court_name", courtNameDic, jurisdictions.Context);

                courtNameDic = new Dictionary<string, string>() { { jurisCSV.Langue.ToLower(), jurisCSV.Chambre } };

                if (!string.IsNullOrEmpty(jurisCSV.Chambre))
                    juris.Chamber = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("jurisdiction_court_name", courtNameDic, jurisdictions.Context);


                jurisdictions.Add(juris);
            }
        }
    }

    public class CSVJurisdiction
    {
        public string Code { get; set; }
        public string Langue { get; set; }
        public string Nom { get; set; }
        public string Chambre { get; set; }

        /// <summary>
        /// Reads the four fields by header name: code, langue, nom and chambre.
        /// </summary>
        public CSVJurisdiction(CsvRow row)
        {
            Code = row["code"];
            Langue = row["langue"];
            Nom = row["nom"];
            Chambre = row["chambre"];
        }
    }

}
