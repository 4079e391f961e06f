// ReSharper disable once CheckNamespace
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace Evritro.DataProtection;
#pragma warning restore IDE0130 // Namespace does not match folder structure

/// <summary>
/// Fluent setters all write one shared record. A later call replaces the earlier value for that
/// field.
/// </summary>
public class MfpCustomerKeyBuilder
{
    private readonly MfpCustomerKey _customerKey = new();

    public MfpCustomerKeyBuilder ClientId(string clientId)
    {
        _customerKey.ClientId = clientId;
        return this;
    }

    public MfpCustomerKeyBuilder CustomerId(string customerId)
    {
        _customerKey.CustomerId = customerId;
        return this;
    }

    public MfpCustomerKeyBuilder PrivateRsaKey(string privateRsaKey)
    {
        _customerKey.PrivateRsaKey = privateRsaKey;
        return this;
    }

    public MfpCustomerKeyBuilder SiteKey(string siteKey)
    {
        _customerKey.SiteKey = siteKey;
        return this;
    }

    /// <summary>
    /// Each Build returns a new copy, so later setter calls do not change keys that were already
    /// built.
    /// </summary>
    public MfpCustomerKey Build()
    {
        // Treat the instance of MfpCustomerKeyBuilder as immutable.
        // This allows us to constuct multiple instance of MfpCustomerKey
        // whilst retaining fields set in the builder object.

        return new MfpCustomerKey
        {
            ClientId = _customerKey.ClientId,
            CustomerId = _customerKey.CustomerId,
            PrivateRsaKey = _customerKey.PrivateRsaKey,
            SiteKey = _customerKey.SiteKey
        };
    }

}
