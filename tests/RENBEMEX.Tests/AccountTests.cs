using System;
using EntryValidation = Evvoto.Mobile.Core.EntryValidation;
using Evvoto.Mobile.Core.ViewModel;
using StandInDevice;
using Xunit;

namespace RENBEMEX.Tests
{
    /// <summary>The account jobs, each run on the device as a user runs it, from the app's start.</summary>
    [Collection("app")]
    public class AccountTests
    {
        private const string Password = "Secret123";
        private readonly ServerFixture _server;

        public AccountTests(ServerFixture server) => _server = server;

        private static string NewEmail() => $"u{Guid.NewGuid():N}@example.test";

        /// <summary>A new active user, registered through the backend's /register route.</summary>
        private string NewUser() => _server.NewUser(NewEmail(), Password, "Ivy", "Moss", mobilePhone: "07700900002", cityId: 1).email;

        private static void FillSignUp(Phone phone, string email)
        {
            phone.Tap("Sign up");
            phone.WaitFor("Date of birth");
            phone.Type("FirstName", "Bea");
            phone.Type("Surname", "Lane");
            phone.Type("Email", email);
            phone.Type("Password", Password);
            phone.Type("ConfirmPassword", Password);
            phone.Type("DateOfBirth", "07-03-1990");
        }

        /// <summary>Waits until the screen no longer holds the text (a saved profile hides its Done).</summary>
        private static void WaitGone(Phone phone, string text)
        {
            var deadline = DateTime.UtcNow.AddSeconds(15);
            while (phone.Show().Contains(text))
                Assert.True(DateTime.UtcNow < deadline, $"\"{text}\" stayed on screen");
        }

        private static void OpenProfile(Phone phone)
        {
            phone.Tap("UserTap");
            phone.WaitFor("My account");
            phone.Tap("Profile");
            phone.WaitFor("My details");
        }

        [Fact]
        public void ANewUserSignsUpThenLogsIn()
        {
            var app = new AppSession(_server).ToLoginOrSignUp();
            var phone = app.Phone;
            var email = NewEmail();

            FillSignUp(phone, email);
            Assert.Contains("( Register ) disabled", phone.Show());
            phone.Tap("AcceptTerms");
            phone.Tap("Register");
            phone.WaitFor("Thank you for registering");
            app.TryLogIn(email, Password);

            phone.WaitFor("=== [Home]");
            Assert.Equal(new DateTime(1990, 3, 7), _server.Store.FindUser(email).dateOfBirth);
        }

        [Fact]
        public void SignUpMarksAnInvalidEmailAndRefusesAnExistingUser()
        {
            var phone = new AppSession(_server).ToLoginOrSignUp().Phone;

            FillSignUp(phone, "ana@renbemex");
            phone.Tap("AcceptTerms");
            var form = (UserSignUpViewModel)phone.Main.Run(() => phone.VisiblePage.BindingContext);
            Assert.Equal(EntryValidation.Invalid, form.Email.Validation);
            Assert.Contains("( Register ) disabled", phone.Show());

            phone.Type("Email", "ana@renbemex.example");
            phone.Tap("Register");
            phone.WaitFor("Account already exists");
        }

        [Fact]
        public void LoginRefusesAWrongPasswordAndOffersAnInactiveUserAnActivationCode()
        {
            var phone = new AppSession(_server).ToLoginOrSignUp().TryLogIn("ana@renbemex.example", "Wrong1234").Phone;

            phone.WaitFor("Log in failed");
            phone.Tap("OK");
            phone.Type("Email", "new@renbemex.example");
            phone.Type("Password", "Passw0rd!");
            phone.Tap("Log in");
            phone.WaitFor("needs to be activated");
            phone.Tap("Yes");

            phone.WaitFor("sent you a new activation code");
            Assert.NotNull(_server.Store.FindUser("new@renbemex.example").activateCode);
        }

        [Fact]
        public void AForgottenPasswordIsReplacedByAMailedOneThatLogsIn()
        {
            var email = NewUser();
            var phone = new AppSession(_server).ToLoginOrSignUp().Phone;

            phone.Tap("Log in");
            phone.WaitFor("Forgot password?");
            phone.Tap("Forgot password?");
            phone.Type("Email", email);
            phone.Tap("Send");
            phone.WaitFor("Check your email");
            phone.Tap("OK");

            phone.WaitFor("--- UserLogin");
            phone.Type("Email", email);
            phone.Type("Password", _server.Store.FindUser(email).password);
            phone.Tap("Log in");
            phone.WaitFor("=== [Home]");
        }

        [Fact]
        public void ProfileChangesAreSavedAndShownAgain()
        {
            // A user with no city: the profile keeps it as it is.
            var phone = new AppSession(_server).LogIn(_server.NewUser(NewEmail(), Password, "Ivy", "Moss", mobilePhone: "07700900002").email, Password).Phone;

            OpenProfile(phone);
            phone.Type("FirstName", "Iris");
            phone.Type("DateOfBirth", "02-03-1991");
            phone.Tap("Done");
            WaitGone(phone, "\nDone\n");
            phone.Tap("TapBack");

            phone.WaitFor("Iris Moss");
            phone.Tap("Profile");
            Assert.Contains("[Date of birth: 02-03-1991]", phone.WaitFor("[entry: Iris]"));
        }

        [Fact]
        public void AChangedEmailLogsIn()
        {
            var app = new AppSession(_server).LogIn(NewUser(), Password);
            var phone = app.Phone;
            var email = NewEmail();

            OpenProfile(phone);
            phone.Type("Email", email);
            phone.Tap("Done");
            WaitGone(phone, "\nDone\n");
            phone.Tap("TapBack");
            phone.Tap("Sign out");

            app.ToLoginOrSignUp().TryLogIn(email, Password);
            phone.WaitFor("=== [Home]");
        }

        [Fact]
        public void AChangedPasswordLogsInAndTheOldOneNoLonger()
        {
            var email = NewUser();
            var app = new AppSession(_server).LogIn(email, Password);
            var phone = app.Phone;

            OpenProfile(phone);
            phone.Tap("Change password");
            phone.Type("OldPassword", Password);
            phone.Type("NewPassword", "Newpass456");
            phone.Type("ConfirmPassword", "Newpass456");
            phone.Type("NewPassword", "Newpass789");
            phone.WaitFor("( Change password ) disabled");
            phone.Type("NewPassword", "Newpass456");
            phone.Tap("ChangePassword");
            phone.WaitFor("Your password has been changed");
            phone.Tap("OK");
            phone.Tap("TapBack");
            phone.Tap("Sign out");

            app.ToLoginOrSignUp().TryLogIn(email, Password);
            phone.WaitFor("Log in failed");
            phone.Tap("OK");
            phone.Type("Password", "Newpass456");
            phone.Tap("Log in");
            phone.WaitFor("=== [Home]");
        }

        [Fact]
        public void ADeletedAccountCanNoLongerLogIn()
        {
            var email = NewUser();
            var app = new AppSession(_server).LogIn(email, Password);
            var phone = app.Phone;

            phone.Tap("UserTap");
            phone.Tap("Delete Account");
            phone.Tap("CONTINUE");
            phone.WaitFor("Delete your account?");
            phone.Tap("DELETE");
            phone.WaitFor("Get started");

            app.ToLoginOrSignUp().TryLogIn(email, Password);
            phone.WaitFor("Account not found");
        }

        [Fact]
        public void LoggingOutLeavesForTheStartScreensAndStaysOut()
        {
            var phone = new AppSession(_server).LogIn(NewUser(), Password).Phone;

            phone.Tap("UserTap");
            phone.Tap("Sign out");
            phone.WaitFor("Get started");

            // The same install starts again: no one is logged in.
            Program.StartApp().WaitFor("UserLoginOrSignUp");
        }

        [Fact]
        public void AfterTheSessionEndsTheReLoginPopupLogsBackInOrOut()
        {
            var email = NewUser();
            var app = new AppSession(_server).LogIn(email, Password);
            var phone = app.Phone;
            OpenProfile(phone);

            app.Standin("revokeTokens");
            phone.Type("FirstName", "Rae");
            phone.Tap("Done");
            phone.WaitFor("UserReLogin");
            phone.Type("Email", email);
            phone.Type("Password", Password);
            phone.Tap("Log in");
            phone.WaitFor("=== [Home]");
            phone.Tap("Done");
            WaitGone(phone, "\nDone\n");
            Assert.Equal("Rae", _server.Store.FindUser(email).firstName);

            app.Standin("revokeTokens");
            phone.Type("FirstName", "Ray");
            phone.Tap("Done");
            phone.WaitFor("UserReLogin");
            phone.Tap("Cancel");
            phone.WaitFor("Get started");
        }

        [Fact]
        public void StartingWithAnEndedSessionAsksOnceToLogInThenShowsThePoints()
        {
            var user = _server.NewUser();
            var app = new AppSession(_server).LogIn(user.email, "Passw0rd!");
            app.Phone.WaitFor("50 points");
            app.Standin("revokeTokens");

            // The same install starts again: the home tab's loads all fail.
            var phone = Program.StartApp();
            phone.WaitFor("UserReLogin");
            phone.Type("Email", user.email);
            phone.Type("Password", "Passw0rd!");
            phone.Tap("Log in");

            phone.WaitFor("50 points");
            Assert.DoesNotContain("UserReLogin", phone.Show());
        }
    }
}
