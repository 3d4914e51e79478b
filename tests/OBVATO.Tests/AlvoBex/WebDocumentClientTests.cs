/*
 * Checks two parts of the AlvoBex client. A report download whose request fails must return false
 * even when a file already sits at the target path. Copying a content group must give the copy its
 * own copies of the part links, not the same objects.
 */
using System;
using System.IO;
using System.Linq;
using AlvoBex.Client;
using OBVATO.Tests.Support;
using OBVATO.Utilities;
using Xunit;

namespace OBVATO.Tests.AlvoBex
{
    /// <summary>
    /// The web service's document client (AlvoBex.Client): report files downloaded to a path and copies
    /// of the contents of the template library.
    /// </summary>
    public class WebDocumentClientTests
    {
        [Fact]
        public void AReportWhoseRequestFailsIsNotReportedAsTheOlderFileAtItsPath()
        {
            // GetTempFileName creates an empty file, so a result based only on the file being
            // there would read as success; the finally block deletes it whatever the outcome.
            string path = Path.GetTempFileName();
            try
            {
                // Only the token endpoint answers with tokens and every other request gets status
                // 500, so the sign-in succeeds and the report request fails.
                using (var server = new LocalHttpServer(call => call.Path == "/token"
                    ? Tuple.Create(200, "{\"access_token\":\"A1\",\"refresh_token\":\"R1\",\"expires_in\":3600,\"token_type\":\"bearer\"}")
                    : Tuple.Create(500, "")))
                {
                    var api = new AlvoBexClient(server.Url, server.Url);
                    api.AuthenticationAPI.Login("marie", "s3cret", null);

                    Assert.False(ATGeneral.GetPersonsXlsDetails(api, path));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AGroupIsCopiedWithItsPartLinks()
        {
            var group = new ContentGroupViewModel { Name = "Letters", PartLinks = new ObservableItemCollection<ContentPartViewModel>() };
            group.PartLinks.Add(new ContentPartViewModel { ContentId = 7, Rank = 1 });

            var copy = (ContentGroupViewModel)group.Copy();

            Assert.Equal(7, copy.PartLinks.Single().ContentId);
            // NotSame shows the link itself was copied rather than shared between the two groups.
            Assert.NotSame(group.PartLinks.Single(), copy.PartLinks.Single());
        }
    }
}
