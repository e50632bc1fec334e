using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Evvoto.Mobile.Builder;
using EntryState = Evvoto.Mobile.Core.EntryState;
using EntryValidation = Evvoto.Mobile.Core.EntryValidation;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.ViewModel;
using Splat;
using StandInDevice;
using Xunit;

namespace RENBEMEX.Tests
{
    /// <summary>
    /// The app built with one more BuildApp call than its own: each call changes what a job does (another
    /// sign-up rule, another login), run on the device as a user runs it.
    /// </summary>
    [Collection("app")]
    public class BuildAppVariantTests
    {
        private const string Password = "Secret123";
        private readonly ServerFixture _server;

        public BuildAppVariantTests(ServerFixture server) => _server = server;

        private static string NewEmail(string domain = "renbemex.example") => $"v{Guid.NewGuid():N}@{domain}";

        /// <summary>The sign-up form of the app built with that call, filled in (terms not accepted).</summary>
        private Phone SignUp(string buildAppCall, string email, string dateOfBirth = "07-03-1990")
        {
            var phone = new AppSession(_server, Program.Calls(buildAppCall)).ToLoginOrSignUp().Phone;
            phone.Tap("Sign up");
            phone.WaitFor("Date of birth");
            phone.Type("FirstName", "Vee");
            phone.Type("Surname", "Ant");
            phone.Type("Email", email);
            phone.Type("Password", Password);
            phone.Type("ConfirmPassword", Password);
            phone.Type("DateOfBirth", dateOfBirth);
            return phone;
        }

        private static UserSignUpViewModel Form(Phone phone) => phone.Main.Run(() => (UserSignUpViewModel)phone.VisiblePage.BindingContext);

        private static void Registers(Phone phone)
        {
            phone.Tap("Register");
            phone.WaitFor("Thank you for registering");
        }

        [Theory]
        [InlineData(nameof(BuildApp.SignUpWithoutTermsChecked))]
        [InlineData(nameof(BuildApp.SignUpWithExtraDetails))]
        public void TheseSignUpsNeedNoTermsAccepted(string buildAppCall)
        {
            var email = NewEmail();
            var phone = SignUp(buildAppCall, email);

            Registers(phone);

            Assert.False(_server.Store.FindUser(email).agreedTerms);
        }

        [Fact]
        public void SignUpWithRequiredPostcodeRefusesASignUpWithoutAValidPostcode()
        {
            var email = NewEmail();
            var phone = SignUp(nameof(BuildApp.SignUpWithRequiredPostcode), email);
            phone.Tap("AcceptTerms");
            Assert.Contains("( Register ) disabled", phone.Show());

            // This app's form has no postcode entry: a caller's entry sets it, validated as it is left.
            var form = Form(phone);
            void EnterPostcode(string postcode) => phone.Main.Run(() =>
            {
                form.Postcode.State = EntryState.Active;
                form.Postcode.Text = postcode;
                form.Postcode.State = EntryState.Hold;
                form.Postcode.Validation = EntryValidation.Validating;
            });
            EnterPostcode("SW1A1AA");
            Assert.Contains("( Register ) disabled", phone.Show());
            EnterPostcode("SW1A 1AA");
            Registers(phone);

            Assert.Equal("SW1A 1AA", _server.Store.FindUser(email).postcode);
        }

        [Fact]
        public void SignUpWithAgeRestictionRefusesTheUnderThirteens()
        {
            var email = NewEmail();
            var thirteen = DateTime.Today.AddYears(-13);
            var phone = SignUp(nameof(BuildApp.SignUpWithAgeRestiction), email, thirteen.AddDays(1).ToString("dd-MM-yyyy", CultureInfo.InvariantCulture));
            phone.Tap("AcceptTerms");
            Assert.Contains("( Register ) disabled", phone.Show());

            phone.Type("DateOfBirth", thirteen.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture));
            Registers(phone);

            Assert.Equal(thirteen, _server.Store.FindUser(email).dateOfBirth);
        }

        [Fact]
        public void HasUserGenderSelectionSendsTheGenderChosen()
        {
            var email = NewEmail();
            var phone = SignUp(nameof(BuildApp.HasUserGenderSelection), email);
            phone.Tap("AcceptTerms");
            var form = Form(phone);
            var deadline = DateTime.UtcNow.AddSeconds(15);
            while (phone.Main.Run(() => form.Genders?.Count ?? 0) == 0 && DateTime.UtcNow < deadline)
                Thread.Sleep(50);
            Assert.Equal(new[] { "Male", "Female", "Other", "Prefer not to say" }, phone.Main.Run(() => form.Genders.Select(g => g.DisplayName).ToArray()));
            Assert.Equal("Prefer not to say", phone.Main.Run(() => form.SelectedGender.DisplayName));

            phone.Main.Run(() => form.SelectedGender = form.Genders.Single(g => g.DisplayName == "Female"));
            Registers(phone);

            Assert.Equal("F", _server.Store.FindUser(email).gender);
        }

        [Fact]
        public void RestrictUserRegistrationDomainsRefusesADomainOutsideTheAllowedList()
        {
            var outside = NewEmail("example.test");
            var phone = SignUp(nameof(BuildApp.RestrictUserRegistrationDomains), outside);
            phone.Tap("AcceptTerms");
            phone.Tap("Register");
            phone.WaitFor("This email is not valid for sign up");
            phone.Tap("OK");
            Assert.Null(_server.Store.FindUser(outside));

            // The backend's list (/allowedDomainList) holds renbemex.example.
            var allowed = NewEmail();
            phone.Type("Email", allowed);
            Registers(phone);
            Assert.NotNull(_server.Store.FindUser(allowed));
        }

        [Fact]
        public void LoginWithLocationAndSiteSelectionStartsAtTheFirstLocationAndSite()
        {
            var email = _server.NewUser(NewEmail(), Password).email;

            var phone = new AppSession(_server, b => b.LoginWithLocationAndSiteSelection()).LogIn(email, Password).Phone;

            phone.WaitFor("Riverside");
            var user = phone.Main.Run(() => Locator.Current.GetService<IUserService>());
            Assert.Equal((1, 1), (user.LocationId, user.SiteId));
        }
    }
}
