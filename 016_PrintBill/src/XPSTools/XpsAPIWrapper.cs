using System;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Printing;


namespace XPSTools
{
    /// <summary>
    /// Type of image to create
    /// </summary>
    public enum ImageType
    {
        /// <summary>
        /// Create a PNG image
        /// </summary>
        Png,
        /// <summary>
        /// Create a JPEG image
        /// </summary>
        Jpeg,
        /// <summary>
        /// Create a TIFF image
        /// </summary>
        Tiff,
        /// <summary>
        /// Create a BMP image
        /// </summary>
        Bmp,
        /// <summary>
        /// Create a GIF image
        /// </summary>
        Gif,
    }
}

/// <summary>
/// Defines the XpsPrintJob method which is used to Send XPS to printer.
/// </summary>
internal static class NativeMethods
{
    #region Public Members

    /// <summary>
    /// Version of the native StartXpsJob call.
    /// Starts an XPS print job on the XPS spooler and cooperates with the spooler 
    /// to provide the necessary managed interfaces to write the XPS print job's package and print ticket streams.
    /// </summary>
    /// <param name="printerName">pszPrinterName [in]
    /// The name of the target printer for the print job. For information about printer names, see OpenPrinter.</param>
    /// <param name="jobName">pszJobName [in]
    /// The name of the print job string that will be used to set the XPS_JOB_INFO1.pszDocumentName member and be displayed in the print queue.
    /// The job name may change if it conflicts with an existing job name.
    /// The job name can't start with four slashes followed by the printer name or just four slashes.
    /// If NULL, the Print Spooler will replace with "Local Downlevel Document", or "Local Restart Document" respectively.</param>
    /// <param name="outputFileName">pszOutputFileName [in]
    /// The full path of the output XPS document file. This file will be populated by the XPS output queue
    /// after the print job and write operations are complete.
    /// If NULL, the print job will not write a copy of the data and printer-level printing errors will generate balloon notifications.
    /// This functionality is only supported when working on a device with direct attached printers.</param>
    /// <param name="progressEvent">hEventProgress [in]
    /// An optional print job progress event. This event will be signaled by the XPS Print Job when documentStream is written to.
    /// Typically, this event will be a handle to an event that will be signaled when it is necessary to write to documentStream.</param>
    /// <param name="completionEvent">hEventComplete [in]
    /// An optional print job completion event.
    /// This event will be signaled after the print job has been terminated and the print job is complete.
    /// This event is signaled when OnEndJob has been invoked or after a call to IXpsPrintJob::Cancel.
    /// Typically, this event will be a handle to an event that will be signaled when the print job has completed.
    /// Once the event has been signaled, the print job Status can be queried for completion information or error information.
    /// This event does not guarantee that the associated output XPS document is complete.
    /// To determine the out put XPS document's status, use the job's completion and output file status,
    /// which is signaled through the IXPSDiscardControl2 interface.</param>
    /// <param name="printablePagesOn">pPrintablePagesOn [in]
    /// An optional list of 1-based pages which are available for printing, such as ([1,4..9,20])
    /// with a default of NULL meaning that all pages in the document should be considered available for printing.
    /// This parameter is not supported on down level print devices and must be set to NULL for all other devices.</param>
    /// <param name="printablePagesOnCount">printablePagesOnCount [in]
    /// The allocated size of the array of uint32 page numbers identifying which pages in the job's document are considered available for printing
    /// by the XPS printer driver. This value must be zero when pPrintablePagesOn is NULL.</param>
    /// <param name="xpsPrintJob">ppXpsPrintJob [out, retval]
    /// This returns a retained interface to the print job control. This interface can be used to cancel a print job and query its status.</param>
    /// <param name="documentStream">ppDocumentStream [out, retval]
    /// This returns a retained interface to the print job document stream. This interface provides access to the XPS content to be printed.</param>
    /// <param name="printTicketStream">ppPrintTicketStream [out, retval]
    /// This returns a retained interface to the print job print ticket stream. This interface provides access to the XPS printer ticket for this print job.</param>
    /// <returns>
    /// Returns S_OK or an error. Please see the documentation on the parameters for additional return information
    /// </returns>
    [DllImport("XpsPrint.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]

    public static extern int StartXpsPrintJob(
        [MarshalAs(UnmanagedType.LPWStr)] string printerName,
        [MarshalAs(UnmanagedType.LPWStr)] string jobName,
        [MarshalAs(UnmanagedType.LPWStr)] string outputFileName,
        IntPtr progressEvent,
        SafeWaitHandle completionEvent,
        [MarshalAs(UnmanagedType.LPArray)]byte[] printablePagesOn,
        int printablePagesOnCount,
        out IXpsPrintJob xpsPrintJob,
        out IXpsPrintJobStream documentStream,
        out IXpsPrintJobStream printTicketStream);
    #endregion
}

/// <summary>
/// Status of an XPS print job.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct XPS_JOB_STATUS
{
    public uint jobId;
    public int currentDocument;
    public int currentPage;
    public int currentPageTotal;
    public int completion;
    public int jobStatus;
}

/// <summary>
/// Interface to monitor and cancel a print job.
/// </summary>
[ComImport]
[Guid("5AB89B06-8194-425F-AB3B-D7A96E350161")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IXpsPrintJob
{
    /// <summary>
    /// Cancels an XPS print job.
    /// </summary>
    void Cancel();

    /// <summary>
    /// Retrieves the status for an XPS print job.
    /// </summary>
    /// <returns>
    /// This method returns an XPS_JOB_STATUS structure.
    /// Please see http://msdn.microsoft.com/en-us/library/dd371546(VS.85).aspx
    /// for the details of XPS_JOB_STATUS structure.
    /// </returns>
    XPS_JOB_STATUS GetJobStatus();
}

/// <summary>
/// Interface used to create an XPS Document.
/// </summary>
[ComImport]
[Guid("F9B2A685-A50D-4FC2-B764-B56E093EA0CA")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IXpsOMObjectFactory
{
    void CreatePackage();

    [return: MarshalAs(UnmanagedType.Interface)]
    IXpsOMPackage CreatePackageFromFile(
        [MarshalAs(UnmanagedType.LPWStr)]string filename, bool reuseObjects);

    void CreatePackageFromStream();

    void CreateStoryFragmentsResource();

    void CreateDocumentStructureResource();

    void CreateSignatureBlockResource();

    void CreateRemoteDictionaryResource();

    void CreateRemoteDictionaryResourceFromStream();

    void CreatePartResources();

    void CreateDocumentSequence();

    void CreateDocument();

    void CreatePageReference();

    void CreatePage();

    void CreatePageFromStream();

    void CreateCanvas();

    void CreateGlyphs();

    void CreatePath();

    void CreateGeometry();

    void CreateGeometryFigure();

    void CreateMatrixTransform();

    void CreateSolidColorBrush();

    void CreateColorProfileResource();

    void CreateImageBrush();

    void CreateVisualBrush();

    void CreateImageResource();

    void CreatePrintTicketResource();

    void CreateFontResource();

    void CreateGradientStop();

    void CreateLinearGradientBrush();

    void CreateRadialGradientBrush();

    void CreateCoreProperties();

    void CreateDictionary();

    void CreatePartUriCollection();

    void CreatePackageWriterOnFile();

    void CreatePackageWriterOnStream();

    void CreatePartUri();

    void CreateReadOnlyStreamOnFile();
}

/// <summary>
/// XPS Package interface
/// </summary>
[ComImport]
[Guid("18c3df65-81e1-4674-91dc-fc452f5a416f")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IXpsOMPackage
{
    void GetDocumentSequence();

    void SetDocumentSequence();

    void GetCoreProperties();

    void SetCoreProperties();

    void GetDiscardControlPartName();

    void SetDiscardControlPartName();

    void GetThumbnailResource();

    void SetThumbnailResource();

    void WriteToFile();

    void WriteToStream(
        IXpsPrintJobStream stream, bool optimizeMarkupSize);
}
