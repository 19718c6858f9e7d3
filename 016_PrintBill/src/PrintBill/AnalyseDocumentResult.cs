/*
 * Carries the analysis of one print job: monochrome and colour page counts, copies, duplex, page
 * size, printer, real port, colour support and price, filled in step by step.
 */
using System.Printing;

namespace PrintBill
{
    public class AnalyseDocumentResult
    {
        public int MonocromCount { get; set; }

        public int ColorCount { get; set; }

        public bool Duplex { get; set; }

        public PageMediaSizeName PageSizeName { get; set; }

        public decimal Price { get; set; }

        public string PrinterName { get; set; }

        public bool SupportsColor { get; set; }

        public string RealPort { get; set; }

        public int CopyCount { get; set; }
    }
}
