/*
 * Recognizes remote-auth tokens by their prefix and decrypts the rest with a built-in RSA public
 * key to obtain a user identifier.
 */
using System;
using Bravinex.Communicator.Common.Tools;

namespace Bravinex.Communicator.Server.Service
{
    public class TokenValidator
    {
        private static string pubKeyString = "<RSAKeyValue><Modulus>rSXZN3aBzwD5wmD4NdCZ0osIx3vaF9SDGH1CZuS+WtgJgfdkg0ekNSXlxjiBLJvGZcaD0LfOzIBvwPgbC0CoBS+KGx70idoqfzW2M03QHhc+zTI9m2oz0PZ8Ge428vcjtfWWqDrwquoaJwWVK2Etdnud3O0hgpBmRaJ3A6wEdds=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        private BravinexCryptoService cryptography;

        public TokenValidator()
        {
            cryptography = new BravinexCryptoService(pubKeyString, null);
        }

        public static bool IsToken(string token)
        {
            return token != null
                && token.StartsWith("RemoteAuth_");
        }

        /// <returns>
        /// Returns the GUID string of a valid user account, or null if invalid.
        /// </returns>
        public string TryGetUser(string token)
        {
            // Replace drops the prefix wherever it occurs, and a null token throws here, outside
            // the try, so callers should test IsToken first; any decryption failure returns null.
            token = token.Replace("RemoteAuth_", "");

            try
            {
                return cryptography.Decrypt(token);
            }
            catch { }

            return null;
        }
    }
}
