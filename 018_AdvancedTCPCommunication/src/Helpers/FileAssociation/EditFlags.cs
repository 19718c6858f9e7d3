using System;

namespace Helpers.FileAssociation
{
    /// <summary>
    /// Members are single bits combined with OR, e.g. Show | NoRemove = 0x00000012. Values are
    /// fixed, so never renumber them; 0x4000 stays unassigned.
    /// </summary>
    [Flags]
    public enum EditFlags : uint
    {
        None = 0x00000000,
        Exclude = 0x00000001,
        Show = 0x00000002,
        HasExtension = 0x00000004,
        NoEdit = 0x00000008,
        NoRemove = 0x00000010,
        NoNewVerb = 0x00000020,
        NoEditVerb = 0x00000040,
        NoRemoveVerb = 0x00000080,
        NoEditDesc = 0x00000100,
        NoEditIcon = 0x00000200,
        NoEditDflt = 0x00000400,
        NoEditVerbCmd = 0x00000800,
        NoEditVerbExe = 0x00001000,
        NoDDE = 0x00002000,
        NoEditMIME = 0x00008000,
        OpenIsSafe = 0x00010000,
        AlwaysUnsafe = 0x00020000,
        AlwaysShowExtension = 0x00040000,
        NoRecentDocuments = 0x00100000
    }
}
