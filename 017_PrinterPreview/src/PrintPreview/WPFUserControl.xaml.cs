/*
 * Shows an XPS file in the DocumentViewer that is this control's content, and cuts an XPS file
 * down to a page range for printing. LoadXPS opens the file and keeps the XpsDocument open in
 * m_xpsDoc while the viewer shows it. It also caches the page count that GetPageCount returns, and
 * ShowSite and getIsLandscape then read from the same viewer. DeleteTmpFiles and
 * RemoveDocumentFromXPSViewer detach the document and close m_xpsDoc, which DeleteTmpFiles needs
 * done before it can delete the file at m_Path. GetXPSforPrinting works apart from the viewer: it
 * rewrites the given file in place and returns its bytes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.IO;
using System.Collections;
using System.Xml;
using System.Data.SqlClient;

namespace PrintPreview
{
    /// <summary>
    /// Interaction logic for WPFUserControl.xaml
    /// </summary>
    public partial class WPFUserControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Page count cached by the last successful LoadXPS; stays 0 until a file loads.
        /// </summary>
        int m_TotalPages = 0;
        /// <summary>
        /// Path of the last loaded file; this is the file DeleteTmpFiles deletes.
        /// </summary>
        string m_Path = null;
        /// <summary>
        /// Kept open while its sequence is shown, since the viewer reads pages from it; closed
        /// before a new one is opened or the file is deleted.
        /// </summary>
        System.Windows.Xps.Packaging.XpsDocument m_xpsDoc = null;
        public WPFUserControl()
        {
            InitializeComponent();
        }
        public void LoadXPS(string Path)
        {            
            // Does nothing when the content is not a DocumentViewer or the file is missing, so the
            // earlier path, document and count stay as they were.
            DocumentViewer ctrl = this.Content as DocumentViewer;
            if (ctrl == null)
                return;
            if (!File.Exists(Path))
                return;
            m_Path = Path;
            Stream fis = new FileStream(Path, FileMode.Open, FileAccess.Read);
            MemoryStream ms = new MemoryStream(new byte[fis.Length],true);
            
            byte[] barrData = new byte[fis.Length];
            fis.Read(barrData, 0, (int)fis.Length);
            fis.Close();
            ms.Write(barrData, 0, barrData.Length);            
                    
            // Closing the previous document releases its file before the new one is opened.
            if (m_xpsDoc != null)
                m_xpsDoc.Close();
            m_xpsDoc = new System.Windows.Xps.Packaging.XpsDocument(Path, FileAccess.Read);
            ctrl.Document = m_xpsDoc.GetFixedDocumentSequence();//XPS文档的传入。
            // One page per row stacks pages vertically, which getIsLandscape relies on when it
            // divides the extent height by the page count.
            ctrl.MaxPagesAcross = 1;
            ctrl.FitToHeight();
            m_TotalPages = ctrl.PageCount;
        }
        public int GetPageCount()
        {
            return m_TotalPages;
        }

        internal void ShowSite(int PageNumber)
        {
            DocumentViewer ctrl = this.Content as DocumentViewer;
            if (ctrl == null)
                return;
            // Page numbers the viewer cannot go to are ignored rather than thrown.
            if (ctrl.CanGoToPage(PageNumber))
                ctrl.GoToPage(PageNumber);
        }
        public void DeleteTmpFiles()
        {                        
            // File.Exists is false for a null path, so nothing happens before the first load.
            if (!File.Exists(m_Path))
                return;
            DocumentViewer ctrl = this.Content as DocumentViewer;
            if (ctrl == null)
                return;
            // Detaching the document and closing m_xpsDoc first releases the file so the delete
            // can succeed; a failed delete is swallowed and the file stays.
            ctrl.Document = null;
            if (m_xpsDoc != null)
            {
                m_xpsDoc.Close();
                m_xpsDoc = null;
            }
            try
            {
                File.Delete(m_Path);
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Page numbers are 1-based and inclusive. Example: pages 2 to 3 of a 5-page file delete
        /// pages 1, 4 and 5, keep 2 and 3 in order, and drop resources used only by the deleted
        /// pages. Any exception is logged and yields an empty array.
        /// </summary>
        public byte[] GetXPSforPrinting(string sourceXPSFileToProcess, int FromPage, int ToPage)
        {
            try
            {
                // Zero or reversed bounds return an empty array without opening the file.
                if (FromPage == 0 || ToPage == 0 || FromPage > ToPage)
                    return new byte[0];

                SortedList<string, string> Pages = new SortedList<string, string>();
                SortedList<string, Uri> RelationPages = new SortedList<string, Uri>();
                bool Restrict = false;

                Logwriter.CLLogwriter.getInstance().WriteLog("Creating XPS File for:" + sourceXPSFileToProcess, "GetXPSforPrinting", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
                // Opened read/write because parts are deleted from the source file itself; the
                // changes are written when the package is disposed, before the file is read back.
                using (Package package = Package.Open(sourceXPSFileToProcess, FileMode.Open, FileAccess.ReadWrite))
                {
                    System.Windows.Xps.Packaging.XpsDocument xpsDoc = new System.Windows.Xps.Packaging.XpsDocument(package);
                    System.Windows.Xps.Packaging.IXpsFixedDocumentSequenceReader fdsr = xpsDoc.FixedDocumentSequenceReader;
                    if (fdsr.FixedDocuments.Count == 0)
                    {
                        Logwriter.CLLogwriter.getInstance().WriteLog("The source XPS file does not contain any documents!!", "GetXPSforPrinting", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
                        throw new InvalidOperationException("The source XPS file does not contain any documents!!");
                    }

                    // Only the first document of the sequence is processed.
                    System.Windows.Xps.Packaging.IXpsFixedDocumentReader fdr = fdsr.FixedDocuments[0];

                    MemoryStream ms = new MemoryStream();
                    byte[] arrNew;
                    using (XmlTextWriter xw = new XmlTextWriter(ms, Encoding.UTF8))
                    {
                        xw.WriteStartDocument();
                        xw.WriteStartElement("FixedDocument", "http://schemas.microsoft.com/xps/2005/06");
                        for (int i = 1; i <= fdr.FixedPages.Count; i++)
                        {
                            System.Windows.Xps.Packaging.IXpsFixedPageReader fpr = fdr.FixedPages[i - 1];
                            // A page outside the range is deleted, but the targets of its
                            // relationships (fonts, images and the like) are first collected as
                            // candidates for deletion.
                            if (FromPage > i || ToPage < i)
                            {
                                foreach (PackageRelationship relation in package.GetPart(fpr.Uri).GetRelationships())
                                {
                                    try
                                    {
                                        RelationPages.Add(relation.TargetUri.ToString(), relation.TargetUri);
                                    }
                                    catch (ArgumentException) //duplicate key, ignore this exception
                                    { }
                                }
                                package.DeletePart(fpr.Uri);
                            }
                            else
                            {
                                // Restrict is false here, so kept pages are stored by page number
                                // and written in the next loop.
                                if (Restrict)
                                {
                                    xw.WriteStartElement("PageContent");
                                    xw.WriteAttributeString("Source", fpr.Uri.ToString());
                                    xw.WriteEndElement();
                                }
                                else
                                    Pages.Add(i.ToString(), fpr.Uri.ToString());
                            }
                        }
                        
                        if (!Restrict) //Only reorganise the document if the document is not restricted. Restricted documents need special settings to allow reorganising ...            
                        {
                            // Page order comes from this loop, not from the SortedList's text
                            // order ("10" before "2"). A ToPage beyond the page count finds no
                            // key, throws, and ends in the catch with an empty array.
                            for (int i = FromPage; i <= ToPage; i++)
                            {
                                xw.WriteStartElement("PageContent");
                                xw.WriteAttributeString("Source", Pages[i.ToString()].ToString());
                                xw.WriteEndElement();
                            }
                        }

                        // A candidate still referenced by a kept page is removed from the list so
                        // shared resources survive; GetPart throws InvalidOperationException for
                        // already deleted pages, which is skipped.
                        for (int i = 1; i <= fdr.FixedPages.Count; i++)
                        {
                            System.Windows.Xps.Packaging.IXpsFixedPageReader fpr = fdr.FixedPages[i - 1];
                            try
                            {
                                foreach (PackageRelationship relation in package.GetPart(fpr.Uri).GetRelationships())
                                {
                                    int j = 0;
                                    while (j < RelationPages.Count)
                                    {
                                        if (RelationPages.Values[j] == relation.TargetUri)
                                            RelationPages.RemoveAt(j);
                                        else
                                            j++;
                                    }
                                }
                            }
                            catch (System.InvalidOperationException) { }
                        }

                        // Whatever remains was used only by deleted pages.
                        foreach (KeyValuePair<string, Uri> kvp in RelationPages)
                        {
                            package.DeletePart(kvp.Value);
                        }

                        xw.WriteEndElement();
                        xw.WriteEndDocument();
                    }
                    // The new FixedDocument markup, listing only the kept pages, replaces the old
                    // part content; FileMode.Create truncates the stream first.
                    arrNew = ms.ToArray();
                    package.GetPart(fdr.Uri).GetStream(FileMode.Create).Write(arrNew, 0, arrNew.Length);
                }

                // Read after the using block, so the returned bytes include the package's saved
                // changes.
                return File.ReadAllBytes(sourceXPSFileToProcess);
            }
            catch (Exception ex)
            {
                Logwriter.CLLogwriter.getInstance().WriteLog(ex.Message, "GetXPSforPrinting", Logwriter.CLLogwriter.LogFileType.PrintPreviewLog);
            }
            return new byte[0];
        }

        internal void RemoveDocumentFromXPSViewer()
        {
            try
            {
                DocumentViewer ctrl = this.Content as DocumentViewer;
                if (ctrl == null)
                    return;                
                // Same release as DeleteTmpFiles, but the file and m_Path are kept; errors are
                // swallowed.
                ctrl.Document = null;
                if (m_xpsDoc != null)
                {
                    m_xpsDoc.Close();
                    m_xpsDoc = null;
                }
            }
            catch
            {
            }
        }

        internal bool getIsLandscape()
        {
            DocumentViewer viewer = this.Content as DocumentViewer;
            if (viewer == null)
                return false;
            // With pages stacked one per row, extent height divided by page count estimates one
            // page's height. Example: 3 pages, height 3300, width 1200 gives 1100 < 1200, so
            // landscape. With zero pages the double division gives infinity or NaN and the result
            // is false.
            if (viewer.ExtentWidth > viewer.ExtentHeight / viewer.PageCount)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Empty here; a derived class can override it.
        /// </summary>
        protected virtual void ml_UpdateControls()
        {
        }
    }
}
