/*
 * Reader that skips files and decryption and hands back the key it was constructed with.
 */
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace Evritro.DataProtection;
#pragma warning restore IDE0130 // Namespace does not match folder structure

public class MfpCustomerKeyStaticReader : MfpCustomerKeyReader
{
    public MfpCustomerKeyStaticReader(MfpCustomerKey customerKey)
    {
        MfpCustomerKey = customerKey;
    }

    public MfpCustomerKey MfpCustomerKey { get; }

    /// <summary>
    /// Returns the same instance on every call, and null if null was supplied.
    /// </summary>
    public override Task<MfpCustomerKey> Read()
    {
        return Task.FromResult(MfpCustomerKey);
    }

}
