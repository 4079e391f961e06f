/*
 * Chooses the DPAPI protection scope from an environment variable, falling back to a default, and
 * holds the entropy bytes used when protecting customer keys.
 */
using Environment = System.Environment;
using Enum = System.Enum;
using DataProtectionScope = System.Security.Cryptography.DataProtectionScope;

// ReSharper disable once CheckNamespace
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace Evritro.DataProtection;
#pragma warning restore IDE0130 // Namespace does not match folder structure

public static class Internals
{
    private const string DpapiScope = "X_DPAPI_SCOPE";

    /// <summary>
    /// Returns defaultScope when the variable is unset, blank or unparseable, or when reading it
    /// throws. The variable is read again on every call.
    /// </summary>
    internal static DataProtectionScope GetDpapiScope(DataProtectionScope defaultScope = DataProtectionScope.LocalMachine)
    {
        try
        {
            var maybeScope = Environment.GetEnvironmentVariable(DpapiScope);
            if (string.IsNullOrWhiteSpace(maybeScope))
            {
                return defaultScope;
            }

            // TryParse is case-sensitive and also accepts numeric text, so "CurrentUser" and "0"
            // both yield CurrentUser.
            if (Enum.TryParse<DataProtectionScope>(maybeScope, out var result))
            {
                return result;
            }
        }
        catch
        {
            // ignored
        }

        return defaultScope;
    }

    internal static readonly byte[] CustomerKeyEntropy = { 0x00, 0x00, 0x00, 0x00, 0x00 };

} // Class Internals
