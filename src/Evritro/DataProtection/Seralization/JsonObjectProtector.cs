using Convert = System.Convert;
using MemoryStream = System.IO.MemoryStream;
using DataContractJsonSerializer = System.Runtime.Serialization.Json.DataContractJsonSerializer;
using DataProtectionScope = System.Security.Cryptography.DataProtectionScope;
using ProtectedData = System.Security.Cryptography.ProtectedData;

// ReSharper disable once CheckNamespace
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace Evritro.DataProtection.Seralization;
#pragma warning restore IDE0130 // Namespace does not match folder structure

/// <summary>
/// Turns Base64 text of DPAPI-protected JSON back into a T. The entropy and scope must match the
/// ones used when the record was protected, or Unprotect throws.
/// </summary>
public class JsonObjectProtector<T>
{
    public T Unprotect(string protectedContent, byte[] entropy, DataProtectionScope scope)
    {
        var json = ProtectedData.Unprotect(Convert.FromBase64String(protectedContent), entropy, scope);

        using (var stream = new MemoryStream(json))
        {
            return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
        } // using MemoryStream
    }

} // Class JsonObjectProtector
