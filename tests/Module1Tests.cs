/*
 * Calls the static methods of Module1 directly on a CancellationTokenSourceManager placed in
 * native memory. A dictionary of token sources is attached, then looked up, cancelled, trimmed by
 * id and finally torn down, with ids that are absent tried alongside present ones.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Xunit;

namespace Belrinor.Hub.Sdk.Tests;

public unsafe class Module1Tests
{
    [Fact]
    public void TheTypeLoads()
    {
        // Running the static constructor checks that the type loads without throwing before its
        // non-public static methods are counted.
        RuntimeHelpers.RunClassConstructor(typeof(Module1).TypeHandle);
        Assert.NotEmpty(typeof(Module1).GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic));
    }

    [Fact]
    public void TheCancellationTokenManagerFindsCancelsAndRemovesSources()
    {
        // AllocZeroed starts the struct as all zero bytes. The finally block frees the memory even
        // when an assertion fails.
        var manager = (CancellationTokenSourceManager*)NativeMemory.AllocZeroed((nuint)sizeof(CancellationTokenSourceManager));
        try
        {
            var sources = new Dictionary<long, CancellationTokenSource> { [7] = new CancellationTokenSource() };
            Module1.ConstructDictionaryRoot((msclr.cn*)manager, sources);

            Assert.True(Module1.ContainsCancellationToken(manager, 7));
            // The absent id 8 gives false, then null from the lookup, and cancelling it has no
            // effect and does not throw.
            Assert.False(Module1.ContainsCancellationToken(manager, 8));
            Assert.Same(sources[7], Module1.GetCancellationTokenSource(manager, 7));
            Assert.Null(Module1.GetCancellationTokenSource(manager, 8));

            Module1.CancelToken(manager, 8);
            Module1.CancelToken(manager, 7);
            Assert.True(sources[7].IsCancellationRequested);

            Module1.RemoveCancellationTokenSource(manager, 7);
            Assert.False(Module1.ContainsCancellationToken(manager, 7));
            // Removing an id that is already gone must not throw.
            Module1.RemoveCancellationTokenSource(manager, 7);

            Module1.DestroyTokenSourceManager(manager);
            // After Destroy, the manager's first eight bytes are expected to be zero again.
            Assert.Equal(0L, *(long*)manager);
        }
        finally
        {
            NativeMemory.Free(manager);
        }
    }
}
