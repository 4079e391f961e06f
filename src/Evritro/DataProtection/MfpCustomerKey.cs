/*
 * Holds a customer's identifiers and an RSA private key stored as XML text, and adds extension
 * methods that sign and verify data with that key. Each signing, verifying or exporting call
 * creates a fresh RSACryptoServiceProvider and parses PrivateRsaKey through ImportFromXmlString.
 * The provider is disposed when the call ends, so no key material is kept between calls. String
 * overloads encode the message as UTF-8, and signatures as Base64, then call the byte-array
 * overloads. A stream can also be wrapped in a reader that produces a key.
 */
using RSA = System.Security.Cryptography.RSA;
using RSACryptoServiceProvider = System.Security.Cryptography.RSACryptoServiceProvider;
using RSAParameters = System.Security.Cryptography.RSAParameters;
using XmlNode = System.Xml.XmlNode;
using XmlDocument = System.Xml.XmlDocument;
using Encoding = System.Text.Encoding;
using Convert = System.Convert;
using Stream = System.IO.Stream;

// ReSharper disable once CheckNamespace
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace Evritro.DataProtection;
#pragma warning restore IDE0130 // Namespace does not match folder structure

public class MfpCustomerKey
{
    public virtual string CustomerId
    {
        get;
        internal set;
    }

    public virtual string ClientId
    {
        get;
        internal set;
    }

    public virtual string SiteKey
    {
        get;
        internal set;
    }

    public virtual string PrivateRsaKey
    {
        get;
        internal set;
    }

} // Class MfpCustomerKey

#region Extensions

public static class MfpCustomerKeyExtensions
{
    /// <summary>
    /// The reader copies the whole stream into memory at once, so the source may be closed or
    /// forward-only after this returns.
    /// </summary>
    public static MfpCustomerKeyReader ToMfpCustomerKeyReader(this Stream source)
    {
        return new MfpCustomerKeyStreamReader(source);
    }

    /// <summary>
    /// Signs the UTF-8 bytes of message and returns the signature as Base64. halg is passed
    /// straight to RSACryptoServiceProvider.SignData, which accepts a hash name, a Type or a
    /// HashAlgorithm instance.
    /// </summary>
    public static string SignData(this MfpCustomerKey key, object halg, string message)
    {
        return Convert.ToBase64String(SignData(key, halg, Encoding.UTF8.GetBytes(message)));
    }

    // ReSharper disable once InconsistentNaming
    public static void ImportFromXmlString(this RSA rsa, string xmlString)
    {
        var parameters = new RSAParameters();

        // A null XmlResolver keeps LoadXml from fetching any external DTD or entity the text
        // refers to.
        var xmlDoc = new XmlDocument { XmlResolver = null };
        xmlDoc.LoadXml(xmlString);
        // The root must be named exactly RSAKeyValue, compared case-sensitively. Otherwise the
        // method throws before any parameter is imported.
        if (xmlDoc.DocumentElement != null && xmlDoc.DocumentElement.Name.Equals(@"RSAKeyValue"))
        {
            // Child elements with unrecognised names are skipped, and elements that are absent
            // leave their field null. An element that appears twice overwrites the earlier value.
            foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
            {
                switch (node.Name)
                {
                    case @"Modulus":
                        {
                            // An empty element gives null rather than a zero-length array.
                            // Non-Base64 text throws a FormatException from Convert.
                            parameters.Modulus = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        }
                    case @"Exponent":
                        {
                            parameters.Exponent = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        }
                    case @"P":
                        {
                            parameters.P = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        }
                    case @"Q":
                        {
                            parameters.Q = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        }
                    case @"DP":
                        {
                            parameters.DP = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        }
                    case @"DQ":
                        {
                            parameters.DQ = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        }
                    case @"InverseQ":
                        {
                            parameters.InverseQ = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        }
                    case @"D":
                        {
                            parameters.D = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        }
                }
            }
        }
        else
        {
            throw new System.Exception("Invalid XML RSA key.");
        }

        // Parameters are imported only after the whole document has been read, so a partial set
        // never reaches the provider.
        rsa.ImportParameters(parameters);
    }

    /// <summary>
    /// The private key is needed here, because signing uses the D, P and Q parameters parsed from
    /// PrivateRsaKey.
    /// </summary>
    public static byte[] SignData(this MfpCustomerKey key, object halg, byte[] data)
    {
        using (var rsa = new RSACryptoServiceProvider())
        {
            rsa.ImportFromXmlString(key.PrivateRsaKey);

            // Sign the hash
            return rsa.SignData(data, halg);
        } // using RSACryptoServiceProvider
    }

    /// <summary>
    /// The Base64 signature is decoded before verifying, so malformed Base64 throws instead of
    /// returning false.
    /// </summary>
    public static bool VerifyData(this MfpCustomerKey key, object halg, string message, string signature)
    {
        return VerifyData(key, halg, Encoding.UTF8.GetBytes(message), Convert.FromBase64String(signature));
    }

    public static bool VerifyData(this MfpCustomerKey key, object halg, string message, byte[] signature)
    {
        return VerifyData(key, halg, Encoding.UTF8.GetBytes(message), signature);
    }

    /// <summary>
    /// Verification uses only the public half from ExportPublicKey, but that half is still derived
    /// from PrivateRsaKey, so a key without PrivateRsaKey cannot verify.
    /// </summary>
    public static bool VerifyData(this MfpCustomerKey key, object halg, byte[] data, byte[] signature)
    {
        using (var rsa = new RSACryptoServiceProvider())
        {
            rsa.ImportParameters(key.ExportPublicKey());

            return rsa.VerifyData(data, halg, signature);
        } // using RSACryptoServiceProvider
    }

    // ReSharper disable once InconsistentNaming
    internal static RSAParameters ExportPrivateKey(this MfpCustomerKey key)
    {
        using (var rsa = new RSACryptoServiceProvider())
        {
            rsa.ImportFromXmlString(key.PrivateRsaKey);

            // Passing true includes the private parameters in the result.
            return rsa.ExportParameters(true);
        }
    }

    // ReSharper disable once InconsistentNaming
    internal static RSAParameters ExportPublicKey(this MfpCustomerKey key)
    {
        using (var rsa = new RSACryptoServiceProvider())
        {
            // Export won't do anything if we don't import our key first.
            rsa.ImportFromXmlString(key.PrivateRsaKey);

            // Passing false keeps only Modulus and Exponent.
            return rsa.ExportParameters(false);
        }
    }

}

#endregion
