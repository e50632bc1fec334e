/*
 * A sign-up form's view model. Setup builds one entry or checkbox view model per field, and each
 * subscription copies edits from those into the single request object held in _user. E-mail,
 * postcode and the two password fields are validated when they lose focus. Register is enabled
 * only while the sign-up validator accepts eleven form values; it then completes _user from the
 * date, contact choices and selected city, checks the e-mail domain, sends the request and
 * navigates on. Load is invoked from the constructor to fill the contact method, city and gender
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Evvoto.Mobile.Core.Interactions;
using Evvoto.Mobile.Core.Interfaces;
using Evvoto.Mobile.Core.Models.Api;
using Evvoto.Mobile.Core.ViewModel.Exceptions;
using DynamicData.Binding;
using I18NPortable;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Essentials;

namespace Evvoto.Mobile.Core.ViewModel
{
    public class UserSignUpViewModel : BaseViewModel, IViewModel
    {
        private readonly IValidationService _validationService;
        private readonly IConfigurationService _configurationService;
        private readonly IRegisterService _registerService;
        private readonly IFeatureUserValidateSignUp _featureUserValidateSignUp;
        private readonly IFeatureUserGetGenders _featureUserGetGenders;
        private readonly IUserContactMethodService _userContactMethodService;
        private readonly IUserCityService _userCityService;
        /// <summary>
        /// Request filled in piece by piece by the subscriptions and sent as it stands by
        /// RegisterExecute. A field keeps the last value written to it, so clearing an input does
        /// not always clear the request.
        /// </summary>
        private ApiRegisterUserRequest _user;

        private readonly bool _flag;

        [Reactive] public EntryUnderlinedViewModel FirstName { get; set; }
        [Reactive] public EntryUnderlinedViewModel Surname { get; set; }
        [Reactive] public EntryUnderlinedViewModel Email { get; set; }
        [Reactive] public EntryUnderlinedViewModel DateOfBirth { get; set; }
        [Reactive] public EntryUnderlinedViewModel AddressLine1 { get; set; }
        [Reactive] public EntryUnderlinedViewModel AddressLine2 { get; set; }
        [Reactive] public EntryUnderlinedViewModel Gender { get; set; }
        [Reactive] public EntryUnderlinedViewModel City { get; set; }
        [Reactive] public EntryUnderlinedViewModel Postcode { get; set; }
        [Reactive] public EntryUnderlinedViewModel Password { get; set; }
        [Reactive] public EntryUnderlinedViewModel Phone { get; set; }
        [Reactive] public EntryUnderlinedViewModel ConfirmPassword { get; set; }

        [Reactive] public CheckboxWithTextViewModel AcceptTermsAndConditions { get; set; }
        [Reactive] public CheckboxWithTextViewModel AllowContact { get; set; }

        [Reactive] public ObservableCollection<CheckboxWithTextViewModel> ContactMethods { get; set; }
        [Reactive] public ObservableCollection<ApiGender> Genders { get; set; }
        [Reactive] public ApiGender SelectedGender { get; set; }
        [Reactive] public ObservableCollection<ApiCity> Cities { get; set; }
        [Reactive] public ApiCity SelectedCity { get; set; }

        /// <summary>
        /// True while Register runs, fed by Register.IsExecuting.
        /// </summary>
        [ObservableAsProperty] public bool Registering { get; }

        public ReactiveCommand<Unit, Unit> TermsAndConditions { get; }
        public ReactiveCommand<Unit, Unit> Policy { get; }
        public ReactiveCommand<Unit, Unit> Register { get; }
        public ReactiveCommand<Unit, Unit> PushBack { get; }
        public ReactiveCommand<Unit, Unit> Load { get; }

        /// <summary>
        /// Each dependency left null is taken from the Splat locator, so tests can pass their own
        /// services.
        /// </summary>
        public UserSignUpViewModel(IValidationService validationService = null,
            IConfigurationService configurationService = null,
            IRegisterService registerService = null,
            IFeatureUserValidateSignUp featureUserValidateSignUp = null,
            IFeatureUserGetGenders featureUserGetGenders = null,
            IUserContactMethodService userContactMethodService = null,
            IUserCityService userCityService = null)
        {
            _validationService = validationService ?? Locator.Current.GetService<IValidationService>();
            _configurationService = configurationService ?? Locator.Current.GetService<IConfigurationService>();
            _registerService = registerService ?? Locator.Current.GetService<IRegisterService>();
            _featureUserValidateSignUp = featureUserValidateSignUp ?? Locator.Current.GetService<IFeatureUserValidateSignUp>();
            _featureUserGetGenders = featureUserGetGenders ?? Locator.Current.GetService<IFeatureUserGetGenders>();
            _userContactMethodService = userContactMethodService ?? Locator.Current.GetService<IUserContactMethodService>();
            _userCityService = userCityService ?? Locator.Current.GetService<IUserCityService>();
            _user = new ApiRegisterUserRequest();

            // Setup must run before the subscription methods, because they attach to the
            // sub-view-models it creates. Each subscription is bound to the instance present at
            // this moment, so replacing FirstName or another sub-view-model later leaves that
            // subscription on the old instance.
            Setup();
            FirstNameSubscriptions();
            SurnameSubscriptions();
            PhoneSubscriptions();
            AddressSubscriptions();
            GenderSubscriptions();
            EmailSubscriptions();
            PasswordSubscriptions();
            ConfirmPasswordSubscriptions();
            AllowContactSubscriptions();
            this.AcceptTermsAndConditions
                .WhenAnyPropertyChanged()
                .Do(terms => _user.agreedTerms = terms.IsChecked)
                .Subscribe();

            // WhenAny re-evaluates CanRegister whenever any listed value changes. E-mail,
            // password, confirm password and postcode contribute their Validation state, not their
            // text, so typing there only affects the button once a blur has changed Validation.
            var canRegister = this.WhenAny(x => x.FirstName.Text, x => x.Surname.Text, x => x.Email.Validation,
                x => x.Password.Validation, x => x.ConfirmPassword.Validation, x => x.DateOfBirth.Text, x => x.City.Text,
                x => x.Postcode.Validation, x => x.Phone.Text, x => x.AcceptTermsAndConditions.IsChecked, x => x.SelectedGender,
                CanRegister);

            // Register can only run while canRegister is true, and ReactiveCommand does not start
            // it again while a run is still in progress.
            Register = ReactiveCommand.CreateFromTask(RegisterExecute, canRegister);
            Register.IsExecuting.ToPropertyEx(this, x => x.Registering);
            Load = ReactiveCommand.CreateFromTask(LoadExecute);
            // new Uri throws for a value that is not an absolute URI, and the failure then
            // surfaces through the command.
            TermsAndConditions = ReactiveCommand.CreateFromTask(() => Browser.OpenAsync(new Uri(AppConfig.TermAndConditions), BrowserLaunchMode.SystemPreferred));
            Policy = ReactiveCommand.CreateFromTask(() => Browser.OpenAsync(new Uri(AppConfig.PrivacyPolicy), BrowserLaunchMode.SystemPreferred));
            PushBack = ReactiveCommand.CreateFromTask(PushBackExecute);

            // Exceptions thrown inside these commands, such as DateFormatException and
            // EmailDomainNotAllowedException from RegisterExecute, come out of ReactiveCommand's
            // ThrownExceptions rather than the caller.
            CommandExceptionHandler(Register, Load, TermsAndConditions, Policy, PushBack);

            // The sign-up form needs the contact methods and cities as soon as it opens.
            Observable.Return(Unit.Default).InvokeCommand(Load);
        }

        private async Task LoadExecute()
        {
            // The e-mail domains allowed to register, checked by Register.
            await _configurationService.Init();

            // The collection is replaced before the service call, so during the await the view
            // sees an empty list. Every contact method starts unchecked.
            ContactMethods = new ObservableCollection<CheckboxWithTextViewModel>();
            var contactMethods = await _userContactMethodService.GetContactMethods();
            foreach (var cm in contactMethods)
            {
                ContactMethods.Add(new CheckboxWithTextViewModel()
                {
                    IsChecked = false,
                    Text = cm.contactMethodDescription,
                    Id = cm.contactMethodId
                });
            }

            Cities = new ObservableCollection<ApiCity>();
            var getCity = await _userCityService.GetCities();
            Cities.Clear();
            foreach (var city in getCity)
            {
                Cities.Add(city);
            }

            // Null when the service returned no cities.
            SelectedCity = Cities.FirstOrDefault();

            Genders = new ObservableCollection<ApiGender>();
            // The gender feature may not be registered. In that case, or when it returns no
            // genders, Genders stays empty and SelectedGender keeps its previous value, so
            // CanRegister receives an empty gender string.
            if (_featureUserGetGenders == null) return;

            var genders = _featureUserGetGenders.Get();

            if (genders.Count == 0) return;

            Genders.Clear();
            foreach (ApiGender gender in genders)
            {
                Genders.Add(gender);
            }

            // Prefers the entry whose display name matches case-insensitively (for example "Prefer
            // Not To Say"). Otherwise it falls back to the first gender.
            SelectedGender =
                Genders.Any(z => z.DisplayName.ToLower() == "prefer not to say")
                    ? Genders.FirstOrDefault(z => z.DisplayName.ToLower() == "prefer not to say")
                    : Genders.FirstOrDefault();
        }


        /// <summary>
        /// Navigation performed once the register call has completed. It is virtual so a subclass
        /// can replace it.
        /// </summary>
        public virtual Task Registered()
        {
            return Navigator.FromRegisterToRegistered();
        }


        private void FirstNameSubscriptions()
        {
            // Fires on any property change of the entry, not only Text, and each time re-copies
            // the current Text into the request.
            this.FirstName
                .WhenAnyPropertyChanged()
                .Do(x => _user.firstName = x.Text)
                .Subscribe();
        }


        private void SurnameSubscriptions()
        {
            this.Surname
                .WhenAnyPropertyChanged()
                .Do(x => _user.lastName = x.Text)
                .Subscribe();
        }


        private void PhoneSubscriptions()
        {
            this.Phone
                .WhenAnyPropertyChanged()
                .Do(x => _user.mobilePhone = x.Text)
                .Subscribe();
        }


        private void AddressSubscriptions()
        {
            // Passes only when the entry is unfocused and its Validation is still Pending. Because
            // the handler then sets Validation to Ok or a result, the change that causes does not
            // pass the filter again, which prevents a loop.
            this.Postcode
                .WhenAnyPropertyChanged()
                .Where(x => x.State == EntryState.Unfocused && x.Validation == EntryValidation.Pending)
                .Select(x => x.Text)
                .Do(text =>
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        // Empty text is accepted and returns before _user.postcode is written, so
                        // the request keeps any earlier postcode.
                        Postcode.Validation = EntryValidation.Ok;
                        return;
                    }

                    Postcode.Validation = this._validationService.IsValidUKPostcode(text)
                        ? EntryValidation.ValidationSuccess
                        : EntryValidation.ValidationError;
                    // Runs for both a valid and an invalid postcode. Whether the value may be sent
                    // is left to CanRegister via Postcode.Validation.
                    _user.postcode = text;
                })
                .Subscribe();

            this.AddressLine1
                .WhenAnyPropertyChanged()
                .Do(x => _user.addressLine1 = x.Text)
                .Subscribe();

            this.AddressLine2
                .WhenAnyPropertyChanged()
                .Do(x => _user.addressLine2 = x.Text)
                .Subscribe();
        }


        private void GenderSubscriptions()
        {
            // Null selections are filtered out, so the request keeps the last non-null gender. The
            // API Value is sent, not the DisplayName.
            this.WhenAnyValue(x => x.SelectedGender)
                .Where(x => x != null)
                .Do(x => _user.gender = x.Value)
                .Subscribe();
        }


        private void EmailSubscriptions()
        {
            this.Email
                .WhenAnyPropertyChanged()
                .Where(x => x.State == EntryState.Unfocused && x.Validation == EntryValidation.Pending)
                .Select(x => x.Text)
                .Do(text =>
                {
                    if (string.IsNullOrEmpty(text))
                    {
                        Email.Validation = EntryValidation.Ok;
                        return;
                    }

                    Email.Validation = this._validationService.IsValidEmail(text)
                        ? EntryValidation.ValidationSuccess
                        : EntryValidation.ValidationError;
                    // The e-mail doubles as the login. RegisterExecute checks _user.email against
                    // the allowed domains.
                    _user.login = text;
                    _user.email = text;
                })
                .Subscribe();
        }


        private void PasswordSubscriptions()
        {
            this.Password
                .WhenAnyPropertyChanged()
                .Where(x => x.State == EntryState.Unfocused && x.Validation == EntryValidation.Pending)
                .Select(x => x.Text)
                .Do(async password =>
                {
                    if (string.IsNullOrEmpty(password))
                    {
                        Password.Validation = EntryValidation.Ok;
                        // Validation is set to Ok before the text is cleared, so the resulting
                        // change on ConfirmPassword is not Pending and does not re-run its
                        // handler. _user.password is left as it was.
                        ConfirmPassword.Validation = EntryValidation.Ok;
                        ConfirmPassword.Text = "";
                        return;
                    }

                    Password.Validation = this._validationService.IsValidPassword(password)
                        ? EntryValidation.ValidationSuccess
                        : EntryValidation.ValidationError;
                    await CheckPasswords();
                })
                .Subscribe();
        }


        private void ConfirmPasswordSubscriptions()
        {
            this.ConfirmPassword
                .WhenAnyPropertyChanged()
                .Where(x => x.State == EntryState.Unfocused && x.Validation == EntryValidation.Pending)
                .Select(x => x.Text)
                .Do(async x =>
                {
                    if (string.IsNullOrEmpty(x))
                    {
                        ConfirmPassword.Validation = EntryValidation.Ok;
                        return;
                    }

                    ConfirmPassword.Validation = this._validationService.IsValidPassword(x)
                        ? EntryValidation.ValidationSuccess
                        : EntryValidation.ValidationError;
                    await CheckPasswords();
                })
                .Subscribe();
        }


        /// <summary>
        /// Compares the two fields only when both are non-empty and both already passed
        /// IsValidPassword. This method is the only place _user.password is written, so a password
        /// reaches the request only after both entries agree.
        /// </summary>
        private async Task CheckPasswords()
        {
            if (string.IsNullOrEmpty(Password.Text) || string.IsNullOrEmpty(ConfirmPassword.Text)) return;

            if (Password.Validation != EntryValidation.ValidationSuccess ||
                ConfirmPassword.Validation != EntryValidation.ValidationSuccess) return;

            // Ordinal, case-sensitive comparison. For example, "Secret123" and "secret123" count
            // as a mismatch and show the alert.
            if (!Password.Text.Equals(ConfirmPassword.Text))
            {
                await this.UserInteraction.Handle(new InteractionConfiguration
                {
                    Title = "",
                    Message = "Alert.PasswordDoNotMatch".Translate(),
                    Cancel = "Alert.OkText".Translate()
                });
                // Set only after the alert's interaction completes, so both fields turn to error
                // once it is dismissed.
                Password.Validation = EntryValidation.ValidationError;
                ConfirmPassword.Validation = EntryValidation.ValidationError;

                return;
            }

            Password.Validation = EntryValidation.ValidationSuccess;
            ConfirmPassword.Validation = EntryValidation.ValidationSuccess;
            _user.password = Password.Text;
        }


        private void AllowContactSubscriptions()
        {
            this.AllowContact
                .WhenAnyPropertyChanged()
                .Do(allowContact => _user.allowContact = allowContact.IsChecked)
                .Subscribe();
        }


        /// <summary>
        /// Reads PasswordMinLength and PasswordMaxLength from _validationService, which the
        /// constructor assigns before calling this method.
        /// </summary>
        private void Setup()
        {
            FirstName = new EntryUnderlinedViewModel
            {
                Title = Strings["UserSignUp.FirstNameTitle"],
                Placeholder = Strings["UserSignUp.FirstNamePlaceholder"]
            };
            Surname = new EntryUnderlinedViewModel
            {
                Title = Strings["UserSignUp.SurnameTitle"],
                Placeholder = Strings["UserSignUp.SurnamePlaceholder"]
            };
            AddressLine1 = new EntryUnderlinedViewModel
            {
                Title = Strings["UserSignUp.AddressLine1Title"],
                Placeholder = Strings["UserSignUp.AddressLine1Placeholder"]
            };
            AddressLine2 = new EntryUnderlinedViewModel
            {
                Title = Strings["UserSignUp.AddressLine2Title"],
                Placeholder = Strings["UserSignUp.AddressLine2Placeholder"]
            };
            City = new EntryUnderlinedViewModel
            {
                Title = Strings["UserSignUp.CityTitle"], Placeholder = Strings["UserSignUp.CityPlaceholder"]
            };
            Gender = new EntryUnderlinedViewModel
            {
                Title = Strings["UserSignUp.GenderTitle"],
                Placeholder = Strings["UserSignUp.GenderPlaceholder"]
            };
            Postcode = new EntryUnderlinedViewModel
            {
                Title = Strings["UserSignUp.PostcodeTitle"],
                Placeholder = Strings["UserSignUp.PostcodePlaceholder"]
            };
            Email = new EntryUnderlinedViewModel
            {
                Title = Strings["UserSignUp.EmailTitle"],
                Placeholder = Strings["UserSignUp.EmailPlaceholder"]
            };
            Password = new EntryUnderlinedViewModel
            {
                Title = Strings["UserSignUp.PasswordTitle"],
                Placeholder = Strings["UserSignUp.PasswordPlaceholder"],
                Instructions = "UserSignUp.PasswordInstructions".Translate(_validationService.PasswordMinLength, _validationService.PasswordMaxLength)
            };
            Phone = new EntryUnderlinedViewModel
            {
                Title = Strings["UserSignUp.PhoneTitle"],
                Placeholder = Strings["UserSignUp.PhonePlaceholder"]
            };
            ConfirmPassword = new EntryUnderlinedViewModel
            {
                Title = Strings["UserSignUp.ConfirmPasswordTitle"],
                Placeholder = Strings["UserSignUp.ConfirmPasswordPlaceholder"],
                Instructions = "UserSignUp.ConfirmPasswordInstructions".Translate(_validationService.PasswordMinLength, _validationService.PasswordMaxLength)
            };
            DateOfBirth = new EntryUnderlinedViewModel
            {
                Title = Strings["UserSignUp.DateOfBirthTitle"],
                Placeholder = Strings["UserSignUp.DateOfBirthPlaceholder"],
                DateFormat = "dd-MM-yyyy"
            };

            AcceptTermsAndConditions = new CheckboxWithTextViewModel()
            {
                Text = Strings["UserSignUp.CheckTermsAndCond"],
            };
            AllowContact = new CheckboxWithTextViewModel()
            {
                Text = Strings["UserSignUp.CheckEmailUpdates"],
            };
        }


        /// <summary>
        /// Arguments arrive in WhenAny's order (date of birth before city), but the validator
        /// receives city and postcode before date of birth, so keep both lists in step when
        /// changing either. A missing gender is passed as an empty string. The button depends on
        /// City.Text, while RegisterExecute sends SelectedCity.
        /// </summary>
        private bool CanRegister(IObservedChange<UserSignUpViewModel, string> firstName, IObservedChange<UserSignUpViewModel, string> surname, IObservedChange<UserSignUpViewModel, EntryValidation> email, IObservedChange<UserSignUpViewModel, EntryValidation> password, IObservedChange<UserSignUpViewModel, EntryValidation> confirmPassword, IObservedChange<UserSignUpViewModel, string> dateOfBirth, IObservedChange<UserSignUpViewModel, string> city, IObservedChange<UserSignUpViewModel, EntryValidation> postcode, IObservedChange<UserSignUpViewModel, string> phone, IObservedChange<UserSignUpViewModel, bool> terms, IObservedChange<UserSignUpViewModel, ApiGender> gender)
        {
            return _featureUserValidateSignUp
                .Execute(firstName.Value,
                    surname.Value,
                    email.Value,
                    password.Value,
                    confirmPassword.Value,
                    city.Value,
                    postcode.Value,
                    dateOfBirth.Value,
                    phone.Value,
                    terms.Value,
                    gender.Value != null ? gender.Value.Value : string.Empty);
        }


        /// <summary>
        /// Completes the request in order: date, contact methods, city, then the e-mail domain
        /// check. A throw at any step aborts the run before anything is sent.
        /// </summary>
        private async Task RegisterExecute()
        {
            if (!string.IsNullOrEmpty(DateOfBirth.Text))
            {
                DateTime dob = new DateTime();
                try
                {
                    // For example, "07-03-1990" becomes 7 March 1990 and is written below as
                    // "1990-03-07". Text in any other layout throws and is rethrown as
                    // DateFormatException carrying the parse message. An empty date skips this
                    // block and leaves _user.dateOfBirth unchanged.
                    dob = DateTime.ParseExact(DateOfBirth.Text, "dd-MM-yyyy",
                        CultureInfo.InvariantCulture);
                }
                catch (Exception exception)
                {
                    throw new DateFormatException(exception.Message);
                }

                _user.dateOfBirth = dob.ToString("yyyy-MM-dd");
            }

            List<ApiUserContactMethod> cms = new List<ApiUserContactMethod>();
            if (ContactMethods != null)
            {
                // Every listed method is sent, unchecked ones too, with enabled carrying the
                // checkbox state.
                foreach (var item in ContactMethods)
                {
                    cms.Add(new ApiUserContactMethod()
                    {
                        contactMethodId = item.Id,
                        enabled = item.IsChecked
                    });
                }

                _user.contactMethods = new List<ApiUserContactMethod>(cms);
            }

            if (Cities != null)
            {
                _user.cityId = SelectedCity.cityId;
                _user.city = SelectedCity.cityName;
            }

            // Runs after the request is assembled but before any network call, using the domains
            // loaded by _configurationService.Init in LoadExecute.
            if (!_configurationService.IsAllowedEmail(_user.email))
            {
                throw new EmailDomainNotAllowedException();
            }

            // The observable from Register is awaited as a task, so Registered navigates only
            // after it completes without error.
            await _registerService.Register(_user).ToTask();
            await this.Registered();
        }


        private Task PushBackExecute()
        {
            return Navigator.Push<UserLoginOrSignUpViewModel>(false);
        }
    }
}
