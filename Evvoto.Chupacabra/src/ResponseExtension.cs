using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Evvoto.Chupacabra
{

    internal static class ResponseExtension
    {
        internal static async Task<string> Resolve(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                using (var response_stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var stream_reader = new StreamReader(response_stream))
                {
                    return stream_reader.ReadToEnd();
                }
            }
            var errors = Deserialize(await response.Content.ReadAsStringAsync());
            if (errors.FirstOrDefault()?.IsManagedException() == true)
            {
                using (var response_stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                using (var stream_reader = new StreamReader(response_stream))
                {
                    return stream_reader.ReadToEnd();
                }
            }
            if (errors.Any())
                SetChupacabraError(errors.FirstOrDefault(), response.StatusCode, response);

            throw new Exception("There are no error on the response");

        }

        internal static List<ChupacabraError> Deserialize(string response)
        {
            try
            {
                return JsonConvert.DeserializeObject<List<ChupacabraError>>(response);
            }
            catch
            {
                var obj = JsonConvert.DeserializeObject<ChupacabraError>(response);
                return new List<ChupacabraError> { obj };
            }
        }

        internal static string GetMessage(HttpResponseMessage response)
            => $"response for {response.RequestMessage.RequestUri.AbsoluteUri}: {response.StatusCode.GetHashCode()}, {response.StatusCode}.\n\nWe need to review the api";

        internal static void SetChupacabraError(ChupacabraError error, HttpStatusCode code, HttpResponseMessage response = null)
        {
            switch (error.Code)
            {
                case "SERVER_ERROR":
                case "REFRESH_TOKEN_NOT_FOUND_OR_INVALID":
                    SetServerError(error, code);
                    break;
                case "USER_ID_NOT_FOUND_OR_INVALID":
                    if (error.Message.Equals("Your account is invalid."))
                        throw new ChupacabraUserIdNotFoundOrInvalid(error);
                    break;
                case "USER_ALREADY_EXISTS": throw new ChupacabraUserExistsException(error);
                case "USER_REGISTERED_ACTIVATION_NEEDED": throw new ChupacabraUserNotActivationException(error);
                case "USER_ID_NOT_ACTIVE": throw new ChupacabraUserNeedActivationException(error);
                case "USER_NOT_FOUND": throw new ChupacabraUserNotFoundException(error);
                case "USER_NOT_APPROVED": throw new ChupacabraUserNotApproved(error);
                case "USER_ID_LOCKED": throw new ChupacabraUserLocked(error);
                default: throw new ChupacabraException(error);
            }
        }

        internal static void SetServerError(ChupacabraError error, HttpStatusCode code)
        {
            switch (error.Message)
            {
                case "Failed to authenticate oAuth token":
                case "Error in passport authenticate":

                    if (code == HttpStatusCode.InternalServerError)
                        throw new ChupacabraLoginNeededException(error);
                    throw new ChupacabraRefreshNeededException(error);
                default:
                    throw new ChupacabraLoginNeededException(error);
            }
        }

        internal static bool IsManagedException(this ChupacabraError exception)
        {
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
}
