/*
 * Generates a key pair, prints the public key, then encrypts the first command-line argument and
 * decrypts it on a second instance using the exported private key.
 */
using System;
using System.Text;
using RSALibary;

iRSALibary rsa = new cRSA();
string pubKey = rsa.RSAGetPubKey();
string priKey = rsa.RSAGetPriKey();
Console.WriteLine(pubKey);

try
{
    // With no argument, the empty byte array makes RSAEncode throw NotSupportedException, which is
    // caught below to exit with code 1.
    byte[] cipher = rsa.RSAEncode(Encoding.UTF8.GetBytes(args.Length > 0 ? args[0] : ""), pubKey);
    Console.WriteLine(Convert.ToBase64String(cipher));

    iRSALibary receiver = new cRSA();
    Console.WriteLine(Encoding.UTF8.GetString(receiver.RSADecode(cipher, priKey)));
}
catch (NotSupportedException)
{
    Console.WriteLine("Nothing to encrypt: give a text on the command line.");
    return 1;
}
return 0;
