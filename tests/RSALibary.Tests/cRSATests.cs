/*
 * xUnit tests for cRSA that cover XML key export, round trips through keys passed as strings,
 * cipher length per input group, and rejection of empty or null input.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RSALibary;
using Xunit;

namespace RSALibary.Tests
{
    public class cRSATests
    {
        [Fact]
        public void KeysAreExportedAsXml()
        {
            cRSA rsa = new cRSA();

            string pubKey = rsa.RSAGetPubKey();
            string priKey = rsa.RSAGetPriKey();

            Assert.StartsWith("<RSAKeyValue>", pubKey);
            Assert.Contains("<Modulus>", pubKey);
            Assert.Contains("<Exponent>", pubKey);
            // The public export leaves out the private exponent D, which only the private export
            // carries.
            Assert.DoesNotContain("<D>", pubKey);
            Assert.Contains("<D>", priKey);
        }

        [Fact]
        public void TextOfSeveralBlocksComesBackFromThePrivateKey()
        {
            cRSA owner = new cRSA();
            cRSA other = new cRSA();
            string otherPriKey = other.RSAGetPriKey();
            // Twenty repeats of multi-byte UTF-8 text are longer than one block, so the round trip
            // crosses several blocks.
            byte[] plainBytes = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("公匙加密, 私匙解密. ", 20)));

            // Encryption works with another instance's key string because the key is passed in;
            // the last assert checks that this instance's own pair stays unchanged.
            byte[] cipher = other.RSAEncode(plainBytes, owner.RSAGetPubKey());
            byte[] back = other.RSADecode(cipher, owner.RSAGetPriKey());

            Assert.Equal(plainBytes, back);
            Assert.Equal(otherPriKey, other.RSAGetPriKey());
        }

        [Fact]
        public void CipherHasOneKeySizeBlockPerGroupOfInput()
        {
            cRSA rsa = new cRSA();
            string pubKey = rsa.RSAGetPubKey();

            // With the default key, 117 bytes fit in one 128-byte block, while 118 spill into a
            // second and give 256.
            Assert.Equal(128, rsa.RSAEncode(new byte[117], pubKey).Length);
            Assert.Equal(256, rsa.RSAEncode(new byte[118], pubKey).Length);

            string pubKey2048 = RSA.Create(2048).ToXmlString(false);
            // A 2048-bit key gives 256-byte blocks, and 246 bytes need two of them, so the result
            // is 512.
            Assert.Equal(512, rsa.RSAEncode(new byte[246], pubKey2048).Length);
        }

        [Fact]
        public void EmptyOrNullInputIsNotSupported()
        {
            cRSA rsa = new cRSA();

            Assert.Throws<NotSupportedException>(() => rsa.RSAEncode(new byte[0], rsa.RSAGetPubKey()));
            Assert.Throws<NotSupportedException>(() => rsa.RSAEncode(null, rsa.RSAGetPubKey()));
            Assert.Throws<NotSupportedException>(() => rsa.RSADecode(new byte[0], rsa.RSAGetPriKey()));
            Assert.Throws<NotSupportedException>(() => rsa.RSADecode(null, rsa.RSAGetPriKey()));
        }
    }
}
