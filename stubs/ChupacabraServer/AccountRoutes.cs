// Stand-in for the Chupacabra backend: the account routes (register, token, current user).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace ChupacabraServer
{
    public class RegisterRequest
    {
        public string login { get; set; }
        public bool allowContact { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string dateOfBirth { get; set; }
        public string city { get; set; }
        public string gender { get; set; }
        public int? cityId { get; set; }
        public string postcode { get; set; }
        public string mobilePhone { get; set; }
        public string password { get; set; }
        public List<ContactMethod> contactMethods { get; set; }
        public bool agreedTerms { get; set; }
    }

    public class TokenRequest
    {
        public string username { get; set; }
        public string password { get; set; }
        public string grant_type { get; set; }
        public string refresh_token { get; set; }
    }

    public class EmailRequest
    {
        public string email { get; set; }
    }

    public class ChangePasswordRequest
    {
        public string oldPassword { get; set; }
        public string newPassword { get; set; }
    }

    public static class AccountRoutes
    {
        public static void MapAccountRoutes(this WebApplication app, Store store)
        {
            app.MapPost("/register", (HttpContext context, RegisterRequest body) => store.WithClient(context, () =>
            {
                var login = string.IsNullOrWhiteSpace(body.login) ? body.email : body.login;
                if (string.IsNullOrWhiteSpace(login) || string.IsNullOrEmpty(body.password))
                    return Store.Error(400, "INVALID_REQUEST", "Email and password are required");
                if (!Regex.IsMatch(body.password, store.Seed.passwordPattern))
                    return Store.Error(400, "PASSWORD_NOT_VALID", "The password does not meet the password rules");
                lock (store.Lock)
                {
                    if (store.Users.Any(u => u.enabled && (string.Equals(u.login, login, StringComparison.OrdinalIgnoreCase)
                                             || string.Equals(u.email, body.email, StringComparison.OrdinalIgnoreCase))))
                        return Store.Error(400, "USER_ALREADY_EXISTS", "A user with this email already exists");
                    var user = new User
                    {
                        userId = store.NextId(store.Users, u => u.userId),
                        login = login,
                        password = body.password,
                        email = body.email ?? login,
                        firstName = body.firstName,
                        lastName = body.lastName,
                        dateOfBirth = DateTime.TryParse(body.dateOfBirth, out var birth) ? birth : (DateTime?)null,
                        city = body.city,
                        cityId = body.cityId,
                        gender = body.gender,
                        postcode = body.postcode,
                        mobilePhone = body.mobilePhone,
                        allowContact = body.allowContact,
                        agreedTerms = body.agreedTerms,
                        contactMethods = body.contactMethods ?? new List<ContactMethod>()
                    };
                    store.Users.Add(user);
                    return Results.Json(user.ToApi(), statusCode: 201);
                }
            }));

            // One route for both grants: the password grant, and the refresh call whose body
            // HttpLoggingHandler replaces with {"refresh_token": ...} under the client's Basic header.
            app.MapPost("/oauth/token", (HttpContext context, TokenRequest body) => store.WithClient(context, () =>
            {
                lock (store.Lock)
                {
                    if (body.grant_type != "password")
                    {
                        var refreshed = store.Refresh(body.refresh_token);
                        return refreshed != null
                            ? Results.Json(refreshed)
                            : Store.Error(401, "REFRESH_TOKEN_NOT_FOUND_OR_INVALID", "Refresh token not found or invalid");
                    }
                    var user = store.FindUser(body.username);
                    if (user == null)
                        return Store.Error(400, "USER_NOT_FOUND", "User not found");
                    if (user.password != body.password)
                        return Store.Error(400, "USER_ID_NOT_FOUND_OR_INVALID", "Your account is invalid.");
                    if (user.locked)
                        return Store.Error(400, "USER_ID_LOCKED", "Your account is locked");
                    if (!user.activated)
                        return Store.Error(400, "USER_ID_NOT_ACTIVE", "Your account is not active");
                    return Results.Json(store.IssueToken(user));
                }
            }));

            app.MapGet("/passwordComplexity", (HttpContext context) => store.WithClient(context, () => Results.Json(store.Seed.passwordPattern)));

            app.MapGet("/contactMethods", (HttpContext context) => store.WithClient(context, () => Results.Json(store.Seed.contactMethods)));

            app.MapGet("/cities", (HttpContext context) => store.WithClient(context, () => Results.Json(store.Seed.cities)));

            // An inactive user asks for a code; the "mail" holds the link that activates the account.
            app.MapPost("/register/activationcode", (HttpContext context, EmailRequest body) => store.WithClient(context, () =>
            {
                lock (store.Lock)
                {
                    var user = store.FindUser(body.email);
                    if (user == null)
                        return Store.Error(400, "USER_NOT_FOUND", "User not found");
                    if (user.activated)
                        return Store.Error(400, "USER_ALREADY_ACTIVE", "The account is already active");
                    user.activateCode = Guid.NewGuid().ToString("N");
                    Store.Mail(user.email, $"activate your account at {context.Request.Scheme}://{context.Request.Host}/activate/{user.activateCode}");
                    return Results.Json(new[] { new { code = "USER_ACTIVATION_CODE_REQUESTED", message = "An activation code has been sent" } });
                }
            }));

            // The link of the activation mail (opened in a browser, not by the app).
            app.MapGet("/activate/{code}", (string code) =>
            {
                lock (store.Lock)
                {
                    var user = store.Users.FirstOrDefault(u => u.activateCode != null && u.activateCode == code);
                    if (user == null)
                        return Results.NotFound("This activation link is not valid");
                    user.activated = true;
                    user.activateCode = null;
                    return Results.Text("Your account is active: you can log in now.");
                }
            });

            // Success is an empty body; the "mail" holds a new password for the next login.
            app.MapPost("/forgotpassword", (HttpContext context, EmailRequest body) => store.WithClient(context, () =>
            {
                lock (store.Lock)
                {
                    var user = store.FindUser(body.email);
                    if (user == null)
                        return Store.Error(400, "USER_NOT_FOUND", "User not found");
                    user.password = "Reset" + Random.Shared.Next(100000, 999999) + "a";
                    store.RevokeTokens(user.userId);
                    Store.Mail(user.email, $"your new password is {user.password}");
                    return Results.Ok();
                }
            }));

            app.MapPost("/changepassword", (HttpContext context, ChangePasswordRequest body) => store.WithUser(context, user =>
            {
                if (user.password != body.oldPassword)
                    return Store.Error(400, "INVALID_PASSWORD", "The current password is not correct");
                if (string.IsNullOrEmpty(body.newPassword) || !Regex.IsMatch(body.newPassword, store.Seed.passwordPattern))
                    return Store.Error(400, "PASSWORD_NOT_VALID", "The password does not meet the password rules");
                user.password = body.newPassword;
                user.updatedAt = DateTime.UtcNow;
                return Results.Ok();
            }));

            app.MapDelete("/removeuser", (HttpContext context) => store.WithUser(context, user =>
            {
                user.enabled = false;
                store.RevokeTokens(user.userId);
                return Results.Ok();
            }));

            app.MapGet("/currentuser", (HttpContext context) => store.WithUser(context, user => Results.Json(user.ToApi())));

            app.MapPut("/currentuser", (HttpContext context, User body) => store.WithUser(context, user =>
            {
                if (!string.IsNullOrWhiteSpace(body.email) && store.Users.Any(u => u != user
                        && string.Equals(u.email, body.email, StringComparison.OrdinalIgnoreCase)))
                    return Store.Error(400, "USER_ALREADY_EXISTS", "A user with this email already exists");
                // A login made from the e-mail (the register default) follows it.
                if (!string.IsNullOrWhiteSpace(body.email) && string.Equals(user.login, user.email, StringComparison.OrdinalIgnoreCase))
                    user.login = body.email;
                user.firstName = body.firstName;
                user.lastName = body.lastName;
                user.email = string.IsNullOrWhiteSpace(body.email) ? user.email : body.email;
                user.addressLine1 = body.addressLine1;
                user.addressLine2 = body.addressLine2;
                user.cityId = body.cityId;
                user.city = body.city;
                user.postcode = body.postcode;
                user.dateOfBirth = body.dateOfBirth;
                user.gender = body.gender;
                user.mobilePhone = body.mobilePhone;
                user.allowContact = body.allowContact;
                user.contactMethods = body.contactMethods ?? user.contactMethods;
                user.updatedAt = DateTime.UtcNow;
                return Results.Json(user.ToApi());
            }));
        }
    }
}
