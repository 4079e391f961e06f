using MemoryStream = System.IO.MemoryStream;
using Stream = System.IO.Stream;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace Evritro.DataProtection;
#pragma warning restore IDE0130 // Namespace does not match folder structure

public class MfpCustomerKeyStreamReader : MfpCustomerKeyReader
{
    private readonly MemoryStream _source;

    public MfpCustomerKeyStreamReader(Stream source)
    {
        _source = new MemoryStream();
        // Copying here means every later Read starts from a buffered copy, whatever the source
        // stream supports.
        source.CopyTo(_source); // Allow re use of forward only streams
    }

    public override async Task<MfpCustomerKey> Read()
    {
        // Ensure thread safety when using the same MemoryStream.
        // The 'Position' is a property of the stream and doesn't behave properly with async without a lock statement.
        lock (_source)
        {
            // Rewinding is needed because an earlier read leaves the position at the end of the
            // copy.
            _source.Position = 0;

            // The read is run synchronously inside the lock, because await is not allowed in a
            // lock block.
            return Read(_source).ConfigureAwait(false).GetAwaiter().GetResult();
        } // lock memory stream
    }

}
