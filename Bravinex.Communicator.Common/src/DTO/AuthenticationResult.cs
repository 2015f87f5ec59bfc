/*
 * Represents an authentication outcome that can be created only through the Success and Failed
 * factories, because the constructor is private; a success carries the encrypted username with
 * domain and an RSA decrypt key.
 */
namespace Bravinex.Communicator.Common.DTO
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class AuthenticationResult
    {
        /// <summary>
        /// Set to the UTC time of construction; a deserialized instance takes the transmitted value
        /// instead.
        /// </summary>
        [DataMember]
        public DateTime GeneratedAtUtcTime { get; set; } = DateTime.UtcNow;

        private AuthenticationResult()
        { }

        public static AuthenticationResult Success(string encryptedUsernameWithDomain, string rsaDecryptKey)
        {
            return new AuthenticationResult
            {
                IsSuccess = true,
                EncryptedUsernameWithDomain = encryptedUsernameWithDomain,
                RsaDecryptKey = rsaDecryptKey
            };
        }

        /// <summary>
        /// Leaves both string members null.
        /// </summary>
        public static AuthenticationResult Failed()
        {
            return new AuthenticationResult { IsSuccess = false };
        }

        [DataMember]
        public bool IsSuccess { get; set; }

        [DataMember]
        public string EncryptedUsernameWithDomain { get; set; }

        [DataMember]
        public string RsaDecryptKey { get; set; }
    }
}
