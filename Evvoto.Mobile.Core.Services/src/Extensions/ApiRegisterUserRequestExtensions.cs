/*
 * Converts the app's registration model into the request type sent to the backend, filling
 * defaults so optional values are never null. Gender becomes "U" when missing, and city, postcode
 * and mobile phone become empty strings.
 */
using System.Collections.Generic;
using System.Linq;
using Evvoto.Chupacabra.Models.Request;
using Evvoto.Mobile.Core.Models.Api;

namespace Evvoto.Mobile.Core.Services.Extensions
{
    public static class ApiRegisterUserRequestExtensions
    {
        public static RegisterUserRequest ToChupacabra(this ApiRegisterUserRequest user)
        {
            var request = new RegisterUserRequest
            {
                agreedTerms = user.agreedTerms,
                allowContact = user.allowContact,
                dateOfBirth = user.dateOfBirth,
                email = user.email,
                firstName = user.firstName,
                lastName = user.lastName,
                login = user.login,
                password = user.password,
                cityId = user.cityId,
                gender = user.gender ?? "U",
                city = user.city ?? string.Empty,
                postcode = user.postcode ?? string.Empty,
                mobilePhone = user.mobilePhone ?? string.Empty,
            };

            // contactMethods always ends up as a list: each entry is copied into the backend type
            // by id and enabled flag, and a null or empty input becomes an empty list.
            if (user.contactMethods != null && user.contactMethods.Any())
                request.contactMethods = user.contactMethods
                    .Select(x => new Chupacabra.Models.Request.ApiUserContactMethod {contactMethodId = x.contactMethodId, enabled = x.enabled})
                    .ToList();
            else
                request.contactMethods = new List<Chupacabra.Models.Request.ApiUserContactMethod>();

            return request;
        }
    }
}
