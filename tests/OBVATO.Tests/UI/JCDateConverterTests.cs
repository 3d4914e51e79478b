using System;
using System.Globalization;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using Xunit;

namespace OBVATO.Tests.UI
{
    public class JCDateConverterTests
    {
        /// <summary>
        /// A date edited in a list column shown in the firm's day-first format is read back as the
        /// date shown, not with day and month swapped by the month-first culture.
        /// </summary>
        [Fact]
        public void DateShownInTheFirmsFormatIsReadBackAsShown()
        {
            CultureInfo threadCulture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                Context context = new Context() { Culture = new CultureInfo("en-US") };
                context.ApplicationSettings.DateFormat = "dd/MM/yyyy";
                DateTime date = new DateTime(2024, 3, 4, 14, 30, 0);

                JCDateConverter dateConverter = new JCDateConverter();
                object text = dateConverter.Convert(date.Date, typeof(string), context, context.Culture);
                Assert.Equal("04/03/2024", text);
                Assert.Equal(date.Date, dateConverter.ConvertBack(text, typeof(DateTime?), context, context.Culture));

                JCDateTimeConverter dateTimeConverter = new JCDateTimeConverter(context);
                text = dateTimeConverter.Convert(date, typeof(string), null, context.Culture);
                Assert.Equal(date, dateTimeConverter.ConvertBack(text, typeof(DateTime?), null, context.Culture));
            }
            finally
            {
                CultureInfo.CurrentCulture = threadCulture;
            }
        }
    }
}
