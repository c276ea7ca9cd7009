/*
 * Runs API endpoint classes and client services against the server that ServerFixture provides,
 * checking both their results and the lines the server prints. A sign-in stores the user token in
 * ConnectionStatus, and the endpoint calls that follow in a test use it, so each test signs in
 * first. Some tests point the shared connection at an unreachable host and restore it in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using API.Connection;
using API.Endpoints;
using Newtonsoft.Json;
using Services.Sharing;
using Services.Storage;
using Services.Wallet;
using Shared.Enums;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, which these tests need because they
    /// share static connection state and server accounts.
    /// </summary>
    [Collection("server")]
    public class ApiTests
    {
        private readonly ServerFixture server;

        public ApiTests(ServerFixture server) => this.server = server;

        [Fact]
        public void SignInGivesTokensAndUserAndRefusesWrongPassword()
        {
            var response = server.SignIn("Anna@firma.pl", "Anna-haslo-1");
            Assert.True(response.Success);
            Assert.Equal(response.UserAuthToken, ConnectionStatus.AuthenticationToken);
            Assert.Equal(("Anna", "Nowak", true), (response.User.First, response.User.Last, response.User.IsAdmin));
            Assert.Equal(Subscription.Pro, response.Company.SubscriptionType);

            // The server matches emails ignoring case, so the lower-case address still finds Anna
            // and only the wrong password causes the refusal.
            var refused = server.SignIn("anna@firma.pl", "Anna-haslo-2");
            Assert.False(refused.Success);
            Assert.NotEmpty(refused.Error);
        }

        [Fact]
        public void UploadedKeysComeBackAndSharingContextSortsRecipients()
        {
            var marek = server.SignIn("marek@biuro.pl", "Marek-haslo-1");
            var upload = UploadEndpoint.PostAsync(marek.InstallAuthToken, "marek-public", "marek-private", "biuro-public", "biuro-private").Result;
            // Company keys are stored only for a company admin, so this test expects Marek to be
            // one. The second sign-in shows the keys persist.
            Assert.Equal(("marek-public", "biuro-private"), (upload.Keys.Personal.Public, upload.Keys.Company.Private));
            Assert.Equal("biuro-public", server.SignIn("marek@biuro.pl", "Marek-haslo-1").Keys.Company.Public);

            server.SignIn("jan@poczta.pl", "Jan-haslo-1");
            // With NO_RESTRICT the server skips the Free-plan check, so any problem here comes
            // from the address form, a missing account or missing keys.
            var sharing = new SharingContext(DownloadKeysMode.NO_RESTRICT, new List<string> { "marek@biuro.pl", "kasia@biuro.pl", "nikt@poczta.pl", "zly-adres" });
            sharing.Process().Wait();
            Assert.Equal(new[] { "marek@biuro.pl" }, sharing.CanEncryptFor);
            // These are Marek's own key and his company's key from the upload above, both listed
            // for his one address.
            Assert.Equal(new[] { "marek-public", "biuro-public" }, sharing.PublicRSAKeys.Select(key => key.Item2));
            Assert.Equal(new[] { "kasia@biuro.pl", "nikt@poczta.pl" }, sharing.SharingProblems.Select(problem => problem.Item1));
            Assert.Equal("zly-adres", sharing.InvalidEmailProblems.Single().Item1);
        }

        [Fact]
        public void PaidDispatchBlocksAndChargesTheWalletAndRefusesShortBalance()
        {
            server.SignIn("jan@poczta.pl", "Jan-haslo-1");
            var wallet = WalletService.CreateNewWalletContext().Result;
            Assert.True(wallet.Item1);
            var context = wallet.Item2;
            Assert.Equal(0.5, context.ReceiverReward);
            context.ReceiverRewardInput = "1,5";
            context.ReceiverCounter = 2;
            Assert.Equal((5.0, 2.0, 7.0), (context.TotalBalance, context.OperatorTax, context.TotalDispatchCost));
            Assert.False(context.CanSend);
            context.ReceiverRewardInput = "0.5";
            Assert.True(context.CanSend);

            // The server blocks the recipient count times (MsgCost minus MsgReward plus
            // openingPrice). openingPrice is 50 here, and 500 blocked for 2 recipients means 250
            // each, so Jan's cost minus reward is 200.
            var init = SendInitEndpoint.PostAsync(false, new List<string> { "anna@firma.pl", "piotr@firma.pl" }, 7, Guid.NewGuid().ToString(), "a.spcf", (int)(context.ReceiverReward * 100)).Result;
            Assert.True(init.Success);
            Assert.Equal(500, WalletStatusEndpoint.PostAsync().Result.PersonalBlocked);
            Assert.True(SendConfirmEndpoint.PostAsync(init.ConfirmationToken).Result.Success);
            var after = WalletStatusEndpoint.PostAsync().Result;
            // Confirming removes the 500 from Blocked and Balance alike, so both reaching 0 means
            // Jan started with exactly 500.
            Assert.Equal((0, 0), (after.PersonalBalance, after.PersonalBlocked));

            server.SignIn("ewa@poczta.pl", "Ewa-haslo-1");
            // Ewa's personal wallet is short, and the company wallet is refused either because she
            // has no access to it or because it is short.
            Assert.False(SendInitEndpoint.PostAsync(false, new List<string> { "jan@poczta.pl" }, 7, "id", "a.spcf", 0).Result.Success);
            Assert.False(SendInitEndpoint.PostAsync(true, new List<string> { "jan@poczta.pl" }, 7, "id", "a.spcf", 0).Result.Success);
        }

        [Fact]
        public void UpdateIsNeededOnlyForAnOlderVersion()
        {
            server.SignIn("piotr@firma.pl", "Piotr-haslo-1");
            Assert.True(UpdateEndpoint.PostAsync("0.9.1.0").Result.NeedUpdate);
            var current = UpdateEndpoint.PostAsync("1.0.0.0").Result;
            Assert.False(current.NeedUpdate);
            Assert.Equal("Firma", current.Company.Name);
        }

        [Fact]
        public void NoServerMeansOfflineAndReAuthAsksForSignIn()
        {
            try
            {
                // Nothing answers on this port, so the call fails without a reply and marks the
                // client offline without asking for sign-in.
                ServerFixture.Connect("http://127.0.0.1:9");
                var response = WalletStatusEndpoint.PostAsync().Result;
                Assert.False(response.Success);
                Assert.True(ConnectionStatus.Offline);
                Assert.False(ConnectionStatus.NeedAuthentication);
            }
            finally
            {
                ServerFixture.Connect(server.Host);
            }

            // An unknown token still reaches the server, whose answer carries ReAuth, so the
            // client stays online but asks for sign-in until the next sign-in.
            ConnectionStatus.AuthenticationToken = "stale";
            Assert.False(WalletStatusEndpoint.PostAsync().Result.Success);
            Assert.False(ConnectionStatus.Offline);
            Assert.True(ConnectionStatus.NeedAuthentication);
            server.SignIn("jan@poczta.pl", "Jan-haslo-1");
            Assert.False(ConnectionStatus.NeedAuthentication);
        }

        [Fact]
        public void DecryptConfirmationStoredOfflineIsReplayedByProcess()
        {
            var user = server.SignIn("jan@poczta.pl", "Jan-haslo-1").User.Id;
            UnitStorageService.RegisterUnitStorage("decrypt_confirm_test", user, UnitStorageService.DecryptConfirmServiceFunctionAsync);
            var fileId = Guid.NewGuid().ToString();
            var sameMillisecond = Enumerable.Range(0, 4).Select(_ => Guid.NewGuid().ToString()).ToList();
            try
            {
                // While offline, the add-record call stores its unit on disk. Four more units are
                // stored in parallel, and the count of 5 below shows each one gets its own file.
                ServerFixture.Connect("http://127.0.0.1:9");
                UnitStorageService.DecryptConfirmServiceAddRecordAsync("decrypt_confirm_test", user, fileId).Wait();
                Parallel.ForEach(sameMillisecond, id => UnitStorageService.StoreUnitData("decrypt_confirm_test", user, JsonConvert.SerializeObject(new UnitStorageService.DecryptConfirmDataUnit { FileGUID = id })));
            }
            finally
            {
                ServerFixture.Connect(server.Host);
            }
            var stored = Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daltaria/services/unit_st/decrypt_confirm_test", user));
            Assert.Equal(5, stored.Length);
            Assert.False(server.Printed(fileId));

            // A call that reaches the server clears Offline, as the previous test shows, before
            // Process replays the stored units.
            WalletStatusEndpoint.PostAsync().Wait();
            UnitStorageService.Process();
            // The server logs each replay as "confirmed" followed by the file id and its time.
            Assert.All(sameMillisecond.Append(fileId), id => Assert.True(server.Printed("confirmed " + id)));
            Assert.DoesNotContain(stored, File.Exists);
        }

        [Fact]
        public void CrashReportBackupRemindAndLogReportReachTheServer()
        {
            server.SignIn("ewa@poczta.pl", "Ewa-haslo-1");
            Assert.True(CrashEndpoint.PostAsync("{\"Message\":\"boom\"}").Result.Success);
            // The JSON above is 18 characters. The crash route needs no session, so no email comes
            // before the text.
            Assert.True(server.Printed("/api/crash-report crash (18 chars)"));

            // NeedBackup stays true until a backup is stored under that exact email.
            Assert.True(BackupEndpoint.GetAsync("ewa@poczta.pl").Result.NeedBackup);
            Assert.True(BackupEndpoint.PostAsync("{\"settings\":1}", "ewa@poczta.pl").Result.Success);
            Assert.False(BackupEndpoint.GetAsync("ewa@poczta.pl").Result.NeedBackup);

            Assert.True(RemindEndpoint.PostAsync("jan@poczta.pl", 1, "Przypomnienie").Result.Success);
            Assert.True(LogEndpoint.PostAsync("daltaria.log", "linia").Result.Success);
            // Session routes print the path, the caller's email, then the route's own text;
            // "linia" is 5 characters.
            Assert.True(server.Printed("/api/remind ewa@poczta.pl reminded jan@poczta.pl type 1"));
            Assert.True(server.Printed("/api/log-report ewa@poczta.pl log daltaria.log (5 chars)"));
        }
    }
}
