/*
 * Reads a tab-separated text file with one rate per line. Each rate's end is chained to the next
 * rate's start, and the whole set is saved at once.
 */
namespace OBVATO.Core.BusinessTools
{
    using System;
    using System.Globalization;

    using OBVATO.Core.DataAccess;
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Filter;
    using OBVATO.Core.Storage;
    using System.IO;

    public static class BTInterestRate
    {
        public static Status ImportInterestRate(Context context, string fileName)
        {
            Status status = Status.Success;

            CultureInfo cultureInfo = CultureInfo.InvariantCulture;
            // A missing file returns InvalidArguments before anything is read or saved.
            if (!File.Exists(fileName))
            {
                return Status.InvalidArguments;
            }
            try
            {
                InterestRateCollection rates = new InterestRateCollection(context);
                rates.Clear(); // On ne veut pas de résidu de taux dans le système
                string[] lines = File.ReadAllLines(fileName);
                InterestRate lastRate = null;
                foreach (string line in lines)
                {
                    InterestRate rate = new InterestRate(context);
                    // Each line needs a dd-MM-yyyy date, a whole number that is divided by 100
                    // (525 becomes 5.25) and a reference. A bad or short line throws, and the
                    // method returns UnknownError with nothing saved.
                    string[] fields = line.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    rate.Start = DateTime.ParseExact(fields[0], "dd-MM-yyyy", cultureInfo);
                    if (lastRate != null)
                    {
                        // Lines must be in date order, because each rate ends where the next
                        // line's rate starts.
                        lastRate.End = rate.Start;
                    }
                    rate.YearlyRate = (decimal)int.Parse(fields[1]) / 100.0m;
                    rate.Reference = fields[2].Trim();
                    rates.Add(rate);
                    lastRate = rate;
                }


                // The last rate has no successor, so it ends three months after its start, or
                // tomorrow if that date has passed. An empty file leaves lastRate null, which
                // throws and returns UnknownError.
                if (lastRate.Start.HasValue)
                {
                    lastRate.End = lastRate.Start.Value.AddMonths(3);
                }
                if (lastRate.End <= DateTime.Now)
                {
                    lastRate.End = DateTime.Now.Date + TimeSpan.FromDays(1);
                }

                status = rates.Save();
            }
            catch (Exception)
            {
                status = Status.UnknownError;
            }
            return status;
        }
    }
}
