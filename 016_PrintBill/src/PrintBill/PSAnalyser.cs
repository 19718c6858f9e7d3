using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace PrintBill
{
    /// <summary>
    /// Works out, from one print file, how many copies to bill, whether the job is colour, which
    /// ISO page size it uses, and how many of its pages print colour or monochrome. Job-header
    /// values come from markup or PJL text before the "%!PS" marker, with PostScript comments and
    /// operators as fallbacks, and per-page ink coverage comes from a Ghostscript run.
    /// </summary>
    public class PSAnalyser
    {
        /// <summary>
        /// Path of the file under analysis. AnalysePS reads it, passes it to Ghostscript, and
        /// derives the ".cinfo" output path from it.
        /// </summary>
        private string mFileName;

        public PSAnalyser(string fileName)
        {
            mFileName = fileName;
        }


        /// <summary>
        /// Reads at most the first 1,000,000 bytes into a buffer and finds the "%!PS" marker in it.
        /// Copy count, colour flag and page size are each tried from the header bytes before the
        /// marker first, then from the PostScript after it. Page counts come from a full
        /// Ghostscript inkcov pass over the file. If no marker is found in the buffer, the result
        /// is returned as constructed and none of these steps run.
        /// </summary>
        public async Task<AnalyseDocumentResult> AnalysePS(XPSTools.Parameters parameters, PSPreviewWindow mainWindow)
        {
            AnalyseDocumentResult Result = new AnalyseDocumentResult();
            byte[] byteArray = null;
            using (FileStream SourceStream = new FileStream(mFileName, FileMode.Open, FileAccess.Read))
            {
                // Math.Min caps the buffer, so a 300-byte file gives a 300-byte array and a 5 MB
                // file gives 1,000,000 bytes. Every text search below sees only this prefix.
                byteArray = new byte[Math.Min(1000000, SourceStream.Length)];
                SourceStream.Read(byteArray, 0, byteArray.Length);
            }

            int startPOS = GetStartIndex(byteArray);
            if (startPOS == -1)
            {
                return Result;
            }


            // The header search covers only bytes 0..startPOS-1, and the PostScript search covers
            // bytes startPOS to the end of the buffer. A header value therefore wins over any
            // NumCopies in the PostScript body.
            int copyCount = GetCopyCountFromXML(byteArray, startPOS);
            if(copyCount == -1)
            {
                copyCount = GetCopyCountFromPS(byteArray, startPOS);
            }
            // Zero, negative or missing copy counts all become 1. For example, a failed parse (-1)
            // bills one copy.
            if (copyCount <= 0)
            {
                copyCount = 1;
            }
            Result.CopyCount = copyCount;


            // Colour is the default when neither the header keyword nor a ProcessColorModel
            // setting is found.
            Result.SupportsColor = true;
            bool? IsDocInColor = IsDocumentInColorFromXML(byteArray, startPOS);
            if (IsDocInColor != null)
            {
                Result.SupportsColor = (bool)IsDocInColor;
            }
            else
            {
                IsDocInColor = IsDocumentInColorFromPS(byteArray, startPOS);
                if(IsDocInColor != null)
                {
                    Result.SupportsColor = (bool)IsDocInColor;
                }

            }

            // PageSizeName is left untouched when no source yields A4 or A3.
            PageMediaSizeName? psName = GetDocumentPageMediaSizeNameFromXML(byteArray, startPOS);
            if (psName != null)
            {
                Result.PageSizeName = (PageMediaSizeName)psName;
            }
            else
            {
                psName = GetDocumentPageMediaSizeNameFromPS(byteArray, startPOS);
                if (psName != null)
                {
                    Result.PageSizeName = (PageMediaSizeName)psName;
                }

            }

            // for PostScript do an inkcov
            using (Ghostscript.NET.Processor.GhostscriptProcessor processor = new Ghostscript.NET.Processor.GhostscriptProcessor())
            {
                List<string> switches = new List<string>();

                switches.Add("-dNOPAUSE");
                switches.Add("-sDEVICE=inkcov");
                switches.Add("-empty");
                switches.Add("-dQUIET");
                switches.Add("-sOutputFile=" + mFileName + ".cinfo");
                switches.Add(mFileName);

                processor.Process(switches.ToArray());

            }

            // ReadAllLines throws if Ghostscript produced no .cinfo file. The exception propagates
            // out of AnalysePS.
            string[] filinfoLines = System.IO.File.ReadAllLines(mFileName + ".cinfo");
            foreach (string line in filinfoLines)
            {
                if (!String.IsNullOrEmpty(line))
                {
                    var splitted = line.Trim().Split(new char[] { ' ' });
                    // Only lines that split into exactly nine tokens are counted, and the coverage
                    // values are read from tokens 0, 2, 4 and 6. Because the split is on single
                    // spaces, runs of spaces yield empty tokens, which shifts positions. Lines of
                    // any other shape count toward neither total.
                    if (splitted.Length == 9)
                    {


                        Decimal c, m, y, k;
                        c = 0; m = 0; y = 0; k = 0;

                        // TryParse with AllowDecimalPoint accepts no sign or exponent. A token it
                        // rejects leaves that channel at 0.
                        Decimal.TryParse(splitted[0], NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out c);
                        Decimal.TryParse(splitted[2], NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out m);
                        Decimal.TryParse(splitted[4], NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out y);
                        Decimal.TryParse(splitted[6], NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out k);

                        // The special mode adds one extra grey rule: equal cyan, magenta and
                        // yellow, whatever the black value. For example, c=m=y=0.10 with k=0.30
                        // counts as monochrome here but as colour in the standard branch.
                        if (CLReadSettings.Instance.GetINIValueBool(CLReadSettings.iniEntries.iniUseSpecialColorDetection) == true)
                        {
                            // equal cyan, magenta and yellow coverage counts as grey
                            if ((c == m && c == y && c == k) || (c == 0 && m == 0 && y == 0) || (c == m && c == y))
                            {
                                Result.MonocromCount++;
                            }
                            else
                            {
                                Result.ColorCount++;
                            }
                        }
                        else
                        {
                            // A page is monochrome when all four channels are equal or when cyan,
                            // magenta and yellow are all zero. For example, 0 0 0 0.25 counts as
                            // monochrome, and 0.01 0 0 0.25 counts as colour.
                            if ((c == m && c == y && c == k) || (c == 0 && m == 0 && y == 0))
                            {
                                Result.MonocromCount++;
                            }
                            else
                            {
                                Result.ColorCount++;
                            }                           
                        }
                    }
                }
            }

            return Result;
        }


        private void Ghostscript_Completed(object sender, Ghostscript.NET.Processor.GhostscriptProcessorEventArgs e)
        {

        }

        private void Ghostscript_Processing(object sender, Ghostscript.NET.Processor.GhostscriptProcessorProcessingEventArgs e)
        {

        }

        /// <summary>
        /// Scans from the "%!PS" marker for a ProcessColorModel setting. DeviceGray gives false and
        /// DeviceCMYK gives true. When neither appears within the buffer, the result is null,
        /// meaning "not specified".
        /// </summary>
        private bool? IsDocumentInColorFromPS(byte[] byteArray, int startPOS)
        {
            int monoMatchIndex = 0;
            int colorMatchIndex = 0;
            byte[] monoMatch = System.Text.Encoding.UTF8.GetBytes("/ProcessColorModel /DeviceGray>>");
            byte[] colorMatch = System.Text.Encoding.UTF8.GetBytes("/ProcessColorModel /DeviceCMYK>>");

            // Each pattern keeps its own counter. A counter advances on a matching byte and drops
            // to zero on any mismatch, so the two searches run in one pass.
            for (int i = startPOS; i < byteArray.Length; i++)
            {
                if (byteArray[i] == monoMatch[monoMatchIndex])
                {
                    monoMatchIndex++;
                }
                else
                {
                    monoMatchIndex = 0;
                }
                if (byteArray[i] == colorMatch[colorMatchIndex])
                {
                    colorMatchIndex++;
                }
                else
                {
                    colorMatchIndex = 0;
                }

                // Both patterns are the same length, so one length check serves both counters. The
                // first complete match found decides the result.
                if (monoMatch.Length == monoMatchIndex)
                {
                    return false;
                }
                if (monoMatch.Length == colorMatchIndex)
                {
                    return true;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds "NumCopies" after the PostScript marker and parses the number that follows.
        /// Returns -1 when the word is absent, when no space or line break ends the number, or when
        /// the text isn't an integer.
        /// </summary>
        private int GetCopyCountFromPS(byte[] byteArray, int startPOS)
        {
            int matchIndex = 0;
            byte[] match = System.Text.Encoding.UTF8.GetBytes("NumCopies");

            for (int i = startPOS; i < byteArray.Length; i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    //start
                    int start = i + 2;
                    // i points at the final "s", so i + 2 skips the separator byte right after the
                    // word. Further spaces are then skipped. For example, "/NumCopies 3\r\n"
                    // starts at "3", stops at the CR, and returns 3.
                    while (start < byteArray.Length && byteArray[start] == 32)
                    {
                        start++;
                    }
                    for (int j = start; j < byteArray.Length; j++)
                    {
                        if (byteArray[j] == 13 || byteArray[j] == 10 || byteArray[j] == 32)
                        {
                            //end

                            int copies;
                            return int.TryParse(System.Text.Encoding.UTF8.GetString(byteArray, start, j - start), out copies) ? copies : -1;
                        }
                    }
                    // Only the first occurrence is examined. If its number runs to the end of the
                    // buffer, -1 is returned without looking further.
                    break;

                }
            }
            return -1;
        }

        // Try the standard xml solutions
        private int GetCopyCountFromXML(byte[] byteArray, int maxPos)
        {
            // Looks for a <copies syntax="integer"> element only before the PostScript marker
            // (maxPos). The text between the opening tag and "</copies>" is the count. Without the
            // opening tag, the PJL QTY line is tried instead.
            int matchIndex = 0;
            byte[] match = System.Text.Encoding.UTF8.GetBytes("<copies syntax=\"integer\">");

            int startIndex = -1;
            int endIndex = -1;
            for (int i = 0; i < Math.Min(byteArray.Length, maxPos); i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    startIndex = i + 1;
                    break;
                }
            }

            if (startIndex == -1)
            {
                return GetCopyCountFromXML2(byteArray, maxPos);
            }

            matchIndex = 0;
            match = System.Text.Encoding.UTF8.GetBytes("</copies>");
            for (int i = startIndex; i < Math.Min(byteArray.Length, maxPos); i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    // i is the last byte of the closing tag, so subtracting its length and adding
                    // one gives the index of its "<". The value is the bytes from startIndex up to
                    // that point.
                    endIndex = i - match.Length + 1;
                    break;
                }
            }

            if (endIndex == -1)
            {
                return -1;
            }

            // Convert.ToInt32 throws on non-numeric text such as "two", and that exception leaves
            // AnalysePS. An absent closing tag, by contrast, returns -1.
            return Convert.ToInt32(System.Text.Encoding.UTF8.GetString(byteArray, startIndex, endIndex - startIndex));
        }

        private int GetCopyCountFromXML2(byte[] byteArray, int maxPos)
        {
            int matchIndex = 0;
            byte[] match = System.Text.Encoding.UTF8.GetBytes("@PJL SET QTY =");

            int startIndex = -1;
            int endIndex = -1;
            for (int i = 0; i < Math.Min(byteArray.Length, maxPos); i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    startIndex = i + 1;
                    break;
                }
            }

            if (startIndex == -1)
            {
                return -1;
            }

            matchIndex = 0;
            match = System.Text.Encoding.UTF8.GetBytes("\r\n");
            for (int i = startIndex; i < Math.Min(byteArray.Length, maxPos); i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    endIndex = i - match.Length + 1;
                    break;
                }
            }

            if (endIndex == -1)
            {
                return -1;
            }

            return Convert.ToInt32(System.Text.Encoding.UTF8.GetString(byteArray, startIndex, endIndex - startIndex));
        }


        // Return true/false when we found a solution - return null when no output is specified
        private bool? IsDocumentInColorFromXML(byte[] byteArray, int maxPos)
        {
            // The keyword between the color-effects-type tags must match exactly. Only "color" and
            // "monochrome-grayscale" give an answer, and any other text, spacing or case gives
            // null.
            int matchIndex = 0;
            byte[] match = System.Text.Encoding.UTF8.GetBytes("<color-effects-type syntax=\"keyword\">");

            int startIndex = -1;
            int endIndex = -1;
            for (int i = 0; i < Math.Min(byteArray.Length, maxPos); i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    startIndex = i + 1;
                    break;
                }
            }


            if (startIndex == -1)
            {
                return null;
            }

            matchIndex = 0;
            match = System.Text.Encoding.UTF8.GetBytes("</color-effects-type>");
            for (int i = startIndex; i < Math.Min(byteArray.Length, maxPos); i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    endIndex = i - match.Length + 1;
                    break;
                }
            }

            if (endIndex == -1)
            {
                return null;
            }

            string setting = System.Text.Encoding.UTF8.GetString(byteArray, startIndex, endIndex - startIndex);

            if (setting == "color")
            {
                return true;
            }
            if (setting == "monochrome-grayscale")
            {
                return false;
            }
            return null;
        }

        /// <summary>
        /// Reads the first "%%PageBoundingBox:" comment after the marker, up to CRLF. It converts
        /// the box from points (72 per inch) to centimetres. If the comment is missing or has fewer
        /// than four numbers, the /PageSize array is tried. If the comment exists but no CRLF
        /// follows it, null is returned with no fallback.
        /// </summary>
        private PageMediaSizeName? GetDocumentPageMediaSizeNameFromPS(byte[] byteArray, int startPos)
        {
            int matchIndex = 0;
            byte[] match = System.Text.Encoding.UTF8.GetBytes("%%PageBoundingBox:");

            int startIndex = -1;
            int endIndex = -1;
            for (int i = startPos; i < byteArray.Length; i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    startIndex = i + 1;
                    break;
                }
            }

            if (startIndex == -1)
            {
                return GetDocumentPageMediaSizeNameFromPS2(byteArray, startPos);
            }

            matchIndex = 0;
            match = System.Text.Encoding.UTF8.GetBytes("\r\n");
            for (int i = startIndex; i < byteArray.Length; i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    endIndex = i - match.Length + 1;
                    break;
                }
            }

            if (endIndex == -1)
            {
                return null;
            }

            // Trim removes the space after the colon. The split is on single spaces, so doubled
            // spaces produce empty entries that shift the four positions.
            string[] splits = System.Text.Encoding.UTF8.GetString(byteArray, startIndex, endIndex - startIndex).Trim().Split(new char[] { ' ' });
            if (splits.Length < 4)
            {
                return GetDocumentPageMediaSizeNameFromPS2(byteArray, startPos);
            }
            // Dann sind die die 3 und 4 Element die Größe des Blattes
            // 0 0 595 842
            double x = 0;
            double y = 0;
            double width = 0;
            double height = 0;

            double.TryParse(splits[0], NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out x);
            double.TryParse(splits[1], NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out y);
            double.TryParse(splits[2], NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out width);
            double.TryParse(splits[3], NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out height);

            // The upper-right corner is computed as origin plus the third or fourth value. For
            // example, "0 0 595 842" gives 595/72*2.54 ≈ 20.99 and 842/72*2.54 ≈ 29.70, which
            // matches A4.
            double widthInCm = ((x + width) / 72 ) * 2.54;
            double heightInCm = ((y + height) / 72) * 2.54;


            if (DoesPageSizeMatch(widthInCm, heightInCm, 21.0, 29.7))
            {
                return new PageMediaSize(PageMediaSizeName.ISOA4).PageMediaSizeName;   // ISO A4 210 x 297 mm 
            }
            if (DoesPageSizeMatch(widthInCm, heightInCm, 29.7, 42.0))
            {
                return new PageMediaSize(PageMediaSizeName.ISOA3).PageMediaSizeName;     // ISO A3 297 x 420 mm
            }
            return null;
        }

        /// <summary>
        /// Fallback that reads the first "/PageSize[w h]" array after the marker. It requires the
        /// closing bracket to be followed by a space, and converts both values from points to
        /// centimetres. For example, "/PageSize[842 1191] " gives about 29.70 × 42.01, which is A3.
        /// </summary>
        private PageMediaSizeName? GetDocumentPageMediaSizeNameFromPS2(byte[] byteArray, int startPos)
        {
            int matchIndex = 0;
            byte[] match = System.Text.Encoding.UTF8.GetBytes("/PageSize[");

            int startIndex = -1;
            int endIndex = -1;
            for (int i = startPos; i < byteArray.Length; i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    startIndex = i + 1;
                    break;
                }
            }

            if (startIndex == -1)
            {
                return null;
            }

            matchIndex = 0;
            match = System.Text.Encoding.UTF8.GetBytes("] ");
            for (int i = startIndex; i < byteArray.Length; i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    endIndex = i - match.Length + 1;
                    break;
                }
            }

            if (endIndex == -1)
            {
                return null;
            }

            // An entry that fails to parse stays 0, and a 0 cm side never lands within 1 of either
            // size, so the result is null.
            string[] splits = System.Text.Encoding.UTF8.GetString(byteArray, startIndex, endIndex - startIndex).Trim().Split(new char[] { ' ' });
            double width = 0;
            double height = 0;

            double.TryParse(splits[0], NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out width);
            double.TryParse(splits[1], NumberStyles.AllowDecimalPoint, System.Globalization.CultureInfo.InvariantCulture, out height);

            double widthInCm = width / 72 * 2.54;
            double heightInCm = height / 72 * 2.54;


            if (DoesPageSizeMatch(widthInCm, heightInCm, 21.0, 29.7))
            {
                return new PageMediaSize(PageMediaSizeName.ISOA4).PageMediaSizeName;   // ISO A4 210 x 297 mm 
            }
            if (DoesPageSizeMatch(widthInCm, heightInCm, 29.7, 42.0))
            {
                return new PageMediaSize(PageMediaSizeName.ISOA3).PageMediaSizeName;     // ISO A3 297 x 420 mm
            }
            return null;
        }


        /// <summary>
        /// Reads x-dimension and y-dimension values from the header bytes before the marker. Both
        /// are needed: if either tag or its closing tag is missing, null is returned.
        /// </summary>
        private PageMediaSizeName? GetDocumentPageMediaSizeNameFromXML(byte[] byteArray, int maxPos)
        {
            int matchIndex = 0;
            byte[] match = System.Text.Encoding.UTF8.GetBytes("<x-dimension syntax=\"integer\">");

            int startIndex = -1;
            int endIndex = -1;
            for (int i = 0; i < Math.Min(byteArray.Length, maxPos); i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    startIndex = i + 1;
                    break;
                }
            }

            if (startIndex == -1)
            {
                return null;
            }

            matchIndex = 0;
            match = System.Text.Encoding.UTF8.GetBytes("</x-dimension>");
            for (int i = startIndex; i < Math.Min(byteArray.Length, maxPos); i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    endIndex = i - match.Length + 1;
                    break;
                }
            }

            if (endIndex == -1)
            {
                return null;
            }

            string x = System.Text.Encoding.UTF8.GetString(byteArray, startIndex, endIndex - startIndex);

            matchIndex = 0;
            match = System.Text.Encoding.UTF8.GetBytes("<y-dimension syntax=\"integer\">");

            startIndex = -1;
            endIndex = -1;
            for (int i = 0; i < Math.Min(byteArray.Length, maxPos); i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    startIndex = i + 1;
                    break;
                }
            }

            if (startIndex == -1)
            {
                return null;
            }

            matchIndex = 0;
            match = System.Text.Encoding.UTF8.GetBytes("</y-dimension>");
            for (int i = startIndex; i < Math.Min(byteArray.Length, maxPos); i++)
            {
                if (byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if (match.Length == matchIndex)
                {
                    endIndex = i - match.Length + 1;
                    break;
                }
            }

            if (endIndex == -1)
            {
                return null;
            }

            string y = System.Text.Encoding.UTF8.GetString(byteArray, startIndex, endIndex - startIndex);

            double widthInMicrons = 0;
            double heightInMicrons = 0;

            // Double.TryParse here uses the current culture, unlike the invariant parsing used for
            // PostScript numbers. For example, x=21000 and y=29700 become 21.0 and 29.7 after the
            // division by 1000, which matches A4.
            if (!Double.TryParse(x, out widthInMicrons))
            {
                return null;
            }

            if (!Double.TryParse(y, out heightInMicrons))
            {
                return null;
            }

            // convert in cm
            if (DoesPageSizeMatch(widthInMicrons / 1000, heightInMicrons / 1000, 21.0, 29.7))
            {
                return new PageMediaSize(PageMediaSizeName.ISOA4).PageMediaSizeName;   // ISO A4 210 x 297 mm 
            }
            if (DoesPageSizeMatch(widthInMicrons / 1000, heightInMicrons / 1000, 29.7, 42.0))
            {
                return new PageMediaSize(PageMediaSizeName.ISOA3).PageMediaSizeName;     // ISO A3 297 x 420 mm
            }
            return null;


        }



        private int GetStartIndex(byte[] byteArray)
        {

            //find index of 0x25, 0x21, 0x50, 0x53 [%!PS]
            byte[] match = new byte[] { (new Byte[] { 0x25 })[0], (new Byte[] { 0x21 })[0], (new Byte[] { 0x50 })[0], (new Byte[] { 0x53 })[0]};
            // Returns the index of the "%" in the first "%!PS" sequence, or -1 when the buffer has
            // none. AnalysePS treats -1 as "nothing to analyse".
            int matchIndex = 0;

            for (int i = 0; i < byteArray.Length; i++)
            {
                if(byteArray[i] == match[matchIndex])
                {
                    matchIndex++;
                }
                else
                {
                    matchIndex = 0;
                }

                if(match.Length == matchIndex)
                {
                    return  i - match.Length + 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the file offset of the first ESC byte (27), reading the file in 1000-byte
        /// chunks. Returns 0 when the file doesn't exist and -1 when it contains no ESC byte.
        /// </summary>
        private long GetStartIndexOfPS(string fileName)
        {

            if (!File.Exists(fileName))
            {
                return 0;
            }


            long pos = -1;
            byte[] sourceArray;
            using (FileStream sourceStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(sourceStream);

                // Jump section by section of 1000 bytes each
                long end = new FileInfo(fileName).Length;
                long currentStart = 0L;

                while (currentStart < end && pos == -1)
                {
                    // Read a chunk of file into sourceArray;
                    sourceArray = reader.ReadBytes((int)Math.Min((int)(end - currentStart), 1000));

                    // Find the escape character
                    for (int i = 0; i < sourceArray.Length; i++)
                    {
                        if (sourceArray[i] == 27)
                        {
                            // i is relative to the current chunk, so currentStart turns it into an
                            // absolute offset. For example, an ESC at i=5 in the third chunk gives
                            // 2005.
                            pos = i + currentStart;
                            break;
                        }
                    }
                    currentStart += sourceArray.Length;
                }
                sourceStream.Close();
            }

            return pos;
        }

        /// <summary>
        /// Expects centimetres and defaults to A4 when neither A4 nor A3 matches, so it never
        /// signals "unknown".
        /// </summary>
        private PageMediaSizeName GetPageSizeName(double width, double height, int dpi)
        {
            if (DoesPageSizeMatch(width, height, 21.0, 29.7))
            {
                return new PageMediaSize(PageMediaSizeName.ISOA4).PageMediaSizeName.Value;   // ISO A4 210 x 297 mm 
            }
            if (DoesPageSizeMatch(width, height, 29.7, 42.0))
            {
                return new PageMediaSize(PageMediaSizeName.ISOA3).PageMediaSizeName.Value;     // ISO A3 297 x 420 mm
            }
            return PageMediaSizeName.ISOA4;
        }

        /// <summary>
        /// A null image or an unmatched size both fall back to A4.
        /// </summary>
        private PageMediaSizeName GetPageSizeName(System.Drawing.Image img, int dpi)
        {
            if (img == null)
            {
                return PageMediaSizeName.ISOA4;
            }
            if (DoesPageSizeMatch(img, dpi, 21.0, 29.7))
            {
                return new PageMediaSize(PageMediaSizeName.ISOA4).PageMediaSizeName.Value;   // ISO A4 210 x 297 mm 
            }
            if (DoesPageSizeMatch(img, dpi, 29.7, 42.0))
            {
                return new PageMediaSize(PageMediaSizeName.ISOA3).PageMediaSizeName.Value;     // ISO A3 297 x 420 mm
            }
            return PageMediaSizeName.ISOA4;
        }

        private bool DoesPageSizeMatch(System.Drawing.Image img, int dpi, double pageWidthInCm, double pageHeightInCm)
        {
            if (img == null)
            {
                return false;
            }
            // Pixel counts are turned into centimetres as if there were 100 pixels per inch. For
            // example, 827 × 1169 pixels becomes about 21.0 × 29.7, which is A4.
            return DoesPageSizeMatch((double)(((double)img.Width) * 2.54 / 100.0), (double)(((double)img.Height) * 2.54 / 100.0), pageWidthInCm, pageHeightInCm);
        }

        /// <summary>
        /// Two sizes match when both sides are within 1 unit of the reference in either
        /// orientation. For example, 29.5 × 21.3 matches A4 as landscape, and 22.1 × 29.7 does not
        /// match.
        /// </summary>
        private bool DoesPageSizeMatch(double width, double height, double pageWidthInCm, double pageHeightInCm)
        {
            if ((Math.Abs(width - pageWidthInCm) < 1) && (Math.Abs(height - pageHeightInCm) < 1))
            {
                return true;
            }
            if ((Math.Abs(width - pageHeightInCm) < 1) && (Math.Abs(height - pageWidthInCm) < 1))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true at the first pixel whose first three bytes differ, and false for an
        /// all-grey image. Any exception shows its message box and also returns false.
        /// </summary>
        public static bool DoesBitmapContainColour(System.Drawing.Bitmap bmp)
        {
            try
            {
                System.Drawing.Rectangle r = new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height);
                // The pixel data is copied out and the bits unlocked right away, so the scan below
                // works on the managed copy only.
                System.Drawing.Imaging.BitmapData bmp_in = bmp.LockBits(r, System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp.PixelFormat);

                IntPtr ptr = bmp_in.Scan0;
                int bytes = bmp_in.Stride * bmp.Height;
                byte[] rgbValues = new byte[bytes];

                // Copy the RGB values into the array.
                Marshal.Copy(ptr, rgbValues, 0, bytes);
                bmp.UnlockBits(bmp_in);


                int pixelSize = bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format24bppRgb ? 3 : 4;
                // For 24-bit images only Width*3 bytes per row are visited, which skips the
                // padding that pads each row to Stride. For example, with a width of 5, 15 of 16
                // stride bytes are read. Other formats walk the whole stride in 4-byte steps.
                int rowBytes = pixelSize == 3 ? bmp.Width * 3 : bmp_in.Stride;
                for (long row = 0; row < bmp.Height; row++)
                {
                    // Each row starts at row*Stride. The i + 2 bound keeps all three compared
                    // bytes inside the visited part of the row.
                    for (long i = row * bmp_in.Stride; i + 2 < row * bmp_in.Stride + rowBytes; i += pixelSize)
                    {
                        // if one color is not equal to others - it contains color (RGB)
                        if ((rgbValues[i] != rgbValues[i + 1]) || (rgbValues[i] != rgbValues[i + 2]))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }
        }
    }
}
