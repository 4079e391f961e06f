/*
 * Checks that the readers turn a DPAPI-protected Base64 key file or stream into a key record, that
 * the cache hands back its first result, and how the protection scope is taken from the
 * X_DPAPI_SCOPE variable. Each test starts with that variable cleared by the constructor and ends
 * with Dispose deleting the temp files TestKeys wrote, so no test leaks a scope or a file into the
 * next.
 */
using Exception = System.Exception;
using IDisposable = System.IDisposable;
using InvalidOperationException = System.InvalidOperationException;
using File = System.IO.File;
using MemoryStream = System.IO.MemoryStream;
using Encoding = System.Text.Encoding;
using DataProtectionScope = System.Security.Cryptography.DataProtectionScope;
using System.Threading.Tasks;
using Xunit;

// ReSharper disable once CheckNamespace
#pragma warning disable IDE0130 // Namespace does not match folder structure
namespace Evritro.DataProtection.Tests;
#pragma warning restore IDE0130 // Namespace does not match folder structure

public class MfpCustomerKeyReaderTests : IDisposable
{
    public MfpCustomerKeyReaderTests()
    {
        // Clearing the variable makes LocalMachine the scope in use, which matches the default
        // scope of TestKeys.Protect; a value left by a scope test would otherwise change later
        // reads.
        TestKeys.SetScope(null);
    } // Constructor

    public void Dispose()
    {
        TestKeys.DeleteFiles();
    }

    [Fact]
    public async Task Read_GivesTheRecordOfTheProtectedFile()
    {
        var key = await new MfpCustomerKeyReader(TestKeys.WriteFile(TestKeys.Protect())).Read();

        Assert.Equal("customer-1", key.CustomerId);
        Assert.Equal("client-1", key.ClientId);
        Assert.Equal("site-1", key.SiteKey);
        Assert.Equal(TestKeys.PrivateXml, key.PrivateRsaKey);
    }

    [Fact]
    public async Task StreamReader_ReadsAgainAfterTheSourceIsDisposed()
    {
        MfpCustomerKeyReader reader;
        using (var source = new MemoryStream(Encoding.UTF8.GetBytes(TestKeys.Protect())))
        {
            // The reader is built while the stream is open but read only after it is disposed, so
            // this passes only if the content is taken in at construction; the two reads show it
            // is kept and not used up.
            reader = source.ToMfpCustomerKeyReader();
        }

        Assert.Equal("customer-1", (await reader.Read()).CustomerId);
        Assert.Equal("customer-1", (await reader.Read()).CustomerId);
    }

    [Fact]
    public async Task Cache_ReadsOnceAndKeepsTheKeyAfterTheFileIsGone()
    {
        var path = TestKeys.WriteFile(TestKeys.Protect());
        var cache = new MfpCustomerKeyCache(new MfpCustomerKeyReader(path));

        var first = await cache.Read();
        // Deleting the file after the first Read shows the second Read does not go back to the
        // file, and Assert.Same checks that the very same instance comes back.
        File.Delete(path);

        Assert.Same(first, await cache.Read());
    }

    [Fact]
    public async Task StaticReader_GivesTheSameInstance()
    {
        var key = TestKeys.Key();

        Assert.Same(key, await new MfpCustomerKeyStaticReader(key).Read());
    }

    [Fact]
    public async Task Read_WithABlankPath_Throws()
    {
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => new MfpCustomerKeyReader(" ").Read());

        Assert.Equal("Source file not defined.", error.Message);
    }

    [Fact]
    public async Task Read_WithAnotherEntropy_Fails()
    {
        // Only the entropy differs from TestKeys.Entropy, so unprotecting must fail; any exception
        // type is accepted.
        var path = TestKeys.WriteFile(TestKeys.Protect(entropy: new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05 }));

        await Assert.ThrowsAnyAsync<Exception>(() => new MfpCustomerKeyReader(path).Read());
    }

    [Fact]
    public async Task Scope_ComesFromTheEnvironment()
    {
        var path = TestKeys.WriteFile(TestKeys.Protect(DataProtectionScope.CurrentUser));

        // With the variable cleared the reader uses LocalMachine, which cannot unprotect
        // CurrentUser data; setting "CurrentUser" then makes the same file readable.
        await Assert.ThrowsAnyAsync<Exception>(() => new MfpCustomerKeyReader(path).Read());

        TestKeys.SetScope("CurrentUser");
        Assert.Equal("customer-1", (await new MfpCustomerKeyReader(path).Read()).CustomerId);
    }

    [Theory]
    [InlineData(" ")]
    [InlineData("NoSuchScope")]
    public async Task Scope_BlankOrUnparsable_FallsBackToLocalMachine(string value)
    {
        TestKeys.SetScope(value);

        Assert.Equal("customer-1", (await new MfpCustomerKeyReader(TestKeys.WriteFile(TestKeys.Protect())).Read()).CustomerId);
        // Both cases show LocalMachine is used: its file reads, while the CurrentUser file fails.
        await Assert.ThrowsAnyAsync<Exception>(() => new MfpCustomerKeyReader(TestKeys.WriteFile(TestKeys.Protect(DataProtectionScope.CurrentUser))).Read());
    }

} // Class MfpCustomerKeyReaderTests
