using System;
using System.Collections.Generic;

namespace HotSpotService.Misc
{
    /// <summary>
    /// This singleton-class simulates the OS-behavior to log Services activity.
    /// This class creates entries in a list.
    /// </summary>
    public class Syslog
    {
        #region SyslogEntry class definition
        /// <summary>
        /// Syslog Entry.
        /// </summary>
        public class SyslogEntry
        {
            /// <summary>
            /// Timestamp. Given by SyslogEntry
            /// at instantiation and saved in
            /// local time.
            /// </summary>
            public DateTime Timestamp { get; set; }
            /// <summary>
            /// Message. Text of the message. SET BY USER!
            /// </summary>
            public string Message { get; set; }

            /// <summary>
            /// Returns a Syslog-Entry serialized as string.
            /// Information delimiter: &lt;|&gt;
            /// </summary>
            /// <returns></returns>
            public string GetSerializedString()
            {
                return Timestamp.Ticks.ToString() + "<|>" + Message;
            }
        }
        #endregion

        private int m_MaxEntries = 500;
        private List<SyslogEntry> m_Entries;

        private object m_ListLockObject = new object();

        /// <summary>
        /// Max Entries Count to save in memory.
        /// Oldest are overwritten.
        /// </summary>
        public int MaxEntriesCount
        {
            get { return m_MaxEntries; }
            set
            {
                if (value != m_MaxEntries)
                {
                    m_MaxEntries = value;
                    RemoveSurplusEntries();
                }
            }
        }

        #region Private constructor.

        Syslog()
        {
            m_Entries = new List<SyslogEntry>();
        }

        private void RemoveSurplusEntries()
        {
            if (m_Entries == null || m_Entries.Count < MaxEntriesCount)
                return;
            lock (m_ListLockObject)
            {
                while (m_Entries.Count > MaxEntriesCount)
                    m_Entries.RemoveAt(0);
            }
        }

        #endregion

        #region Singleton stuff :P

        //Singleton class (yeah :P)
        private static readonly Syslog s_Instance = new Syslog();
        public static Syslog Instance
        {
            get { return s_Instance; }
        }

        #endregion

        /// <summary>
        /// Adds an SyslogEntry to the list.
        /// Immediate timestamp now, save in local time.
        /// </summary>
        /// <param name="message"></param>
        public void AddEntry(string message)
        {
            AddEntry(DateTime.Now, message);
        }

        /// <summary>
        /// Adds an SyslogEntry to the list.
        /// Custom timestamp, save in my timezone.
        /// </summary>
        /// <param name="timestamp"></param>
        /// <param name="message"></param>
        public void AddEntry(DateTime timestamp, string message)
        {
            var entry = new SyslogEntry
            {
                Timestamp = timestamp,
                Message = message
            };
            AddEntry(entry);
        }

        private void AddEntry(SyslogEntry entry)
        {
            lock (m_ListLockObject)
            {
                m_Entries.Add(entry);
                //Only save max count entries.
                if (m_Entries.Count > MaxEntriesCount)
                    m_Entries.RemoveAt(0);
            }
        }

        /// <summary>
        /// Get all commited SyslogEntries in an serialized string.
        ///     
        /// Information delimiter: &lt;|&gt;
        /// Entry divider: &lt;SEP&gt;
        /// </summary>
        /// <returns></returns>
        public string GetSerializedSyslog()
        {
            lock (m_ListLockObject)
            {
                var allCopied = new List<string>();
                foreach (var entry in m_Entries)
                {
                    if (entry != null)
                        allCopied.Add(entry.GetSerializedString());
                }
                return String.Join("<SEP>", allCopied);
            }
        }
    }
}
