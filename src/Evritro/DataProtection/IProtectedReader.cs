using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace Evritro.DataProtection;
#pragma warning restore IDE0130 // Namespace does not match folder structure

/// <summary>
/// Gives one protected record of type T on each Read.
/// </summary>
public interface IProtectedReader<T>
{
    Task<T> Read();

} // Interface IProtectedReader
