using System.Drawing;

namespace BaseFunctions.RTFText
{
    /// <summary>
    /// Wichtige Informationen zu einem RTF Text
    /// </summary>
	public class CLRTFInfo
    {
        /// <summary>
        /// Konvertiert ein System.Drawing.Font.Style in eine System.Drawing.FontStyle
        /// </summary>
        /// <param name="selectedFont"></param>
        /// <returns></returns>
        public static FontStyle GetFontStyle(System.Drawing.Font selectedFont)
        {
            if (selectedFont == null)
            {
                return FontStyle.Regular;
            }

            FontStyle fontstyle = FontStyle.Regular;
            
            if(selectedFont.Bold) { fontstyle |= FontStyle.Bold; }
            if(selectedFont.Italic) { fontstyle |= FontStyle.Italic; }
            if (selectedFont.Underline) { fontstyle |= FontStyle.Underline; }

            return fontstyle;
        }
	}
}
