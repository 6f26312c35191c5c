/*
 * Declares fixed-size value types with no readable members, which C# code can only handle through
 * pointers, plus a helper that runs cleanup callbacks when the application domain unloads or the
 * process exits. Every struct carries StructLayout Sequential with an explicit Size, and that
 * Size, not its one private field, sets how many bytes a value or array element takes.
 * ModuleUninitializer is a lock-guarded stack of EventHandler delegates: AddHandler pushes onto
 * it, and one handler subscribed to both shutdown events walks it. The exception type has no
 * members beyond its two constructors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

namespace std
{
    #region unknow
    /// <summary>
    /// With no fields and Size = 1, the struct takes one byte, so it serves only as a typed
    /// location that pointers can address; NativeCppClass marks it as a native C++ class layout.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 1), MiscellaneousBits(64), DebugInfoInPDB]
    internal struct AssignableRecordA
    {
        /// <summary>
        /// Both pointers are accepted but the body is empty, so neither is dereferenced: the target
        /// byte stays as it was, and null or equal pointers change nothing.
        /// </summary>
        [SpecialName]
        public unsafe static void CopyAssign(AssignableRecordA* target, AssignableRecordA* source)
        {
        }
    }
    #endregion

    #region unknow
    /// <summary>
    /// The same one-byte layout as AssignableRecordA, but a separate type, so pointers to the two
    /// cannot be swapped without an explicit cast.
    /// </summary>
    [DebugInfoInPDB, MiscellaneousBits(64), NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct AssignableRecordB
    {
        /// <summary>
        /// Like the A version, this copy reads and writes nothing.
        /// </summary>
        [SpecialName]
        public unsafe static void CopyAssign(AssignableRecordB* target, AssignableRecordB* source)
        {
        }
    }
    #endregion

    #region unknow
    /// <summary>
    /// Another one-byte layout, distinct from A and B only by type identity.
    /// </summary>
    [NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB,StructLayout(LayoutKind.Sequential, Size = 1)]
    internal struct AssignableRecordC
    {
        /// <summary>
        /// Empty body; a call has no effect on either record.
        /// </summary>
        [SpecialName]
        public unsafe static void CopyAssign(AssignableRecordC* target, AssignableRecordC* source)
        {
        }
    }
    #endregion

    #region unknow
    /// <summary>
    /// One-byte layout; the attribute order differs from the others but does not change the result.
    /// </summary>
    [MiscellaneousBits(64), DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass]
    internal struct AssignableRecordD
    {
        /// <summary>
        /// No bytes are copied.
        /// </summary>
        [SpecialName]
        public unsafe static void CopyAssign(AssignableRecordD* target, AssignableRecordD* source)
        {
        }
    }
    #endregion

    #region unknow
    /// <summary>
    /// One-byte layout with no fields.
    /// </summary>
    [MiscellaneousBits(64), StructLayout(LayoutKind.Sequential, Size = 1), DebugInfoInPDB, NativeCppClass]
    internal struct AssignableRecordE
    {
        /// <summary>
        /// Calling this leaves target unchanged.
        /// </summary>
        [SpecialName]
        public unsafe static void CopyAssign(AssignableRecordE* target, AssignableRecordE* source)
        {
        }
    }
    #endregion

    #region unknow
    /// <summary>
    /// Last of the one-byte records; its attributes match AssignableRecordA.
    /// </summary>
    [NativeCppClass, StructLayout(LayoutKind.Sequential, Size = 1), MiscellaneousBits(64), DebugInfoInPDB]
    internal struct AssignableRecordF
    {
        /// <summary>
        /// Empty body, like every CopyAssign in this namespace.
        /// </summary>
        [SpecialName]
        public unsafe static void CopyAssign(AssignableRecordF* target, AssignableRecordF* source)
        {
        }
    }
    #endregion
}

namespace f
{
    #region unknow
    /// <summary>
    /// Inherits the non-generic Stack, so entries are stored as object and come back in last-in,
    /// first-out order; the shared lock, not Stack itself, keeps pushes and the shutdown walk from
    /// overlapping.
    /// </summary>
    internal class ModuleUninitializer : Stack
    {
        /// <summary>
        /// A static lock shared by AddHandler and SingletonDomainUnload; it must exist before any
        /// handler can be pushed or any shutdown event can fire.
        /// </summary>
        private static object @lock;

        /// <summary>
        /// The single instance; the constructor is private, so this field is the only one ever
        /// created.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer;

        #region unknow
        /// <summary>
        /// Static initializers run in order: the lock first, then the instance, whose constructor
        /// subscribes to the shutdown events. Swapping the two lines could let an event reach
        /// SingletonDomainUnload while the lock is still null, and Monitor.Enter throws on null.
        /// </summary>
        [System.Security.SecurityCritical]
        static ModuleUninitializer()
        {
            @lock = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }
        #endregion

        #region unknow
        [System.Security.SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // One delegate is built and added to both events, so the same method runs whichever
            // event is raised. Entries are not popped while they run, so each time either event
            // fires, every handler still on the stack is called again.
            EventHandler moduleUninitializer = new EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += moduleUninitializer;
            AppDomain.CurrentDomain.ProcessExit += moduleUninitializer;
        }
        #endregion

        #region unknow
        /// <summary>
        /// PrePrepareMethod asks the runtime to prepare this method ahead of time, so it can run
        /// inside a constrained region while shutting down.
        /// </summary>
        [System.Security.SecurityCritical]
        [System.Runtime.ConstrainedExecution.PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            {
                // Monitor.Enter sets this to true only once the lock is held, so the finally
                // releases a lock only when it was really taken.
                bool flag = false;
                // Marks the following try so the runtime prepares its finally blocks in advance;
                // lock release and enumerator disposal then do not depend on work done while
                // unwinding.
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                    Monitor.Enter(@lock, ref flag);
                    // Stack enumerates from top to bottom. Example: after AddHandler(a) and then
                    // AddHandler(b), b runs before a.
                    IEnumerator enumerator = GetEnumerator();
                    try
                    {
                        // Monitor is reentrant, so a handler on this thread could call AddHandler;
                        // pushing while this loop runs makes the next MoveNext throw
                        // InvalidOperationException, so handlers must not register others.
                        while (enumerator.MoveNext())
                        {
                            // This cast throws if the stack holds anything but an EventHandler.
                            // AddHandler pushes only EventHandlers, so the cast holds as long as
                            // nothing else calls Push.
                            EventHandler current = (EventHandler)enumerator.Current;
                            // Each handler gets the sender and arguments of the shutdown event. If
                            // one throws, the rest are skipped and the exception leaves after both
                            // finally blocks run.
                            current(source, arguments);
                        }
                    }
                    finally
                    {
                        // Disposes the enumerator the way foreach would; the non-generic
                        // IEnumerator does not itself implement IDisposable, so the check comes
                        // first.
                        IDisposable disposable = enumerator as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
                finally
                {
                    // Exit is called only when flag shows the lock was acquired; calling Exit on
                    // an unheld lock throws SynchronizationLockException.
                    if (flag)
                    {
                        Monitor.Exit(@lock);
                    }
                }
            }
        }
        #endregion

        #region unknow
        /// <summary>
        /// Registers a callback to run at shutdown, taking the same lock as the walk, so a push
        /// never lands mid-iteration from another thread.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            {
                bool flag = false;
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                    Monitor.Enter(@lock, ref flag);
                    // Prepares the delegate's target ahead of time so it can run in the
                    // constrained region at shutdown; this happens at registration, not at unload.
                    RuntimeHelpers.PrepareDelegate(handler);
                    // Pushed, not appended, which is why later registrations run first. Duplicates
                    // are not checked, so registering a handler twice runs it twice.
                    Push(handler);
                }
                finally
                {
                    if (flag)
                    {
                        Monitor.Exit(@lock);
                    }
                }
            }
        }
        #endregion
    }
    #endregion

    #region unknow
    /// <summary>
    /// Serializable, paired with the protected constructor below, so instances can be rebuilt from
    /// SerializationInfo when crossing a serialization boundary.
    /// </summary>
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : Exception
    {
        /// <summary>
        /// Serialization constructor: it only forwards to Exception, because the type adds no
        /// fields of its own to restore.
        /// </summary>
        protected OpenMPWithMultipleAppdomainsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
        /// <summary>
        /// Leaves the message to the Exception default, since no text is passed.
        /// </summary>
        public OpenMPWithMultipleAppdomainsException()
        {
        }
    }
    #endregion
}

#region unknow
/// <summary>
/// Size = 30 reserves 30 bytes. The long field fills the first 8, and the remaining 22 are reserved
/// with no C# name, so only pointer code can reach them.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 30), Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord30
{
    /// <summary>
    /// The only declared field; being private, it gives no access from outside and only fixes the
    /// start of the layout.
    /// </summary>
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 32 bytes: 8 for the long field plus 24 reserved.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32), System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord32
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 33 bytes; an odd Size is honoured, so arrays of this type step by exactly 33 bytes per element.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 33), System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord33
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 34 bytes, 26 of them past the declared field.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 34), Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord34
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 35 bytes in total.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 35), System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord35
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 36 bytes with a long leading field; SizedRecord36B and SizedRecord36C have the same size but an
/// int field, and all three are distinct types.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 36), Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord36A
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 37 bytes.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 37), System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord37
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 38 bytes.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 38), Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord38
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 39 bytes.
/// </summary>
[System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 39), Microsoft.VisualC.DebugInfoInPDB]
internal struct SizedRecord39
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 40 bytes: the long field plus 32 reserved bytes.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 40), System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord40
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 41 bytes.
/// </summary>
[System.Runtime.CompilerServices.NativeCppClass, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 41), Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB]
internal struct SizedRecord41
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 42 bytes.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.CompilerServices.NativeCppClass, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 42)]
internal struct SizedRecord42
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 43 bytes.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 43), Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord43
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 44 bytes with a long field; SizedRecord44B matches its size with an int field.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 44), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.MiscellaneousBits(65)]
internal struct SizedRecord44A
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 45 bytes.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 45), Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord45
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 46 bytes.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 46), System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB]
internal struct SizedRecord46
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 47 bytes.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 47), System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord47
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 48 bytes, six times the size of its declared field.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 48), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.MiscellaneousBits(65)]
internal struct SizedRecord48
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 52 bytes with a long field, a separate type from SizedRecord52B.
/// </summary>
[System.Runtime.CompilerServices.NativeCppClass, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 52), Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65)]
internal struct SizedRecord52A
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 55 bytes.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 55)]
internal struct SizedRecord55
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 56 bytes.
/// </summary>
[System.Runtime.CompilerServices.NativeCppClass, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 56), Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65)]
internal struct SizedRecord56
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 62 bytes.
/// </summary>
[System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 62), Microsoft.VisualC.DebugInfoInPDB]
internal struct SizedRecord62
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 66 bytes.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 66), System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB]
internal struct SizedRecord66
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 67 bytes.
/// </summary>
[System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 67), Microsoft.VisualC.DebugInfoInPDB]
internal struct SizedRecord67
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 68 bytes with a long field; SizedRecord68B is the int-field twin.
/// </summary>
[System.Runtime.CompilerServices.NativeCppClass, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 68), Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB]
internal struct SizedRecord68A
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 92 bytes.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 92)]
internal struct SizedRecord92
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 95 bytes, the largest of the SizedRecord types.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 95), System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord95
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// From here the declared field is an int, so 4 bytes are named. Here Size = 20 leaves 16 reserved.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 20), System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord20A
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// 36 bytes: 4 from the int plus 32 reserved.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 36), System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord36B
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// The same 20-byte layout as SizedRecord20A, kept as its own type.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 20), System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord20B
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// 28 bytes, 24 past the int.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 28), System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord28
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// A third 36-byte type, the same shape as SizedRecord36B.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.CompilerServices.NativeCppClass, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 36)]
internal struct SizedRecord36C
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// 44 bytes with an int field.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.DebugInfoInPDB, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 44)]
internal struct SizedRecord44B
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// 52 bytes with an int field.
/// </summary>
[System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.DebugInfoInPDB, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 52), Microsoft.VisualC.MiscellaneousBits(65)]
internal struct SizedRecord52B
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// 60 bytes.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.CompilerServices.NativeCppClass, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 60), Microsoft.VisualC.DebugInfoInPDB]
internal struct SizedRecord60
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// 68 bytes with an int field.
/// </summary>
[System.Runtime.CompilerServices.NativeCppClass, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 68), Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB]
internal struct SizedRecord68B
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// 12 bytes: the int plus 8 reserved.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 12), Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.CompilerServices.NativeCppClass]
internal struct SizedRecord12A
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// The same 12-byte shape as SizedRecord12A; only the name tells them apart, so an array of n
/// entries spans 12 × n bytes, for example 36 bytes for three.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 12), Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.DebugInfoInPDB]
internal struct CoedgeInfo
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// 64 bytes with a long first field. The nested struct below is a type, not a field, so it adds
/// nothing to these 64 bytes.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 64), System.Runtime.CompilerServices.NativeCppClass]
internal struct EHExceptionRecord
{
    private long _0;

    #region unknow
    /// <summary>
    /// CLSCompliant(false) marks this public nested type as outside the Common Language
    /// Specification; it is 32 bytes, half the size of the enclosing record.
    /// </summary>
    [Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32), System.Runtime.CompilerServices.NativeCppClass, CLSCompliant(false)]
    public struct EHParameters
    {
        private long _0;
    }
    #endregion

}
#endregion

#region unknow
/// <summary>
/// Declared in the global namespace, so code in another namespace that also imports System.IO finds
/// this 56-byte struct first for an unqualified FileStream, since namespace members are searched
/// before using directives.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(64), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 56), System.Runtime.CompilerServices.NativeCppClass]
internal struct FileStream
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 32 bytes with a long field.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(64), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32), System.Runtime.CompilerServices.NativeCppClass]
internal struct GObjectsState
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// Size = 8 is exactly the long field, so no bytes are reserved beyond it.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(64), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8), System.Runtime.CompilerServices.NativeCppClass]
internal struct GString
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 40 bytes, five times GString.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(64), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 40), System.Runtime.CompilerServices.NativeCppClass]
internal struct GString2
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 12 bytes led by an int.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 12), System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB]
internal struct GStringData
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// 16 bytes: two longs' worth of space, with one declared.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.MiscellaneousBits(64), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
internal struct GTimer
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// Size = 4 matches the int exactly.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 4), Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.CompilerServices.NativeCppClass]
internal struct HDC__
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// 4 bytes, the same shape as HDC__.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 4), System.Runtime.CompilerServices.NativeCppClass]
internal struct HINSTANCE__
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// 4 bytes, the same shape as HDC__ and HINSTANCE__, but not interchangeable with them through
/// typed pointers.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 4), Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.DebugInfoInPDB]
internal struct HWND__
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// 8 bytes, room for one 64-bit pointer.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.CompilerServices.NativeCppClass, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
internal struct ICLRRuntimeHost
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 8 bytes, the same shape as ICLRRuntimeHost.
/// </summary>
[System.Runtime.CompilerServices.NativeCppClass, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8), Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65)]
internal struct ICorRuntimeHost
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 8 bytes, room for one 64-bit pointer at the start, where a COM object keeps its vtable pointer.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8), Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.DebugInfoInPDB]
internal struct IUnknown
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 8 bytes with one long.
/// </summary>
[System.Runtime.CompilerServices.NativeCppClass, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8), Microsoft.VisualC.MiscellaneousBits(65), Microsoft.VisualC.DebugInfoInPDB]
internal struct IVertexPicker
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 24 bytes, 8 more than NoIndexVP.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24), System.Runtime.CompilerServices.NativeCppClass]
internal struct IndexVP
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 32 bytes; like FileStream, it sits in the global namespace and is found before
/// System.IO.MemoryStream in unqualified lookups from other namespaces.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, Microsoft.VisualC.MiscellaneousBits(64), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32), System.Runtime.CompilerServices.NativeCppClass]
internal struct MemoryStream
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 16 bytes.
/// </summary>
[Microsoft.VisualC.DebugInfoInPDB, System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
internal struct NoIndexVP
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 104 bytes, the largest layout in the file.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(64), System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.DebugInfoInPDB, System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 104)]
internal struct SymbolBlockItem
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 64 bytes.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 64), Microsoft.VisualC.MiscellaneousBits(64), Microsoft.VisualC.DebugInfoInPDB, System.Runtime.CompilerServices.NativeCppClass]
internal struct SymbolBlockTable
{
    private long _0;
}
#endregion

#region unknow
/// <summary>
/// 8 bytes: a 4-byte int followed by 4 reserved.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8), Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.DebugInfoInPDB]
internal struct _Collvec
{
    private int _0;
}
#endregion

#region unknow
/// <summary>
/// 24 bytes with a long field.
/// </summary>
[System.Runtime.CompilerServices.NativeCppClass, Microsoft.VisualC.MiscellaneousBits(65), System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24), Microsoft.VisualC.DebugInfoInPDB]
internal struct _Ctypevec
{
    private long _0;
}
#endregion
