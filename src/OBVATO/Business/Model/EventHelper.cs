/*
 * Replaces merge fields in an activity or description text with values taken from a matter,
 * choosing French or non-French output by language. The Activity overload reads the activity's own
 * context and matter and writes the merged text back into the activity's description.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Filter.QueryBuilders;
using OBVATO.Core.Identifiers;
using OBVATO.Core.Profile.CoreObjects;
using OBVATO.Core.Types;
using OBVATO.ValriRio.Fields;

namespace OBVATO.Business.Model
{
    public static class EventHelper
    {
        public static void FusionDescription(Activity activity)
        {
            Context context = activity.Context;
            Matter matterRef = activity.Matter;

            activity.Description = FusionDescription(activity.Description, context, matterRef);
        }

        public static string FusionDescription(string description, Context context, Matter matter)
        {
            // Determining which language to use
            string languageCode = matter != null && matter.Language != null ? matter.Language.Code : context.Culture.TwoLetterISOLanguageName;

            // loading values
            FieldLoader90 activityField = new FieldLoader90(context);
            // The matter's language wins. Without a matter or a matter language, the context
            // culture's two-letter code is used, and only "fr" switches the loader to French.
            activityField.IsFrench = languageCode == "fr";
            activityField.EnumerateAllField();
            // Without a matter, the fields are enumerated but no matter values are forced into
            // them.
            if (matter != null) activityField.ForceValues(matter);
            CSRFusionHelper fHelper = new CSRFusionHelper(activityField, context);
            description = fHelper.FusionText(description);
            return description;
        }
    }
}
