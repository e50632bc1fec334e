using System;
using Newtonsoft.Json;

namespace Evvoto.Chupacabra
{
    public class ChupacabraException : Exception
    {
        public ChupacabraError Error { get; }

        public ChupacabraException(ChupacabraError error) : base(error.Message)
        {
            Error = error;
        }
    }

    public class ChupacabraRefreshNeededException : ChupacabraException { public ChupacabraRefreshNeededException(ChupacabraError error) : base(error) { } }
    public class ChupacabraLoginNeededException : ChupacabraException { public ChupacabraLoginNeededException(ChupacabraError error) : base(error) { } }
    public class ChupacabraUserIdNotFoundOrInvalid : ChupacabraException { public ChupacabraUserIdNotFoundOrInvalid(ChupacabraError error) : base(error) { } }
    public class ChupacabraUserExistsException : ChupacabraException { public ChupacabraUserExistsException(ChupacabraError error) : base(error) { } }
    public class ChupacabraUserNeedActivationException : ChupacabraException { public ChupacabraUserNeedActivationException(ChupacabraError error) : base(error) { } }
    public class ChupacabraUserNotActivationException : ChupacabraException { public ChupacabraUserNotActivationException(ChupacabraError error) : base(error) { } }
    public class ChupacabraUserNotFoundException : ChupacabraException { public ChupacabraUserNotFoundException(ChupacabraError error) : base(error) { } }
    public class ChupacabraActivationCodeRequested : ChupacabraException { public ChupacabraActivationCodeRequested(ChupacabraError error) : base(error) { } }
    public class ChupacabraNoConfigured : ChupacabraException { public ChupacabraNoConfigured(ChupacabraError error) : base(error) { } }
    public class ChupacabraUserNotApproved : ChupacabraException { public ChupacabraUserNotApproved(ChupacabraError error) : base(error) { } }
    public class ChupacabraUserLocked : ChupacabraException { public ChupacabraUserLocked(ChupacabraError error) : base(error) { } }
    public class ChupacabraInsufficientBalance : ChupacabraException { public ChupacabraInsufficientBalance(ChupacabraError error) : base(error) { } }

    public class ChupacabraError
    {
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
