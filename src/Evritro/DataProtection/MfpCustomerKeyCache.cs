// ReSharper disable once CheckNamespace
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace Evritro.DataProtection;
#pragma warning restore IDE0130 // Namespace does not match folder structure

/// <summary>
/// Binds the generic ProtectedReaderCache to MfpCustomerKey and passes the given reader to the base
/// constructor; it adds no members.
/// </summary>
public class MfpCustomerKeyCache : ProtectedReaderCache<MfpCustomerKey>
{

    public MfpCustomerKeyCache(IProtectedReader<MfpCustomerKey> reader) : base(reader)
    {
    } // Constructor

} // Class MfpCustomerKeyCache
