/*
 * Runs end-to-end scenarios against the API server stub and the Host, both started as dotnet child
 * processes. StartServer launches the server and polls until it answers. RunHost gives an
 * install's data folder a list of typed commands and returns what was printed, and SignedIn and
 * Post act as the same users from another device through the HTTP API. Assertions read the Host's
 * printed listings and the install's SQLite file. Each test starts its own server on the fixed
 * port 5080 and kills it in finally, which works only because the assembly turns off test
 * parallelization.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using IxdeTia.Shared;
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
        /// <summary>
        /// The path ends with a separator, which StartServer trims off before it walks up the
        /// parent folders.
        /// </summary>
        static readonly string Output = AppContext.BaseDirectory;

        // The server project's build beside this one (…/tests/IxdeTia.Droid.Tests/bin/CONFIG/net10.0/).
        static Process StartServer(string arguments = "")
        {
            var framework = new DirectoryInfo(Output.TrimEnd(Path.DirectorySeparatorChar));
            // Worked example: with the base folder …/tests/IxdeTia.Droid.Tests/bin/Debug/net10.0,
            // framework is net10.0, and five parents up (Debug, bin, IxdeTia.Droid.Tests, tests,
            // then their parent) is the repository root. The dll is then looked for under
            // stubs/ApiServer/bin/Debug/net10.0, so both projects must be built with the same
            // configuration and framework.
            var root = framework.Parent.Parent.Parent.Parent.Parent.FullName;
            var server = AndroidHost.Start(Path.Combine(root, "stubs", "ApiServer", "bin", framework.Parent.Name, framework.Name, "IxdeTia.ApiServer.dll"), arguments);
            using var client = new HttpClient();
            // Polls the countries endpoint until it answers with success. A refused connection
            // comes out of .Result as an AggregateException and is retried every 200 ms while
            // tries is below 100, about 20 seconds in all. The 101st failure is no longer caught
            // and fails the test.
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

        /// <summary>A client of the web API signed in as the user, as on another device of theirs.</summary>
        static HttpClient SignedIn(string user, string password)
        {
            var client = new HttpClient();
            // Uses the OAuth password grant: the form goes to the token endpoint, and the
            // access_token in the JSON reply becomes the bearer header on every later request of
            // this client. The caller owns the client and disposes it.
            var token = client.PostAsync("http://localhost:5080/api/v1/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "password", ["username"] = user, ["password"] = password, ["client_id"] = "IxdeTia"
            })).Result.Content.ReadAsStringAsync().Result;
            client.DefaultRequestHeaders.Add("Authorization", "BEARER " + JsonDocument.Parse(token).RootElement.GetProperty("access_token").GetString());
            return client;
        }

        static string Post(HttpClient client, string path, string body)
        {
            var response = client.PostAsync("http://localhost:5080/api/v1/" + path, new StringContent(body, Encoding.UTF8, "application/json")).Result;
            // The path is the assertion message, so a failed call names the endpoint it hit.
            Assert.True(response.IsSuccessStatusCode, path);
            return response.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void ANewUserSignsUpAndOnAnotherInstallSignsInAndTheFirstSyncFillsTheTables()
        {
            using var server = StartServer();
            try
            {
                // A random six-hex-digit suffix keeps the name unused on this server. The first
                // attempt types setter, which the assertions below expect to be taken, and only
                // then types the unique name.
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
                using (var client = SignedIn(user, "secret123"))
                {
                    // These calls reach only the server, so the table counts checked below show
                    // that the second install's first sync pulled the ascent and the list down.
                    Post(client, "logbookentry/add", "{\"Problem\":{\"ApiId\":101},\"NumberOfTries\":\"Flashed\",\"DateClimbed\":\"2026-12-01T10:00:00\"}");
                    Post(client, "list/add", "{\"Name\":\"Projects\",\"HoldsetupId\":15,\"ConfigurationId\":1,\"Items\":[102,103]}");
                }

                var install = AndroidHost.NewInstall();
                // The wrong password comes first, so one session shows both the error and the
                // successful sign-in that follows.
                var signIn = AndroidHost.RunHost(install, 60, new[]
                {
                    "tap LOG IN", "wait 1", $"type TxtUsername {user}", "type TxtPassword wrongpass1", "tap SIGN IN", "wait 2", "show",
                    "type TxtPassword secret123", "tap SIGN IN", "wait 4", "show"
                }.Concat(ChooseTheLayout).ToArray());
                Assert.Contains("The user name or password is incorrect.", signIn);
                Assert.Contains("page Holdsetup", signIn);
                Assert.Contains("list LstVwProblems: 7 rows", signIn);

                // The install's database lies in its Documents folder.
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
                // Kill stops the server even when an assertion above throws, which frees the port
                // for the next test; disposing the Process object does not end the child process.
                server.Kill();
            }
        }

        /// <summary>Signing in on an install that has its layout already: straight to the board.</summary>
        static string[] SignInAgain(string user, string password) =>
            new[] { "tap LOG IN", "wait 1", $"type TxtUsername {user}", $"type TxtPassword {password}", "tap SIGN IN", "wait 4" };

        static string[] SignIn(string user, string password) => SignInAgain(user, password).Concat(ChooseTheLayout).ToArray();

        /// <summary>
        /// Static field initializers run in textual order, and ChooseTheLayout is declared above,
        /// so SignIn can concatenate it here. Moved below, ChooseTheLayout would still be null and
        /// Concat would throw inside the type initializer.
        /// </summary>
        static readonly string[] SignInAsTheAdmin = SignIn("wallmod", "Wallmod123!");

        [Fact]
        public void WithQualifiersLiveAnInstallAssessesThenGetsTheAdminsEditsAndBetaVideoAndStartsOnTheMastersSplash()
        {
            using var server = StartServer("--MastersQualifiersLive true");
            try
            {
                // One install takes the assessment with max BLACK MAGIC, open past the app's system-settings poll.
                var install = AndroidHost.NewInstall();
                // Task.Run lets this session run in parallel with the admin's session below, and
                // that session's leading wait 10 is what orders the two.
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

                // Result blocks until the assessing session has quit. Cutting at the last "> show"
                // keeps only its final listing.
                var endurance = assessing.Result;
                endurance = endurance.Substring(endurance.LastIndexOf("> show"));
                Assert.Contains("CHOOSE YOUR STRENGTH ENDURANCE PROBLEM", endurance);
                Assert.Contains("LONG HAUL, 7A+", endurance);

                // The same install started again: its data folder still holds the unfinished
                // assessment, and its Refresh pulls the admin's edits from the server.
                var again = AndroidHost.RunHost(install, 60, new[]
                {
                    "show", "tap NOT NOW", "wait 2", "tap Refresh", "wait 4", "show"
                });
                Assert.Contains("page MBMasters", again);
                Assert.Contains("MIXED BAG · 7A · SAMSET", again);
                Assert.DoesNotContain("EASY TIGER", again);
                // What the BETA VIDEOS filter reads.
                using var database = new SQLiteConnection(Path.Combine(install, "Documents", "moon.db"));
                // QueryScalars returns the first column of every row, so exactly one problem may
                // be flagged.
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

        [Fact]
        public void AnotherUserSigningInOnTheInstallGetsNoneOfTheLastUsersProjectsAndTheirOwnerGetsThemBack()
        {
            using var server = StartServer();
            try
            {
                // The admin's project, set on another device.
                using (var client = SignedIn("wallmod", "Wallmod123!"))
                    Post(client, "myproblem/add", "{\"Name\":\"SECRET\",\"Grade\":\"6B+\",\"Method\":\"Feet follow hands\",\"MoonBoardConfigurationId\":1,\"Holdsetup\":{\"ApiId\":15},"
                        + "\"Moves\":[{\"Description\":\"A5\",\"IsStart\":true},{\"Description\":\"B9\"},{\"Description\":\"F18\",\"IsEnd\":true}]}");
                // Each run lists MY PROBLEMS, then menu row 4, with a show after each, and ends on
                // menu row 29 answered Yes. The next user then signs in on the same install.
                string[] MyProblemsThenLogOut() => new[] { "tap MY PROBLEMS", "wait 2", "show", "menu", "wait 1", "row list 4", "wait 3", "show", "menu", "wait 1", "row list 29", "answer Yes", "wait 3" };

                var install = AndroidHost.NewInstall();
                // Splitting on "> show" gives the text before the first show, then the text after
                // the layout choice's show, then the four shows from the two runs of
                // MyProblemsThenLogOut. Skip(2) drops the first two pieces, so shows[0] and
                // shows[1] are the admin's and shows[2] and shows[3] the setter's. SignInAgain
                // adds no show, which keeps this count right.
                var shows = AndroidHost.RunHost(install, 120, SignInAsTheAdmin.Concat(MyProblemsThenLogOut()).Concat(SignInAgain("setter", "Setter123!")).Concat(MyProblemsThenLogOut())
                    .ToArray()).Split("> show").Skip(2).ToArray();
                Assert.Contains("SECRET", shows[0]);
                Assert.Contains("page ProblemManager", shows[1]);
                Assert.Contains("SECRET", shows[1]);
                Assert.Contains("list LstVwMyProblems: 0 rows", shows[2]);
                Assert.Contains("list LstVwProblems: 0 rows", shows[3]);
                // After the setter signs in, none of the admin's project is left in the file.
                using (var database = new SQLiteConnection(Path.Combine(install, "Documents", "moon.db")))
                    Assert.Equal(0, database.ExecuteScalar<int>("select count(*) from myproblem"));

                // The admin signs in once more on the same install, and the project comes back
                // from the server.
                var again = AndroidHost.RunHost(install, 60, SignInAgain("wallmod", "Wallmod123!").Concat(MyProblemsThenLogOut()).ToArray());
                Assert.Contains("[0] SECRET", again);
            }
            finally
            {
                server.Kill();
            }
        }

        [Fact]
        public void IncomingContactRequestsAreApprovedThenRemovedOrBlockedAndTheRemovalAndBlockAreKept()
        {
            using var server = StartServer();
            try
            {
                using var anonymous = new HttpClient();
                // Registers through the API without a token. The reply's Parameter is the user's
                // id, which the contact requests below use as ContactId.
                string SignUp(string user) => JsonDocument.Parse(Post(anonymous, "account/register",
                    $"{{\"Username\":\"{user}\",\"Password\":\"secret123\",\"Nickname\":\"Nick_{user}\",\"Firstname\":\"Ann\",\"Lastname\":\"Smith\",\"AgreeTerms\":true}}"))
                    .RootElement.GetProperty("Parameter").GetString();
                var alice = SignUp("alice1");
                var install = AndroidHost.NewInstall();
                // alice1 signs in before the requests exist, so only the later Refresh can bring
                // them in.
                AndroidHost.RunHost(install, 60, SignIn("alice1", "secret123"));
                // Then two climbers on their own devices send alice1 a contact request; her REFRESH brings them.
                foreach (var user in new[] { "bobby1", "carol1" })
                {
                    SignUp(user);
                    using var client = SignedIn(user, "secret123");
                    Post(client, "contact/request", $"{{\"ContactId\":\"{alice}\"}}");
                }

                // Rows and buttons are picked by position only. The alerts asserted below show
                // which climber each approval or block reached.
                var contacts = AndroidHost.RunHost(install, 60, new[]
                {
                    "tap START CLIMBING!", "wait 1", "menu", "wait 1", "row list 7", "wait 2", "tap Refresh", "wait 4", "tap Pending", "wait 2",
                    "row LstVwContacts 1 #1", "answer accept", "wait 2", "answer accept",
                    "tap Setter", "wait 2", "hold LstVwContacts 1", "answer REMOVE", "wait 2",
                    "tap Pending", "wait 2", "row LstVwContacts 1 #2", "answer accept", "wait 2"
                });
                Assert.Contains("alert: IxdeTia: Nick_bobby1 is now one of your contacts.", contacts);
                Assert.Contains("alert: IxdeTia: Nick_carol1 is blocked.", contacts);
                // What the next start lists: no bobby1 in CONTACTS, carol1 in BLOCKED.
                using var database = new SQLiteConnection(Path.Combine(install, "Documents", "moon.db"));
                // One row is left: the removed contact is gone, and the blocked one keeps its
                // status. The status reads as the enum's integer because the SQL concatenates the
                // stored column.
                Assert.Equal(new[] { $"Nick_carol1 {(int)ContactStatus.Blocked}" }, database.QueryScalars<string>("select nickname || ' ' || status from moonboarduser"));
            }
            finally
            {
                server.Kill();
            }
        }

        [Fact]
        public void TheProblemFilterAndSortStayAcrossTabsAndTheLogbookShowsOneDateUntilCleared()
        {
            using var server = StartServer();
            try
            {
                // The admin's ascents on two dates, logged on another device.
                using (var client = SignedIn("wallmod", "Wallmod123!"))
                    foreach (var (problem, date) in new[] { (101, "2025-01-15"), (102, "2026-12-01") })
                        Post(client, "logbookentry/add", $"{{\"Problem\":{{\"ApiId\":{problem}}},\"NumberOfTries\":\"Flashed\",\"DateClimbed\":\"{date}T10:00:00\"}}");

                // As in the projects test, Skip(2) drops the text before the first "> show" and
                // the layout choice's show, leaving this session's four listings in order.
                var shows = AndroidHost.RunHost(AndroidHost.NewInstall(), 90, SignInAsTheAdmin.Concat(new[]
                {
                    "tap FILTERS", "wait 1", "tap BENCHMARKS", "tap HARDEST", "wait 2", "tap PROBLEMS", "wait 3", "show", "tap FILTERS", "wait 1", "show",
                    "menu", "wait 1", "row list 10", "wait 3", "tap Calendar", "wait 1", "row #3 1", "wait 2", "show", "tap ClearFilter", "wait 2", "show"
                }).ToArray()).Split("> show").Skip(2).ToArray();
                // Benchmarks sorted hardest first: five rows, with the hardest at the top.
                Assert.Contains("list LstVwProblems: 5 rows", shows[0]);
                Assert.Contains("[0] BLACK MAGIC · 7B+", shows[0]);
                Assert.Contains("FILTERED BY: Benchmark", shows[1]);
                Assert.Contains("SORTED BY: Hardest", shows[1]);
                Assert.Contains("list LstVwLogbook: 1 rows", shows[2]);
                Assert.Contains("[0] 15 Jan 2025", shows[2]);
                // Clearing the date filter brings both ascents back into the logbook.
                Assert.Contains("list LstVwLogbook: 2 rows", shows[3]);
            }
            finally
            {
                server.Kill();
            }
        }
    }
}
