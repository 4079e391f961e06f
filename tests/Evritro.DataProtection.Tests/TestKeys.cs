using Convert = System.Convert;
using Environment = System.Environment;
using File = System.IO.File;
using Path = System.IO.Path;
using System.Collections.Generic;
using Encoding = System.Text.Encoding;
using DataProtectionScope = System.Security.Cryptography.DataProtectionScope;
using ProtectedData = System.Security.Cryptography.ProtectedData;
using RSACryptoServiceProvider = System.Security.Cryptography.RSACryptoServiceProvider;
using Xunit;

// Tests that read protected records set X_DPAPI_SCOPE, so no two tests may run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// ReSharper disable once CheckNamespace
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace Evritro.DataProtection.Tests;
#pragma warning restore IDE0130 // Namespace does not match folder structure

/// <summary>
/// Makes RSA keys and protected key files on this machine at run time.
/// </summary>
internal static class TestKeys
{
    internal static readonly string PrivateXml = NewPrivateXml();

    internal static readonly byte[] Entropy = { 0x00, 0x00, 0x00, 0x00, 0x00 };

    private static readonly List<string> WrittenFiles = new();

    internal static string NewPrivateXml()
    {
        using (var rsa = new RSACryptoServiceProvider(1024))
        {
            return rsa.ToXmlString(true);
        }
    }

    /// <summary>
    /// The Base64 of the protected UTF-8 JSON of a registration with ids "customer-1", "client-1"
    /// and "site-1".
    /// </summary>
    internal static string Protect(DataProtectionScope scope = DataProtectionScope.LocalMachine, byte[] entropy = null)
    {
        var json = "{\"CustomerId\":\"customer-1\",\"ClientId\":\"client-1\",\"SiteKey\":\"site-1\",\"PrivateRsaKey\":\"" + PrivateXml + "\"}";
        return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(json), entropy ?? Entropy, scope));
    }

    internal static string WriteFile(string content)
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, content);
        WrittenFiles.Add(path);
        return path;
    }

    internal static void DeleteFiles()
    {
        WrittenFiles.ForEach(File.Delete);
        WrittenFiles.Clear();
    }

    internal static MfpCustomerKey Key(string privateXml = null)
    {
        return new MfpCustomerKeyBuilder().CustomerId("customer-1").ClientId("client-1").SiteKey("site-1").PrivateRsaKey(privateXml ?? PrivateXml).Build();
    }

    internal static void SetScope(string value)
    {
        Environment.SetEnvironmentVariable("X_DPAPI_SCOPE", value);
    }

} // Class TestKeys
