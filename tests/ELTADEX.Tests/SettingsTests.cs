/*
 * Exercises the Settings and Info tabs: linking an account by an emailed code, saving the
 * prescreening number, logging out, and the dial-in numbers. Checks read the printed screens, the
 * server log and useraccount.json in the phone's data folder.
 */
using System;
using System.IO;
using Xunit;

namespace ELTADEX.Tests
{
    /// <summary>The Settings and Info tabs.</summary>
    public class SettingsTests
    {
        static string Last(string screen) => screen.Substring(screen.LastIndexOf("==== screen", StringComparison.Ordinal));

        [Fact]
        public void LinkAccountRefusesAWrongCodeAndImportsTheRoomsWithTheRightOne()
        {
            using var phone = new Phone();
            phone.Run(phone.SignUp());
            // A second room is made for the same email by another client and is not yet on the
            // phone; linking imports it.
            phone.Post("/Conferences/New", new { fullName = "Jane Doe", emailAddress = "jane@example.com" });
            // The wrong code 000000 is refused. AfterLog then waits for the second LINK CODE of
            // this run and answers with its six captured digits, since {1} is the regex's first
            // group.
            var screen = phone.Run(phone.Home, "tab Settings", "wait Link Account", "tap Link Account", "wait Enter Code",
                "answer 000000", "wait That pin code was not accepted", "answer OK", "tap Link Account", "wait Enter Code",
                phone.AfterLog(@"LINK CODE for jane@example\.com: (\d{6})", "answer {1}", 2), "wait You have linked your CON-FLAB account to jane@example.com", "tab Home", "wait [>]");
            Assert.Contains("REFUSED IsValidConferenceLinkCode", phone.Log);
            // Once linked, the Link Account button is disabled.
            Assert.Contains("LinkAccountButton [Link Account] (disabled)", screen);
            // The server then hands over both rooms' admin PINs.
            Assert.Contains($"PINS for jane@example.com: {phone.Rooms[0].Admin}, {phone.Rooms[1].Admin}", phone.Log);
            Assert.Contains("  [>]", Last(screen));
        }

        [Fact]
        public void ThePrescreeningNumberIsSavedAndDialUsesIt()
        {
            using var phone = new Phone();
            // The pause gives the typed number time to be saved before the tab changes.
            var screen = phone.Run(phone.SignUp(), "tab Settings", "wait Link Account", "type PrescreeningNumber +447700900444", Phone.Pause(1.5),
                "tab Home", "tap Dial Conference Room", "wait [Dialer]", phone.AfterLog("PRESCREEN"));
            Assert.Contains("\"PrescreeningMobileNumber\": \"+447700900444\"", File.ReadAllText(Path.Combine(phone.DataDir, "useraccount.json")));
            Assert.Contains($"PRESCREEN +447700900444 for admin PIN {phone.Rooms[0].Admin}", phone.Log);
            // With a stored prescreening number, Dial doesn't ask for one.
            Assert.DoesNotContain("Phone Number (optional)", screen);
        }

        [Fact]
        public void LogOutAsksAndOnlyYesClearsThePhone()
        {
            using var phone = new Phone();
            // Answering Cancel leaves the user on Settings with userSettings still in the account
            // file.
            var screen = phone.Run(phone.SignUp(), "tab Settings", "wait Log out", "tap Log out", "wait Are you sure?", "answer Cancel", Phone.Pause(0.5));
            Assert.Contains("This will return you to the login screen again", screen);
            Assert.Contains("== Settings ==", Last(screen));
            Assert.Contains("userSettings", File.ReadAllText(Path.Combine(phone.DataDir, "useraccount.json")));

            string loggedOut = null;
            // The Func reads the account file while Welcome is showing, before Bob signs up on the
            // same data folder.
            screen = phone.Run(phone.Home, "tab Settings", "tap Log out", "wait Are you sure?", "answer OK", "wait Welcome to CON-FLAB",
                new Func<string>(() => { loggedOut = File.ReadAllText(Path.Combine(phone.DataDir, "useraccount.json")); return "screen"; }),
                phone.SignUp("Bob Roe", "bob@example.com"), "tab Settings", "wait Log out", Phone.Pause(0.5));
            // The screen just before Bob's name is typed is Welcome.
            Assert.Contains("== Welcome ==", Last(screen.Substring(0, screen.IndexOf("> type NameEntry Bob Roe"))));
            Assert.DoesNotContain("userSettings", loggedOut);
            // signing up again, Settings is the new user's
            Assert.Contains("send a PIN code to your email address (bob@example.com)", Last(screen));
        }

        [Fact]
        public void InfoShowsTheDialInNumbers()
        {
            using var phone = new Phone();
            var screen = phone.Run(phone.SignUp(), "tab Info", "wait Dial-in Numbers");
            Assert.Contains("MobileNumberLabel: +447700900335", screen);
            Assert.Contains("LandlineNumberLabel: 08081570000", screen);
            Assert.Contains("AbroadNumberLabel: +442079460600", screen);
        }
    }
}
