using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace Evritro.DataProtection;
#pragma warning restore IDE0130 // Namespace does not match folder structure

/// <summary>
/// Reads through the wrapped reader on the first Read, then hands back the loaded value without
/// reading again. A failed read loads nothing, so the next Read tries again.
/// </summary>
public class ProtectedReaderCache<T> : IProtectedReader<T>
{
    private readonly IProtectedReader<T> _reader;
    private T _value;
    private bool _loaded;

    public ProtectedReaderCache(IProtectedReader<T> reader)
    {
        _reader = reader;
    } // Constructor

    public virtual async Task<T> Read()
    {
        if (!_loaded)
        {
            _value = await _reader.Read();
            _loaded = true;
        }

        return _value;
    }

} // Class ProtectedReaderCache
