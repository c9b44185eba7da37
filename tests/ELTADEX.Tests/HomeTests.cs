/*
 * Covers sign-up and the Home tab through the Phone harness: room creation, the room chooser with
 * pinning, the recording checkbox, dialling with and without prescreening, sharing, the push token
 * with the recording-flag refresh, and the no-internet alert. Each check pairs what the device
 * printed with the server log lines the action should produce. Where a server must not know the
 * phone's rooms, one phone's data files are copied into a second Phone, whose new server then
 * refuses the stored admin PIN.
 */
using System.IO;
using Xunit;

namespace ELTADEX.Tests
{
    /// <summary>Sign up and the Home tab.</summary>
    public class HomeTests
    {
        [Fact]
        public void SignUpShowsTheServersPinAndASecondStartGoesToTheTabs()
        {
            using var phone = new Phone();
            var screen = phone.Run(phone.SignUp(), "network off", "wait No Internet", "answer OK", Phone.Pause(0.5));
            Assert.Contains("NEW CONFERENCE 1 for Jane Doe <jane@example.com>", phone.Log);
            Assert.DoesNotContain("No Internet", screen.Substring(screen.LastIndexOf("==== screen")));
            // The room's user PIN appears two lines below the Home heading.
            Assert.Matches($"== Home ==\\n.*\\n{phone.Rooms[0].User}", screen);

            // A second boot on the same data folder skips Welcome because the account is stored.
            var second = phone.Run(phone.Home);
            Assert.DoesNotContain("Welcome", second);
            Assert.Contains(phone.Rooms[0].User, second);
        }

        [Fact]
        public void AnEmptyEmailIsRefusedWithTheErrorAlert()
        {
            using var phone = new Phone();
            // No email is typed, so the server refuses to create a room and the app shows the
            // error instead of reaching Home.
            var screen = phone.Run("wait Welcome", "type NameEntry Jane Doe", "tap Next", "wait Error");
            Assert.Contains("REFUSED", phone.Log);
            Assert.Contains("Error: There has been a problem generating your Conference room.", screen);
            Assert.DoesNotContain("Record Conferences", screen);
        }

        [Fact]
        public void NewRoomsAreListedFavouritesFirstAndTheChosenOneIsShown()
        {
            using var phone = new Phone();
            // Generating a room makes the new one active, marked [>], on Home. Select Room lists
            // the first room unpinned.
            var screen = phone.Run(phone.SignUp(), "tap Generate NEW Room?", "wait [>]", "tap >", "wait Select Room");
            var (first, second) = (phone.Rooms[0].User, phone.Rooms[1].User);
            Assert.Matches($"{second}  \\[>\\]", screen);
            Assert.Matches($"1\\. PinButton: <unpinned.png>  {first}", screen);

            // Pinning the second room moves it to the top of the list, and tapping the first room
            // makes that one active on Home.
            screen = phone.Run(phone.Home, "wait [>]", "tap >", "wait Select Room", $"tap PinButton {second}", "wait <pinned.png>",
                $"tap {first}", "wait Record Conferences");
            Assert.Matches($"1\\. PinButton: <pinned.png>  {second}.*\\n.*2\\. PinButton: <unpinned.png>  {first}", screen);
            Assert.Matches($"== Home ==\\n.*\\n{first}  \\[>\\]", screen.Substring(screen.LastIndexOf("==== screen")));
        }

        [Fact]
        public void RecordingFollowsTheBoxAndGoesBackWhenTheServerRefuses()
        {
            using var phone = new Phone();
            // AfterLog holds the screen snapshot until the server has logged the change.
            var screen = phone.Run(phone.SignUp(), "check RecordingEnabled off", phone.AfterLog("RECORDING off"));
            Assert.Contains($"RECORDING off for admin PIN {phone.Rooms[0].Admin}", phone.Log);
            Assert.Contains("RecordingEnabled [ ]", screen.Substring(screen.LastIndexOf("==== screen")));

            using var otherServer = new Phone();
            // The copied files give otherServer the same account and rooms, which its own server
            // never made.
            foreach (var file in Directory.GetFiles(phone.DataDir)) File.Copy(file, Path.Combine(otherServer.DataDir, Path.GetFileName(file)), true);
            screen = otherServer.Run(otherServer.Home, "check RecordingEnabled off", otherServer.AfterLog("REFUSED UpdateConferenceRecordingEnabled"), Phone.Pause(0.5));
            Assert.Contains($"REFUSED UpdateConferenceRecordingEnabled: unknown admin PIN {phone.Rooms[0].Admin}", otherServer.Log);
            // After the refusal, the box goes back to ticked.
            Assert.Contains("RecordingEnabled [x]", screen.Substring(screen.LastIndexOf("==== screen")));

            otherServer.StopServer();
            // With no server at all, the box also stays ticked, with no FATAL output.
            screen = otherServer.Run("wait Record Conferences", "check RecordingEnabled off", Phone.Pause(1));
            Assert.DoesNotContain("FATAL", screen);
            Assert.Contains("RecordingEnabled [x]", screen.Substring(screen.LastIndexOf("==== screen")));
        }

        [Fact]
        public void DialWithoutANumberRemindsOfThePinThenDials()
        {
            using var phone = new Phone();
            // Declining the number prompt shows the PIN reminder before dialling and sends no
            // prescreen request.
            var screen = phone.Run(phone.SignUp(), "tap Dial Conference Room", "wait Phone Number", "answer No thanks",
                "wait Remember your PIN", "answer OK", "wait [Dialer]");
            Assert.Contains($"You will be asked to enter the PIN Code {phone.Rooms[0].User}", screen);
            Assert.Contains("[Dialer] dialing +447700900335", screen);
            Assert.DoesNotContain("PRESCREEN", phone.Log);
        }

        [Fact]
        public void DialWithANumberPrescreensTheActiveRoom()
        {
            using var phone = new Phone();
            // Giving a number sends a prescreen for the active room's admin PIN, and the reminder
            // is skipped.
            var screen = phone.Run(phone.SignUp(), "tap Dial Conference Room", "wait Phone Number", "answer +447700900999", "wait [Dialer]", phone.AfterLog("PRESCREEN"));
            Assert.Contains($"PRESCREEN +447700900999 for admin PIN {phone.Rooms[0].Admin}", phone.Log);
            Assert.Contains("[Dialer] dialing +447700900335", screen);
            Assert.DoesNotContain("Remember your PIN", screen);
        }

        [Fact]
        public void ShareHandsTheActivePinToTheShareSheet()
        {
            using var phone = new Phone();
            var screen = phone.Run(phone.SignUp(), "tap Share", "wait [Share sheet]");
            // The share text carries the active room's user PIN.
            Assert.Contains($"[Share sheet] New Conference: I’ve scheduled a conference for (enter date and time here). Pin code is {phone.Rooms[0].User},", screen);
        }

        [Fact]
        public void HomeSendsThePushTokenAndRefreshesTheRecordingFlags()
        {
            using var phone = new Phone();
            // The token is logged as "(none)".
            phone.Run(phone.SignUp(), phone.AfterLog("PUSH TOKEN"));
            Assert.Contains("PUSH TOKEN for jane@example.com: (none)", phone.Log);
            // Another client turns recording off on the server, so the next Home refresh reports
            // "record off" and unticks the box.
            phone.Post("/Conferences/UpdateConferenceRecordingEnabled", new { adminPin = phone.Rooms[0].Admin, emailAddress = "jane@example.com", record = false });

            var screen = phone.Run(phone.Home);
            Assert.Contains($"REFRESH for jane@example.com: {phone.Rooms[0].Admin} record off", phone.Log);
            Assert.Contains("RecordingEnabled [ ]", screen.Substring(screen.LastIndexOf("==== screen")));
        }

        [Fact]
        public void NoNetworkShowsTheNoInternetAlert()
        {
            using var phone = new Phone();
            // The network goes off before sign-up, while Welcome is still showing.
            var screen = phone.Run("wait Welcome", "network off", "wait No Internet");
            Assert.Contains("No Internet: You currently have no internet connection.", screen);
        }
    }
}
