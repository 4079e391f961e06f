using Console = System.Console;
using System.Threading.Tasks;
using Evritro.DataProtection;

// ReSharper disable once CheckNamespace
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace SignMessage;
#pragma warning restore IDE0130 // Namespace does not match folder structure

/// <summary>
/// Reads the protected key file named by the first argument and signs the second argument with it.
/// </summary>
public static class Program
{
    public static async Task Main(string[] args)
    {
        var key = await new MfpCustomerKeyCache(new MfpCustomerKeyReader(args[0])).Read();
        var signature = key.SignData("SHA256", args[1]);

        Console.WriteLine("CustomerId: " + key.CustomerId);
        Console.WriteLine("ClientId:   " + key.ClientId);
        Console.WriteLine("SiteKey:    " + key.SiteKey);
        Console.WriteLine("Signature:  " + signature);
        Console.WriteLine("Verified:   " + key.VerifyData("SHA256", args[1], signature));
    }

} // Class Program
