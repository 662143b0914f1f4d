// Types that Module1 names and the decompiled image did not carry. The native structs keep only
// the size that Module1 reads and writes through their pointers.

using System;
using System.Runtime.InteropServices;

namespace b
{
    internal enum Progress
    {
        NotStarted,
        Started,
        Finished
    }

    internal class ModuleLoadException : Exception
    {
        public ModuleLoadException(string message) : base(message)
        {
        }

        public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A failure of the clean-up after a failed load; the clean-up's own exception is kept beside
    /// the load failure.
    /// </summary>
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        public Exception NestedException { get; }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }
    }

    /// <summary>
    /// Runs the module's teardown when the domain unloads or the process exits.
    /// </summary>
    internal class ModuleUninitializer
    {
        internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

        internal void AddHandler(EventHandler handler)
        {
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }
    }

    /// <summary>
    /// Holds the handle of the current load error message.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct LanguageSupport { }

    internal class ThisModule { }
}

namespace j
{
    internal struct __clr_placement_new_t { }
}

namespace std
{
    internal struct exception_ptr { }
    internal struct _Container_base0 { }
    internal struct _Fake_allocator { }
    internal struct _Iterator_base12 { }
    internal struct _Fake_proxy_ptr_impl { }
    internal struct dt { }
    internal struct dx
    {
        internal struct _Bxty { }
    }
    internal struct cc { }
    internal struct ed { }
    internal struct ec { }
    internal struct bi { }
}

namespace msclr
{
    /// <summary>
    /// Root of a SpeechRecognizer: one GCHandle slot.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct co { }

    /// <summary>
    /// Root of the cancellation-token dictionary: one GCHandle slot.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct cn { }

    namespace interop.details
    {
        /// <summary>
        /// Holder of a native char buffer: one pointer slot.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        internal struct cp { }
    }
}

/// <summary>
/// The recognizer root that native callers own: one GCHandle slot.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct InternalSpeechRecognizerWrapper { }

/// <summary>
/// One slot holding the address of its InternalSpeechRecognizerWrapper.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct SpeechRecognizerWrapper { }

/// <summary>
/// The dictionary root's handle slot first, then room for the rest of the native object.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct CancellationTokenSourceManager { }

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct dz { }

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct ea { }

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct hq { }

internal struct _s__ThrowInfo { }

internal struct __std_exception_data { }

internal struct _EXCEPTION_POINTERS { }

internal enum __scrt_native_startup_state
{
    uninitialized,
    initializing,
    initialized
}
