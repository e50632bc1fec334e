/*
 * Turns HTTP responses from the payment API into body text or typed exceptions. Resolve returns
 * the body on success; otherwise it parses the body as ChupacabraError data. For a few managed
 * error codes it returns the body anyway; for the rest it hands the first error to
 * SetChupacabraError, which maps its code, and for server errors its message and status, to a
 * specific exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Evvoto.Chupacabra;
using I18NPortable;
using Newtonsoft.Json;
using Refit;
using Splat;

namespace Evvoto.Mobile.JudoPay;

internal static class WebResponseExtension
{
    internal static async System.Threading.Tasks.Task<string> Resolve(this HttpResponseMessage response)
    {
        if (response.IsSuccessStatusCode)
        {
            using (var content = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
            {
                using (var reader = new StreamReader(content))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        // The body may hold a list of errors or a single one; only the first is inspected below.
        var error = Deserialize(await response.Content.ReadAsStringAsync());

        // Managed codes such as INSUFFICIENT_FUNDS come back as the raw error body rather than an
        // exception, so callers receive it like a normal result.
        if (error.FirstOrDefault().IsManagedException())
        {
            using (var content = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
            {
                using (var reader = new StreamReader(content))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        if (error.Any())
        {
            SetChupacabraError(error.FirstOrDefault(), response.StatusCode, response);
        }

        // Reached when the error list is empty, or when SetChupacabraError returns without
        // throwing, as for USER_ID_NOT_FOUND_OR_INVALID with a different message.
        throw new Exception("There are no error on the response");
    }

    internal static List<ChupacabraError> Deserialize(string response)
    {
        try
        {
            // Tries a JSON array first; on failure the body is read as one object and wrapped in a
            // single-item list. If that parse also fails, its exception propagates.
            return JsonConvert.DeserializeObject<List<ChupacabraError>>(response);
        }
        catch
        {
            var result = JsonConvert.DeserializeObject<ChupacabraError>(response);

            return new List<ChupacabraError> { result };
        }
    }

    internal static string GetMessage(HttpResponseMessage response)
    {
        // GetHashCode on the status enum yields its numeric value, so a not-found response reads
        // as 404, NotFound.
        return string.Format("response for {0}: {1}, {2}.\n\nWe need to review the api",
            response.RequestMessage.RequestUri.AbsoluteUri, response.StatusCode.GetHashCode(), response.StatusCode);
    }

    internal static void SetChupacabraError(ChupacabraError error, HttpStatusCode code,
        HttpResponseMessage response = null)
    {
        switch (error.Code)
        {
            case "SERVER_ERROR":
            case "REFRESH_TOKEN_NOT_FOUND_OR_INVALID":
                SetServerError(error, code);
                break;
            case "USER_ID_NOT_FOUND_OR_INVALID":
                // Throws only for this exact message; otherwise the method returns and the
                // caller's generic exception follows.
                if (error.Message.Equals("Your account is invalid."))
                {
                    throw new ChupacabraUserIdNotFoundOrInvalid(error);
                }

                break;
            case "USER_ALREADY_EXISTS":
                throw new ChupacabraUserExistsException(error);
            case "USER_REGISTERED_ACTIVATION_NEEDED":
                throw new ChupacabraUserNotActivationException(error);
            case "USER_ID_NOT_ACTIVE":
                throw new ChupacabraUserNeedActivationException(error);
            case "USER_NOT_FOUND":
                throw new ChupacabraUserNotFoundException(error);
            case "USER_NOT_APPROVED":
                throw new ChupacabraUserNotApproved(error);
            case "USER_ID_LOCKED":
                throw new ChupacabraUserLocked(error);

            default:
                // Any code not listed becomes a plain ChupacabraException.
                throw new ChupacabraException(error);
        }
    }

    internal static void SetServerError(ChupacabraError error, HttpStatusCode code)
    {
        var message = error.Message;

        switch (message)
        {
            case "Failed to authenticate oAuth token":
            case "Error in passport authenticate":
                // For the two authentication messages, status 500 means a new login is needed and
                // any other status a token refresh; every other message means login. This method
                // always throws.
                if (code == System.Net.HttpStatusCode.InternalServerError)
                {
                    throw new ChupacabraLoginNeededException(error);
                }

                throw new ChupacabraRefreshNeededException(error);
            default:
                throw new ChupacabraLoginNeededException(error);
        }
    }

    internal static bool IsManagedException(this ChupacabraError exception)
    {
        if (exception == null)
        {
            return false;
        }

        // A null error or any other code counts as unmanaged.
        switch (exception.Code)
        {
            case "CARD_ID_NOT_FOUND":
            case "INSUFFICIENT_FUNDS":
            case "INSUFFICIENT_POINTS":
            case "REDEMPTION_ERROR":
                return true;
            default:
                return false;
        }
    }
}
