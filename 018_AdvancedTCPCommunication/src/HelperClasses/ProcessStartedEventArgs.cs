/*
 * Carries a file name and an error flag to handlers of a process-start event. Both values are set
 * in the constructor and stay writable through their properties.
 */
using System;

namespace HelperClasses
{
    public class ProcessStartedEventArgs : EventArgs
    {
        string m_FileName;
        bool m_Error;


        public bool Error
        {
            get { return m_Error; }
            set { m_Error = value; }
        }


        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value; }
        }

        public ProcessStartedEventArgs(string FileName, bool Error)
        {

                m_FileName = FileName;
                m_Error = Error;

        }

    }
}
