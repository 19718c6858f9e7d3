using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System.ComponentModel;

namespace System.Windows.Forms
{
    /// <summary>
    /// Simple Textbox class with some extensions for the creation of currency textboxes, percent textboxes, etc
    /// </summary>
    public class AdvancedTextBox : TextBox
    {
        private string prvInvalidCharacters;
        private string prvValidCharacters;
        private string prvLastSelection;
        private bool prvAutoEnterToTab = true;
        private bool prvisCurrencyBox;
        private bool m_IsNumberBox;

        private const int WM_PASTE = 770;
        private const int WM_CONTEXTMENU = 123;

        private string prvCurrencyFormatString = "0.00";

        /// <summary> 
        /// Initializes a new instance of the AdvancedTextBox class 
        /// </summary> 
        public AdvancedTextBox()
        {
            this.MouseDown += new MouseEventHandler(AdvancedTextBox_MouseDown);
            this.Enter += new EventHandler(AdvancedTextBox_Enter);
            this.KeyPress += new KeyPressEventHandler(AdvancedTextBox_KeyPress);
            this.Leave += new EventHandler(AdvancedTextBox_Leave);
        }

        private void AdvancedTextBox_Leave(object sender, EventArgs e)
        {
            if (InvalidCharacters != null && InvalidCharacters != "")
            {
                for (int i = 0; i < this.Text.Length; i++)
                {
                    if (InvalidCharacters.Contains(this.Text[i].ToString()))
                    {
                        this.Text = this.Text.Remove(i, 1);
                        i--;
                    }
                }
            }

            if (ValidCharacters != null && ValidCharacters != "")
            {
                for (int i = 0; i < this.Text.Length; i++)
                {
                    if (!ValidCharacters.Contains(this.Text[i].ToString()))
                    {
                        this.Text = this.Text.Remove(i, 1);
                        i--;
                    }
                }
            }
            prvLastSelection = null;
            if (IsNumberBox)
            {
                try
                {
                    decimal value = Convert.ToDecimal(this.Text);
                    this.Text = value.ToString("0");
                }
                catch
                {
                    this.Text = Convert.ToDecimal(0).ToString("0");
                }
            }
            if (isCurrencyBox)
            {
                try
                {
                    decimal value = Convert.ToDecimal(this.Text.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    this.Text = value.ToString(CurrencyFormatString);
                }
                catch
                {
                    this.Text = Convert.ToDecimal(0).ToString(CurrencyFormatString);
                }
            }
        }

        private void AdvancedTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)3) //Copy strg+c
            {
                //Then dont check anything because at the moment the clipboard is set to "", which would only block the textbox
                return;
            }
            if (e.KeyChar == (char)22) //paste strg+V
            {
                //Then dont check anything because at the moment the clipboard is set to "", which would only block the textbox
                return;
            }
            if (e.KeyChar == (char)24) //cut strg+x
            {
                //same as above
                return;
            }
            if (e.KeyChar == (char)(int)Keys.Enter)
            {
                if (prvAutoEnterToTab)
                {
                    e.Handled = true;
                    System.Windows.Forms.SendKeys.Send("{tab}");
                    return;
                }
            }
            else
            {
                if (e.KeyChar == (char)(int)Keys.Back || e.KeyChar == (char)22)
                {
                    //User wants to delete a char
                    //So just do it
                    return;
                }
                if (ValidCharacters != null && ValidCharacters != "")
                {
                    if (ValidCharacters.IndexOf(e.KeyChar) == -1)
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else if (InvalidCharacters != null && InvalidCharacters != "")
                {
                    //If the key is found it shouldn't be typeable
                    if (InvalidCharacters.IndexOf(e.KeyChar) != -1)
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        private void AdvancedTextBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (prvLastSelection != this.Text)
            {
                prvLastSelection = this.Text;
                this.SelectAll();
            }
        }

        private void AdvancedTextBox_Enter(object sender, EventArgs e)
        {
            this.SelectAll();
        }

        /// <summary>
        /// The string with which this textbox will be formated onLeave, when it is a currency box
        /// </summary>
        public string CurrencyFormatString
        {
            get { return prvCurrencyFormatString; }
            set { prvCurrencyFormatString = value; }
        }

        /// <summary>
        /// boolean porperty. if true, this AdvancedTextBox for shure acts as a currencybox and formats the value of itself, when it leaves.
        /// </summary>
        public bool isCurrencyBox
        {
            get { return prvisCurrencyBox; }
            set { prvisCurrencyBox = value; }
        }

        /// <summary> 
        /// The characters that will not be typeable in this box, if ValidCharacters isnt used
        /// </summary> 
        public string InvalidCharacters
        {
            get { return prvInvalidCharacters; }
            set { prvInvalidCharacters = value; }
        }

        /// <summary> 
        /// The characters that are valid (typeable) in this box 
        /// </summary> 
        public string ValidCharacters
        {
            get
            {
                if (IsNumberBox)
                    return "0123456789";
                else
                    return prvValidCharacters;
            }
            set { prvValidCharacters = value; }
        }

        /// <summary>
        /// Property indicating if this textbox is set to automatically tab to next control when user presses enter.
        /// Default is true
        /// </summary>
        public bool AutoEnterToTab
        {
            get { return prvAutoEnterToTab; }
            set { prvAutoEnterToTab = value; }
        }

        /// <summary>
        /// Property to indicate if the textbox should act like a number box.
        /// </summary>
        public bool IsNumberBox
        {
            get { return m_IsNumberBox; }
            set { m_IsNumberBox = value; }
        }

        public delegate void PasteEventHandler(object sender, PasteEventArgs e);
        public event PasteEventHandler Paste;

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_CONTEXTMENU:
                    // This is the received contextmenu message.
                    base.WndProc(ref m);
                    break;
                case WM_PASTE:
                    PasteEventArgs e = new PasteEventArgs(GetClipBoardText());
                    OnPaste(e);
                    if (e.Cancel == true)
                    {
                        break;
                    }
                    base.WndProc(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
           
        }

        private string GetClipBoardText()
        {
            IDataObject clip = Clipboard.GetDataObject();
            if (!clip.GetDataPresent(DataFormats.Text))
                return "";
            return clip.GetData(DataFormats.Text).ToString();
        }

        protected void OnPaste(PasteEventArgs e)
        {
            if (Paste != null)
            {
                Paste(this, e);
            }
        }
    }

    public class PasteEventArgs : EventArgs
    {
        private string _Text;
        private bool _Cancel;

        public PasteEventArgs(string Text)
        {
            _Text = Text;
        }
        public string Text
        {
            get { return _Text; }
            set { _Text = value; }
        }
        public bool Cancel
        {
            get { return _Cancel; }
            set { _Cancel = value; }
        }
    }

    /// <summary>
    /// Simple Textbox, which only accepts the characters, needed for a Currency.
    /// Gives a decimal value with 2 digits.
    /// </summary>
    public class CurrencyTextBox : AdvancedTextBox
    {
        public CurrencyTextBox()
        {
            ValidCharacters = "0123456789,.";
            ValueFormatString = "0.00";
            this.Leave += new EventHandler(CurrencyTextBox_Leave);
        }

        private string m_ValueFormatString;

        [Description("The string with which the value of this TextBox is formatted. Standard is '0.00'")]
        public string ValueFormatString
        {
            get { return m_ValueFormatString; }
            set { m_ValueFormatString = value; }
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                string sValue = value;
                try
                {
                    decimal dValue = Convert.ToDecimal(sValue.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    base.Text = dValue.ToString(this.ValueFormatString);
                }
                catch
                {
                    decimal d = 0;
                    base.Text = d.ToString(this.ValueFormatString);
                }
            }
        }

        void CurrencyTextBox_Leave(object sender, EventArgs e)
        {
            try
            {
                decimal d = Convert.ToDecimal(this.Text.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                this.Text = d.ToString(this.ValueFormatString);
            }
            catch
            {
                decimal d = 0;
                this.Text = d.ToString(this.ValueFormatString);
            }
        }
    }

    /// <summary>
    /// Simple Textbox, which only accepts the characters, needed for a Percent Field.
    /// Gives a decimal value.
    /// </summary>
    public class ProcentTextBox : AdvancedTextBox
    {
        public ProcentTextBox()
        {
            ValidCharacters = "0123456789,.";
            this.Leave += new EventHandler(ProcentTextBox_Leave);
        }

        void ProcentTextBox_Leave(object sender, EventArgs e)
        {
            try
            {
                decimal d = Convert.ToDecimal(this.Text.Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                this.Text = d.ToString("0.##");
            }
            catch
            {
                decimal d = 0;
                this.Text = d.ToString("0.##");
            }
        }
    }
}
