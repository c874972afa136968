/*
 * Exposes RSA key generation and block-wise RSA encryption and decryption to COM clients. Each
 * cRSA instance creates one key pair when constructed, and the getters export it as XML strings.
 * RSAEncode and RSADecode do not use that key: each builds its own provider from the XML string
 * passed in. Encryption cuts the input into chunks that fit PKCS#1 v1.5 padding and joins the
 * fixed-size ciphertext blocks, which decryption then reads back block by block.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace RSALibary
{
    #region iRSALibary

    [ComVisible(true)]
    public interface iRSALibary
    {
        /// <summary>
        /// 获取公匙
        /// </summary>
        /// <returns></returns>
        string RSAGetPubKey();

        /// <summary>
        /// 获取私匙
        /// </summary>
        /// <returns></returns>
        string RSAGetPriKey();

        /// <summary>
        /// 公匙加密
        /// </summary>
        /// <param name="plainBytes"></param>
        /// <param name="sPubKey"></param>
        /// <returns></returns>
        byte[] RSAEncode(byte[] plainBytes, string sPubKey);

        /// <summary>
        /// 私匙解密
        /// </summary>
        /// <param name="plainBytes"></param>
        /// <param name="sPriKey"></param>
        /// <returns></returns>
        byte[] RSADecode(byte[] plainBytes, string sPriKey);
    }

    #endregion

    /// <summary>
    /// AutoDual generates a class interface, so COM callers can bind to the public members both
    /// early and late.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class cRSA : iRSALibary
    {

        /// <summary>
        /// Holds the instance's key pair, which only the two getter methods read.
        /// </summary>
        private RSACryptoServiceProvider rsa;
        public cRSA()
        {
            // The parameterless constructor gives a freshly generated random key pair of the
            // provider's default size.
            rsa = new RSACryptoServiceProvider();
        }

        /// <summary>
        /// 获取公匙
        /// </summary>
        /// <returns></returns>
        public string RSAGetPubKey()
        {
            return this.rsa.ToXmlString(false);
        }

        /// <summary>
        /// 获取私匙
        /// </summary>
        /// <returns></returns>
        public string RSAGetPriKey()
        {
            // Passing true adds the private parameters, so anyone holding this string can decrypt.
            return this.rsa.ToXmlString(true);
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="plainBytes">加密内容</param>
        /// <param name="sPubKey">公匙</param>
        /// <returns>加密结果资料</returns>
        public byte[] RSAEncode(byte[] plainBytes, string sPubKey)
        {
            if (plainBytes == null || plainBytes.Length <= 0)
            {
                // Null or empty input throws instead of returning an empty array.
                throw new NotSupportedException();
            }
            // This local shadows the field, so the key comes only from sPubKey.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(sPubKey);

            // PKCS#1 v1.5 padding needs at least 11 bytes. For a 2048-bit key the chunk is 256 -
            // 11 = 245 bytes, so 500 input bytes become chunks of 245, 245 and 10, giving three
            // 256-byte blocks (768 bytes).
            int groupBufSize = rsa.KeySize / 8 - 11;
            byte[] buf = new byte[groupBufSize];

            using (MemoryStream ms = new MemoryStream(plainBytes))
            {
                using (MemoryStream msEncode = new MemoryStream())
                {
                    while (true)
                    {
                        int len = ms.Read(buf, 0, groupBufSize);
                        if (len > 0)
                        {
                            byte[] tempBuf = new byte[len];
                            Array.Copy(buf, 0, tempBuf, 0, len);
                            // Passing false selects PKCS#1 v1.5 padding. Every output block is
                            // KeySize/8 bytes long, whatever the chunk length.
                            byte[] encodedBuf = rsa.Encrypt(tempBuf, false);
                            msEncode.Write(encodedBuf, 0, encodedBuf.Length);
                            continue;
                        }
                        break;
                    }
                    return msEncode.ToArray();
                }
            }

        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="plainBytes">解密内容</param>
        /// <param name="sPriKey">私匙</param>
        /// <returns>解密结果资料</returns>
        public byte[] RSADecode(byte[] plainBytes, string sPriKey)
        {
            if (plainBytes == null || plainBytes.Length <= 0)
            {
                throw new NotSupportedException();
            }
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            // sPriKey must be XML that includes the private parameters, such as the string from
            // RSAGetPriKey.
            rsa.FromXmlString(sPriKey);

            // Reading exactly KeySize/8 bytes at a time splits the input back into the blocks
            // RSAEncode wrote. This only works if the same key pair's size is used.
            int groupBufSize = rsa.KeySize / 8;
            byte[] buf = new byte[groupBufSize];

            using (MemoryStream ms = new MemoryStream(plainBytes))
            {
                using (MemoryStream msDecode = new MemoryStream())
                {
                    while (true)
                    {
                        int len = ms.Read(buf, 0, groupBufSize);
                        if (len > 0)
                        {
                            byte[] tempBuf = new byte[len];
                            Array.Copy(buf, 0, tempBuf, 0, len);
                            // Each block decrypts to its original chunk, and writing the chunks in
                            // order rebuilds the plaintext.
                            byte[] decodedBuf = rsa.Decrypt(tempBuf, false);
                            msDecode.Write(decodedBuf, 0, decodedBuf.Length);
                            continue;
                        }
                        break;
                    }
                    return msDecode.ToArray();
                }
            }

        }

    }
}
