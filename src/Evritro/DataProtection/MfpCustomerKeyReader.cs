/*
 * Loads a customer key from DPAPI-protected text. Read opens the configured file and passes its
 * stream to Read(Stream). That method reads all the text, unprotects it into a registration object
 * using the shared entropy and the current scope, and copies the four fields into a new
 * MfpCustomerKey. Subclasses override Read to supply keys from other sources.
 */
using File = System.IO.File;
using FileStream = System.IO.FileStream;
using InvalidOperationException = System.InvalidOperationException;
using StreamReader = System.IO.StreamReader;
using Stream = System.IO.Stream;
using Encoding = System.Text.Encoding;
using DataProtectionScope = System.Security.Cryptography.DataProtectionScope;
using System.Threading.Tasks;
using ElteLix.ManagedPrintServices.Client.Agent.Common.Integration;
using JsonObjectProtector = Evritro.DataProtection.Seralization.JsonObjectProtector<ElteLix.ManagedPrintServices.Client.Agent.Common.Integration.MfpClientIntegration.Registration>;

// ReSharper disable once CheckNamespace
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace Evritro.DataProtection;
#pragma warning restore IDE0130 // Namespace does not match folder structure

public class MfpCustomerKeyReader : IProtectedReader<MfpCustomerKey>
{
    // ReSharper disable once InconsistentNaming
    internal static DataProtectionScope DefaultScope = DataProtectionScope.LocalMachine;

    /// <summary>
    /// Computed on each access, so a change to the environment variable or to DefaultScope affects
    /// the next read.
    /// </summary>
    internal static DataProtectionScope Scope => Internals.GetDpapiScope(DefaultScope);

    private readonly string _path;

    public MfpCustomerKeyReader(string path)
    {
        _path = path;
    }

    public MfpCustomerKeyReader()
    {
        // Unset.
    }

    /// <summary>
    /// The parameterless constructor leaves _path null, so this base Read throws unless a subclass
    /// overrides it.
    /// </summary>
    public virtual async Task<MfpCustomerKey> Read()
    {
        if (string.IsNullOrWhiteSpace(_path))
        {
            throw new InvalidOperationException("Source file not defined.");
        }

        using (var stream = File.OpenRead(_path))
        {
            return await Read(stream);
        }
    }

    // ReSharper disable once MemberCanBePrivate.Global
    internal async Task<MfpCustomerKey> Read(Stream source)
    {
        // leaveOpen is true, so disposing the reader does not close the caller's stream. A byte
        // order mark, if present, overrides UTF-8.
        using (var reader = new StreamReader(source, Encoding.UTF8, true, 1024, true))
        {
            var protectedContent = await reader.ReadToEndAsync();
            // Unprotecting needs the same entropy and scope that were used when the text was
            // protected.
            var reg = new JsonObjectProtector().Unprotect(protectedContent, Internals.CustomerKeyEntropy, Scope);

            // Convert from DTO to MfpCustomerKey using this intermediate class.
            return new MfpCustomerKey
            {
                CustomerId = reg.CustomerId,
                ClientId = reg.ClientId,
                PrivateRsaKey = reg.PrivateRsaKey,
                SiteKey = reg.SiteKey
            };
        }
    }

}
