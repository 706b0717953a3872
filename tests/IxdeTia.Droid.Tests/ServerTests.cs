using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using SQLite;
using Xunit;

namespace IxdeTia.Droid.Tests
{
    /// <summary>
    /// The web API stand-in and the Host run as their users run them, as child processes: the
    /// server on the app's API host, the Host with a new data folder for each install.
    /// </summary>
    public class ServerTests
    {
        static readonly string Output = AppContext.BaseDirectory;

        // The server project's build beside this one (…/tests/IxdeTia.Droid.Tests/bin/CONFIG/net10.0/).
        static Process StartServer(string arguments = "")
        {
            var framework = new DirectoryInfo(Output.TrimEnd(Path.DirectorySeparatorChar));
            var root = framework.Parent.Parent.Parent.Parent.Parent.FullName;
            var server = AndroidHost.Start(Path.Combine(root, "stubs", "ApiServer", "bin", framework.Parent.Name, framework.Name, "IxdeTia.ApiServer.dll"), arguments);
            using var client = new HttpClient();
            for (var tries = 0; ; tries++)
            {
                try
                {
                    if (client.GetAsync("http://localhost:5080/api/v1/countries").Result.IsSuccessStatusCode)
                        return server;
                }
                catch (AggregateException) when (tries < 100)
                {
                    System.Threading.Thread.Sleep(200);
                }
            }
        }

        /// <summary>The layout choice after signing in or up: the seeded setup, its hold sets, its angle.</summary>
        static readonly string[] ChooseTheLayout =
        {
            "pick #1 0", "wait 1", "row LstVwHoldsets 0 #1", "row LstVwHoldsets 1 #1", "row LstVwHoldsets 2 #1", "pick #2 0",
            "tap APPLY", "wait 3", "tap APPLY SETUP", "wait 2", "answer accept", "wait 6", "show"
        };

        [Fact]
        public void ANewUserSignsUpAndOnAnotherInstallSignsInAndTheFirstSyncFillsTheTables()
        {
            using var server = StartServer();
            try
            {
                var user = "climber" + Guid.NewGuid().ToString("N").Substring(0, 6);
                var signUp = AndroidHost.RunHost(AndroidHost.NewInstall(), 60, new[]
                {
                    "tap SIGN UP", "wait 1", "tap CONTINUE", "answer accept",
                    "type TxtUsername setter", "type TxtNickname Climb", "type TxtFirstname Ann", "type TxtLastname Smith",
                    "type TxtCity Leeds", "pick pkrCountry United Kingdom", "type TxtEmail ann@example.com", "type TxtPassword secret123",
                    "tap CONTINUE", "wait 1", "tap AGREE & REGISTER", "wait 2", "show",
                    $"type TxtUsername {user}", "tap AGREE & REGISTER", "wait 4", "show"
                }.Concat(ChooseTheLayout).ToArray());
                Assert.Contains("alert: IxdeTia: One or more fields are not valid", signUp);
                Assert.Contains("The username setter is already taken.", signUp);
                Assert.Contains("page Holdsetup", signUp);
                Assert.Contains("list LstVwProblems: 7 rows", signUp);
                Assert.Contains("FIRST LIGHT · 6B+ · SAMSET", signUp);

                // Meanwhile the user logs an ascent and keeps a list (on another device).
                using (var client = new HttpClient())
                {
                    var token = client.PostAsync("http://localhost:5080/api/v1/token", new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        ["grant_type"] = "password", ["username"] = user, ["password"] = "secret123", ["client_id"] = "IxdeTia"
                    })).Result.Content.ReadAsStringAsync().Result;
                    client.DefaultRequestHeaders.Add("Authorization", "BEARER " + JsonDocument.Parse(token).RootElement.GetProperty("access_token").GetString());
                    foreach (var (path, body) in new[]
                    {
                        ("logbookentry/add", "{\"Problem\":{\"ApiId\":101},\"NumberOfTries\":\"Flashed\",\"DateClimbed\":\"2026-12-01T10:00:00\"}"),
                        ("list/add", "{\"Name\":\"Projects\",\"HoldsetupId\":15,\"ConfigurationId\":1,\"Items\":[102,103]}")
                    })
                    {
                        var response = client.PostAsync("http://localhost:5080/api/v1/" + path, new StringContent(body, Encoding.UTF8, "application/json")).Result;
                        Assert.True(response.IsSuccessStatusCode, path);
                    }
                }

                var install = AndroidHost.NewInstall();
                var signIn = AndroidHost.RunHost(install, 60, new[]
                {
                    "tap LOG IN", "wait 1", $"type TxtUsername {user}", "type TxtPassword wrongpass1", "tap SIGN IN", "wait 2", "show",
                    "type TxtPassword secret123", "tap SIGN IN", "wait 4", "show"
                }.Concat(ChooseTheLayout).ToArray());
                Assert.Contains("The user name or password is incorrect.", signIn);
                Assert.Contains("page Holdsetup", signIn);
                Assert.Contains("list LstVwProblems: 7 rows", signIn);

                using var database = new SQLiteConnection(Path.Combine(install, "Documents", "moon.db"));
                int Count(string sql) => database.ExecuteScalar<int>(sql);
                Assert.Equal(1, Count("select count(*) from holdsetup where apiid = 15"));
                Assert.Equal(7, Count("select count(*) from problem"));
                Assert.Equal(1, Count("select count(*) from logbookentry"));
                Assert.Equal(1, Count("select count(*) from mylist where name = 'Projects'"));
                // A first sign-in records the user, so the next user's sign-in wipes this one's data.
                Assert.Equal(1, Count("select count(*) from settings s join climber c on s.lastknownid = c.userid"));
            }
            finally
            {
                server.Kill();
            }
        }

        static readonly string[] SignInAsTheAdmin =
            new[] { "tap LOG IN", "wait 1", "type TxtUsername wallmod", "type TxtPassword Wallmod123!", "tap SIGN IN", "wait 4" }.Concat(ChooseTheLayout).ToArray();

        [Fact]
        public void WithQualifiersLiveAnInstallAssessesThenGetsTheAdminsEditsAndBetaVideoAndStartsOnTheMastersSplash()
        {
            using var server = StartServer("--MastersQualifiersLive true");
            try
            {
                // One install takes the assessment with max BLACK MAGIC, open past the app's system-settings poll.
                var install = AndroidHost.NewInstall();
                var assessing = Task.Run(() => AndroidHost.RunHost(install, 120, SignInAsTheAdmin.Concat(new[]
                {
                    "menu", "wait 1", "row list 2", "wait 3", "tap START A NEW ASSESSMENT", "wait 2", "pick #1 MALE", "type #1 30",
                    "type #2 180", "type #3 70", "type #4 182", "pick #2 Bouldering", "pick #3 3 days", "pick #4 7B+", "pick #5 7A", "tap forward.png", "wait 3",
                    "row LstVwProblems 0", "wait 2", "tap forward.png", "wait 2", "pick pkrNumberOfTries 2nd try", "tap forward.png", "wait 2", "tap forward.png", "wait 2",
                    "type #1 20", "tap forward.png", "wait 2", "show"
                }).ToArray()));

                // Meanwhile, after that install's first sync, the admin on another install renames and regrades one
                // problem, deletes another and adds a beta video to a third.
                var admin = AndroidHost.RunHost(AndroidHost.NewInstall(), 120, new[] { "wait 10" }.Concat(SignInAsTheAdmin).Concat(new[]
                {
                    "row LstVwProblems 4", "wait 1", "tap MIXED FEELINGS, 6C+", "wait 1", "show", "tap Edit", "wait 2", "type #1 MIXED BAG", "pick #1 7A",
                    "tap Update problem", "answer accept", "wait 3", "answer accept", "back", "wait 1",
                    "row LstVwProblems 2", "wait 1", "tap EASY TIGER, 6B+", "wait 1", "tap Delete", "answer accept", "wait 3", "answer accept",
                    "menu", "wait 1", "row list 5", "wait 2", "row LstVwProblems 4", "wait 1", "type #1 https://www.instagram.com/p/YbrBeta1", "tap ADD BETA VIDEO", "wait 3"
                }).ToArray());
                Assert.Contains("button \"Edit\"", admin);
                Assert.Contains("alert: IxdeTia: Updated problem MIXED BAG", admin);
                Assert.Contains("alert: IxdeTia: EASY TIGER removed.", admin);
                Assert.Contains("alert: IxdeTia: The beta video was added to YELLOW BRICK ROAD.", admin);

                var endurance = assessing.Result;
                endurance = endurance.Substring(endurance.LastIndexOf("> show"));
                Assert.Contains("CHOOSE YOUR STRENGTH ENDURANCE PROBLEM", endurance);
                Assert.Contains("LONG HAUL, 7A+", endurance);

                var again = AndroidHost.RunHost(install, 60, new[]
                {
                    "show", "tap NOT NOW", "wait 2", "tap Refresh", "wait 4", "show"
                });
                Assert.Contains("page MBMasters", again);
                Assert.Contains("MIXED BAG · 7A · SAMSET", again);
                Assert.DoesNotContain("EASY TIGER", again);
                // What the BETA VIDEOS filter reads.
                using var database = new SQLiteConnection(Path.Combine(install, "Documents", "moon.db"));
                Assert.Equal(new[] { "YELLOW BRICK ROAD" }, database.QueryScalars<string>("select name from problem where hasbetavideo = 1"));
                // The assessment resumes with the max problem's tries and the added weight.
                Assert.Equal("2nd try", database.ExecuteScalar<string>("select numberoftries from assessmentproblem where assessmentproblemtype = 1"));
                Assert.Equal("20", database.ExecuteScalar<string>("select addedweight from assessment"));
            }
            finally
            {
                server.Kill();
            }
        }
    }
}
