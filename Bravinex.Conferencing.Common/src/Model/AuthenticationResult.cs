/*
 * Outcome of an authentication check, created only through Success or Failed since the constructor
 * is private; Failed and default(AuthenticationResult) both give IsSuccess false with null ids, so
 * ConferenceId and UserId are only meaningful when IsSuccess is true.
 */
using ProtoBuf;

namespace Bravinex.Conferencing.Common.Model
{
    public struct AuthenticationResult
    {
        public bool IsSuccess { get; private set; }
        public string ConferenceId { get; private set; }
        public string UserId { get; private set; }

        AuthenticationResult(bool success, string conferenceId, string userId)
        {
            IsSuccess = success;
            ConferenceId = conferenceId;
            UserId = userId;
        }

        public static AuthenticationResult Success(string conferenceId, string userId) => new AuthenticationResult(true, conferenceId, userId);
        public static AuthenticationResult Failed() => new AuthenticationResult(false, null, null);
    }
}
