/*
 * Drives AuthenticatioAPIClient against a local HTTP server that records every request it
 * receives. Login posts a password grant to the token endpoint and keeps the returned tokens in
 * AuthInfo. Later calls carry the access token as a bearer header and the EntityKey as an Entity
 * header. A token close to expiry is first renewed with a refresh grant, and a refused login
 * clears the tokens an earlier login stored.
 */
using System;
using System.Linq;
using OBVATO.AuthenticationApi.Client;
using OBVATO.Tests.Support;
using OBVATO.WebApi.Client;
using Xunit;

namespace OBVATO.Tests.AuthenticationApi
{
    /// <summary>
    /// The web API sign-in (OBVATO.AuthenticationApi.Client and OBVATO.WebApi.Client): the password grant posted to the token endpoint, the
    /// tokens kept and sent with later calls, their refresh and a refused sign-in.
    /// </summary>
    public class AuthenticationApiClientTests
    {
        /// <summary>
        /// Builds the body of a successful token response from the given access token, refresh
        /// token and lifetime in seconds, for the server lambdas below.
        /// </summary>
        private static Tuple<int, string> Token(string access, string refresh, int expiresIn)
        {
            return Tuple.Create(200, "{\"access_token\":\"" + access + "\",\"refresh_token\":\"" + refresh +
                "\",\"expires_in\":" + expiresIn + ",\"token_type\":\"bearer\"}");
        }

        [Fact]
        public void LoginKeepsTheTokensAndSendsThemWithTheNextCalls()
        {
            // Any path other than the token endpoint answers 200 with an empty JSON object, which
            // is enough for the ping to count as OK.
            using (var server = new LocalHttpServer(call => call.Path == "/token" ? Token("A1", "R1", 3600) : Tuple.Create(200, "{}")))
            {
                var client = new AuthenticatioAPIClient(server.Url) { EntityKey = "E1" };

                ApiResponse login = client.Login("marie", "s3cret", null);
                ApiResponse ping = client.Get(new Request("api/ping"));

                Assert.True(login.OK);
                Assert.True(ping.OK);
                Assert.Equal("A1", client.AuthInfo.AccessToken);
                Assert.Equal("R1", client.AuthInfo.RefreshToken);
                // Calls[0] is the token request that Login made, and Calls.Last() is the ping made
                // after it.
                var tokenCall = server.Calls[0];
                Assert.Equal("POST", tokenCall.Method);
                Assert.Contains("grant_type=password", tokenCall.Body);
                Assert.Contains("username=marie", tokenCall.Body);
                var apiCall = server.Calls.Last();
                Assert.Equal("/api/ping", apiCall.Path);
                Assert.Equal("Bearer A1", apiCall.Headers["Authorization"]);
                Assert.Equal("E1", apiCall.Headers["Entity"]);
            }
        }

        [Fact]
        public void ATokenAboutToExpireIsRefreshedBeforeTheNextCall()
        {
            int tokens = 0;
            using (var server = new LocalHttpServer(call =>
            {
                if (call.Path != "/token")
                    return Tuple.Create(200, "{}");
                tokens++;
                // The first token lives only 30 seconds, so the client asks for a new one before
                // the ping; the second token lasts an hour.
                return tokens == 1 ? Token("A1", "R1", 30) : Token("A2", "R2", 3600);
            }))
            {
                var client = new AuthenticatioAPIClient(server.Url);
                client.Login("marie", "s3cret", null);

                client.Get(new Request("api/ping"));

                // Three requests in order: the login, the refresh sent with R1, then the ping
                // carrying the renewed A2.
                Assert.Equal(3, server.Calls.Count);
                Assert.Contains("grant_type=refresh_token", server.Calls[1].Body);
                Assert.Contains("refresh_token=R1", server.Calls[1].Body);
                Assert.Equal("Bearer A2", server.Calls[2].Headers["Authorization"]);
            }
        }

        [Fact]
        public void ARefusedLoginDropsTheTokensOfTheEarlierOne()
        {
            int tokens = 0;
            // The counter goes up on every request, whatever its path: the first request gets
            // tokens and every later one gets a 400 invalid_grant.
            using (var server = new LocalHttpServer(call => ++tokens == 1 ? Token("A1", "R1", 3600) : Tuple.Create(400, "{\"error\":\"invalid_grant\"}")))
            {
                var client = new AuthenticatioAPIClient(server.Url);
                client.Login("marie", "s3cret", null);
                int errors = 0;

                // The error callback must run exactly once for the refused grant.
                client.Login("marie", "wrong", (sender, e) => errors++);

                Assert.Equal(1, errors);
                Assert.False(client.AuthInfo.IsConnected());
                // The refresh token from the first login must be gone, not just the connection.
                Assert.Null(client.AuthInfo.RefreshToken);
            }
        }
    }
}
