using System.Runtime.InteropServices;

/// <summary>
/// The document and print-ticket streams of an XPS print job (XpsPrint.dll): ISequentialStream plus Close.
/// </summary>
[ComImport]
[Guid("7A77DC5F-45D6-4DFF-9307-D8CB846347CA")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IXpsPrintJobStream
{
    void Read([MarshalAs(UnmanagedType.LPArray)] byte[] pv, uint cb, out uint pcbRead);

    void Write([MarshalAs(UnmanagedType.LPArray)] byte[] pv, uint cb, out uint pcbWritten);

    void Close();
}
