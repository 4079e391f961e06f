/*
 * Checks the key builder and the RSA helpers of the key record. Each Build must give a separate
 * record, SignData must sign the UTF-8 bytes of a string and return Base64, and VerifyData must
 * accept string or byte forms of the message and signature while rejecting a changed message or
 * another key's signature. ImportFromXmlString must load the same key as FromXmlString but reject
 * any root other than RSAKeyValue, and a record holding only the public key can verify but not
 * sign.
 */
using Convert = System.Convert;
using Exception = System.Exception;
using CryptographicException = System.Security.Cryptography.CryptographicException;
using RSACryptoServiceProvider = System.Security.Cryptography.RSACryptoServiceProvider;
using Encoding = System.Text.Encoding;
using Xunit;

// ReSharper disable once CheckNamespace
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace Evritro.DataProtection.Tests;
#pragma warning restore IDE0130 // Namespace does not match folder structure

public class MfpCustomerKeyTests
{
    [Fact]
    public void Builder_BuildsANewCopyEachTime()
    {
        var builder = new MfpCustomerKeyBuilder().CustomerId("customer-1").ClientId("client-1").SiteKey("site-1").PrivateRsaKey(TestKeys.PrivateXml);

        var first = builder.Build();
        // Changing the builder after the first Build must leave first unchanged, which shows Build
        // copies the builder's values.
        builder.CustomerId("customer-2");
        var second = builder.Build();

        Assert.NotSame(first, second);
        Assert.Equal("customer-1", first.CustomerId);
        Assert.Equal("client-1", first.ClientId);
        Assert.Equal("site-1", first.SiteKey);
        Assert.Equal(TestKeys.PrivateXml, first.PrivateRsaKey);
        Assert.Equal("customer-2", second.CustomerId);
    }

    [Fact]
    public void SignData_SignsTheUtf8Message()
    {
        var key = TestKeys.Key();

        var signature = key.SignData("SHA256", "hello");

        // The string overload must equal the Base64 of the byte overload on the UTF-8 bytes, and a
        // separate provider loaded from the same XML must verify it, so the signature is usable
        // outside the key record.
        Assert.Equal(Convert.ToBase64String(key.SignData("SHA256", Encoding.UTF8.GetBytes("hello"))), signature);
        using (var rsa = new RSACryptoServiceProvider())
        {
            rsa.FromXmlString(TestKeys.PrivateXml);
            Assert.True(rsa.VerifyData(Encoding.UTF8.GetBytes("hello"), "SHA256", Convert.FromBase64String(signature)));
        }
    }

    [Fact]
    public void VerifyData_HoldsOnlyForTheKeysOwnSignatureOfTheMessage()
    {
        var key = TestKeys.Key();
        var signature = key.SignData("SHA256", "hello");
        // A freshly made key pair signs the same message; the record's key must reject that
        // signature.
        var otherSignature = TestKeys.Key(TestKeys.NewPrivateXml()).SignData("SHA256", "hello");

        Assert.True(key.VerifyData("SHA256", "hello", signature));
        Assert.True(key.VerifyData("SHA256", "hello", Convert.FromBase64String(signature)));
        Assert.True(key.VerifyData("SHA256", Encoding.UTF8.GetBytes("hello"), Convert.FromBase64String(signature)));
        // "hello!" differs by one character, so its hash differs and verification fails.
        Assert.False(key.VerifyData("SHA256", "hello!", signature));
        Assert.False(key.VerifyData("SHA256", "hello", otherSignature));
    }

    [Fact]
    public void ImportFromXmlString_ImportsTheKey()
    {
        using (var rsa = new RSACryptoServiceProvider())
        using (var expected = new RSACryptoServiceProvider())
        {
            rsa.ImportFromXmlString(TestKeys.PrivateXml);
            expected.FromXmlString(TestKeys.PrivateXml);

            // Comparing D, the private exponent, and Modulus shows both the private and the public
            // parts were imported.
            Assert.Equal(expected.ExportParameters(true).D, rsa.ExportParameters(true).D);
            Assert.Equal(expected.ExportParameters(false).Modulus, rsa.ExportParameters(false).Modulus);
        }
    }

    [Fact]
    public void ImportFromXmlString_WithAnotherRoot_Throws()
    {
        using (var rsa = new RSACryptoServiceProvider())
        {
            // Renaming the root to RsaKeyValue changes only the letter case, which must still be
            // refused with the message "Invalid XML RSA key."
            var error = Assert.ThrowsAny<Exception>(() => rsa.ImportFromXmlString(TestKeys.PrivateXml.Replace("RSAKeyValue", "RsaKeyValue")));

            Assert.Equal("Invalid XML RSA key.", error.Message);
        }
    }

    [Fact]
    public void PublicOnlyKey_VerifiesButCannotSign()
    {
        string publicXml;
        using (var rsa = new RSACryptoServiceProvider())
        {
            rsa.FromXmlString(TestKeys.PrivateXml);
            // ToXmlString(false) exports only the public parts, so the record built from it has no
            // private exponent.
            publicXml = rsa.ToXmlString(false);
        }
        var publicKey = TestKeys.Key(publicXml);

        Assert.True(publicKey.VerifyData("SHA256", "hello", TestKeys.Key().SignData("SHA256", "hello")));
        // Signing needs the private key, so the public-only record throws a
        // CryptographicException, while verifying a signature from the full key still works.
        Assert.ThrowsAny<CryptographicException>(() => publicKey.SignData("SHA256", "hello"));
    }

} // Class MfpCustomerKeyTests
