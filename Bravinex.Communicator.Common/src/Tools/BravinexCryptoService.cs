using System;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Xml.Linq;

namespace Bravinex.Communicator.Common.Tools
{
    /// <summary>
    /// RSA with keys in the .NET XML form (RSAKeyValue). Decrypt opens a Base64 text that the
    /// holder of the private key encrypted, using the public key alone, so whoever has the public
    /// key can read what only the private key's holder could have written.
    /// </summary>
    public class BravinexCryptoService
    {
        private readonly BigInteger modulus;
        private readonly BigInteger exponent;

        /// <summary>
        /// The private key is not needed to decrypt and may be null.
        /// </summary>
        public BravinexCryptoService(string publicXml, string privateXml)
        {
            var key = XElement.Parse(publicXml);
            modulus = FromBigEndian(Convert.FromBase64String((string)key.Element("Modulus")));
            exponent = FromBigEndian(Convert.FromBase64String((string)key.Element("Exponent")));
        }

        /// <summary>
        /// Raises the block to the public exponent and strips the PKCS#1 signature padding
        /// (00 01 FF..FF 00); throws when the text is not such a block.
        /// </summary>
        public string Decrypt(string text)
        {
            var block = BigInteger.ModPow(FromBigEndian(Convert.FromBase64String(text)), exponent, modulus)
                .ToByteArray().Reverse().SkipWhile(b => b == 0).ToArray();

            int separator = Array.IndexOf(block, (byte)0);
            if (block.Length == 0 || block[0] != 1 || separator < 9 || block.Skip(1).Take(separator - 1).Any(b => b != 0xFF))
            {
                throw new FormatException("The text is not a block of this key.");
            }

            return Encoding.UTF8.GetString(block, separator + 1, block.Length - separator - 1);
        }

        private static BigInteger FromBigEndian(byte[] bytes)
        {
            return new BigInteger(bytes.Reverse().Concat(new byte[] { 0 }).ToArray());
        }
    }
}
