/*
 * Builds a FontStyle flag set from a Font's Bold, Italic and Underline properties, and returns
 * Regular for a null font.
 */
using System.Drawing;

namespace BaseFunctions.RTFText
{
    public class CLRTFInfo
    {
        public static FontStyle GetFontStyle(Font selectedFont)
        {
            if (selectedFont == null)
            {
                return FontStyle.Regular;
            }

            // Regular is zero, so only the flags added below end up set; Strikeout is not carried
            // over.
            FontStyle fontStyle = FontStyle.Regular;
            if (selectedFont.Bold)
            {
                fontStyle |= FontStyle.Bold;
            }
            if (selectedFont.Italic)
            {
                fontStyle |= FontStyle.Italic;
            }
            if (selectedFont.Underline)
            {
                fontStyle |= FontStyle.Underline;
            }

            return fontStyle;
        }
    }
}
