/*
 * Field access over an assignable Record; FieldCount is a Byte, so it can report at most 255
 * fields.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// internal use only
    /// </summary>
    public interface IGSPRecordProxy
    {
        Byte FieldCount { get; }
        IGSPField this[Int32 AIndex] { get; }
        IGSPField GetFields(Int32 AIndex);

        IGSPRecord Record { get; set; }
    }
}
