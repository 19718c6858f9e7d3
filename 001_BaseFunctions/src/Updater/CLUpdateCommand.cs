/*
 * Represents one update step as a pipe-separated text line and carries it out on the local
 * machine. FromString parses a line into a command type, a state, four text parameters and a Force
 * flag. ToString writes the same layout back, and ToStringWOSourcePath writes it with the source
 * path cut down to a file name or a subfolder plus file name. Execute switches on the command type
 * and hands the parameters to a private worker, and the workers report failure through an error
 * text rather than by throwing. Path parameters pass through ReplaceVariables, which swaps
 * bracketed tokens for folders read from the registry, the static ServerDirectory or Windows
 * folders, while most file sources without a token are taken relative to the executable's folder
 * from GetAppPath.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Threading;
using HelperClasses;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using File = System.IO.File;

namespace Updater
{
    /// <summary>
    /// Class to handle the command structure
    /// </summary>
    public class CLUpdateCommand
    {
        /// <summary>
        /// Flag values for the Win32 MoveFileEx call. MoveFileAfterReboot combines REPLACE_EXISTING
        /// with DELAY_UNTIL_REBOOT, so the rename is recorded now and carried out by Windows at the
        /// next start, overwriting any file already at the target.
        /// </summary>
        private const int MOVEFILE_REPLACE_EXISTING = 0x00000001;
        private const int MOVEFILE_COPY_ALLOWED = 0x00000002;
        private const int MOVEFILE_DELAY_UNTIL_REBOOT = 0x00000004;
        private const int MOVEFILE_WRITE_THROUGH = 0x00000008;


        /// <summary>
        /// Win32 rename that MoveFileAfterReboot uses to schedule a file replacement for the next
        /// restart. It reports failure by returning false rather than by throwing.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, int dwFlags);
        
        /// <summary>
        /// Shared by every instance. When it holds a non-empty value, ReplaceVariables uses it for
        /// [SERVER] instead of the registry server path.
        /// </summary>
        public static string ServerDirectory;

        #region Enums

        /// <summary>
        /// Enum for the CommandType
        /// </summary>
        public enum CommandTypeEnm
        {
            /// <summary>
            /// Copy a File from one directory to another
            /// </summary>
            Copy = 1,
            /// <summary>
            /// Move a File from one directory to another
            /// </summary>
            Move = 2,
            /// <summary>
            /// Delete a File
            /// </summary>
            Del = 3,
            /// <summary>
            /// Delete a Directory
            /// </summary>
            DelDirectory = 12,
            /// <summary>
            /// Reboot the Operating System
            /// </summary>
            Reboot = 5,
            /// <summary>
            /// Write a Key to the LocalMachine Part of the Registry
            /// </summary>
            WriteRegEntryMachine = 6,
            /// <summary>
            /// Write a Key to the CurrentUser Part of the Registry
            /// </summary>
            WriteRegEntryUser = 7,
            /// <summary>
            /// Delete a Key in the LocalMachine Part of the Registry
            /// </summary>
            DelRegEntryMachine = 8,
            /// <summary>
            /// Delete a Key in the CurrentUser Part of the Registry
            /// </summary>
            DelRegEntryUser = 9,
            /// <summary>
            /// Start a File
            /// </summary>
            Execute = 10,
            /// <summary>
            /// Wait some time 
            /// </summary>
            Wait = 11,
            /// <summary>
            /// Add a Windows Firewall Exception
            /// </summary>
            AddFirewallException = 13,
            /// <summary>
            /// Remove a Windows Firewall Exception
            /// </summary>
            RemoveFirewallException = 14,
            /// <summary>
            /// Show MessageBox
            /// </summary>
            MessageBox = 15,
            /// <summary>
            /// Create Directory
            /// </summary>
            CreateDirectory = 16,
            /// <summary>
            /// Move a File after reboot
            /// </summary>
            MoveAfterReboot = 17, 
            /// <summary>
            /// Kill a process
            /// </summary>
            KillProcess = 18,
            /// <summary>
            /// Search on machine for framework version
            /// </summary>
            CheckFrameworkVersion = 19
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// The integer values of CommandTypeEnm are what FromString and ToString store as the first
        /// field, so renumbering a member changes how existing command lines are read.
        /// </summary>
        private CommandTypeEnm m_CommandType;
        private string m_State;
        /// <summary>
        /// The meaning of the four parameters depends on the command type, as mapped in Execute.
        /// FromString fills them with the raw text fields, with tokens still unresolved.
        /// </summary>
        private string m_Parameter1;
        private string m_Parameter2;
        private string m_Parameter3;
        private string m_Parameter4;
        /// <summary>
        /// Only the Reboot command reads this flag, and it is passed on as the force option of the
        /// restart.
        /// </summary>
        private bool m_Force;

        #endregion

        #region Public Properties

        /// <summary>
        /// Get or Set a switch wether to Force or not to Force. This will be mainly passed in from the server to initiate a silent, faster Update of all Clients
        /// </summary>
        public bool Force
        {
            get { return m_Force; }
            set { m_Force = value; }
        }

        /// <summary>
        /// Get or Set the CommandType
        /// </summary>
        public CommandTypeEnm CommandType
        {
            get
            {
                return m_CommandType;
            }
            set
            {
                m_CommandType = value;
            }
        }

        /// <summary>
        /// Get or Set the State of the Command
        /// </summary>
        public string State
        {
            get
            {
                return m_State;
            }
            set
            {
                m_State = value;
            }
        }

        /// <summary>
        /// Get or Set Parameter1
        /// </summary>
        public string Parameter1
        {
            get
            {
                return m_Parameter1;
            }
            set
            {
                m_Parameter1 = value;
            }
        }

        /// <summary>
        /// Get or Set Parameter2
        /// </summary>
        public string Parameter2
        {
            get
            {
                return m_Parameter2;
            }
            set
            {
                m_Parameter2 = value;
            }
        }

        /// <summary>
        /// Get or Set Parameter3
        /// </summary>
        public string Parameter3
        {
            get
            {
                return m_Parameter3;
            }
            set
            {
                m_Parameter3 = value;
            }
        }

        /// <summary>
        /// Get or Set Parameter4
        /// </summary>
        public string Parameter4
        {
            get
            {
                return m_Parameter4;
            }
            set
            {
                m_Parameter4 = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Create CLUpdateCommand from the String representation
        /// </summary>
        /// <returns>CLUpdateCommand</returns>
        public static CLUpdateCommand FromString(string CommandString)
        {
            // Any failure while parsing lands in the catch and gives null. Examples are a null
            // line, fewer than seven fields, a non-numeric type, or a Force field other than True
            // or False in any letter case.
            try
            {
                // Lines that start with # are treated as comments and give null. This is the same
                // result as a malformed line, so callers cannot tell the two apart by the return
                // value.
                if (CommandString.StartsWith("#")) return null;

                CLUpdateCommand MyCommand = new CLUpdateCommand();
                // Fields are split on every pipe with no escaping, so a parameter that itself
                // contains a pipe shifts all later fields. Example: 1|s|a.dll|[CLIENT]\|||False|
                // gives Copy, Parameter1 a.dll, Parameter2 [CLIENT]\, empty Parameter3 and
                // Parameter4, and Force false.
                string[] CommandParts = CommandString.Split("|".ToCharArray());
                // The number is cast without a range check, so a value with no enum member, such
                // as 4, still parses and later makes Execute return false.
                MyCommand.CommandType = (CommandTypeEnm)(Convert.ToInt32(CommandParts[0]));
                MyCommand.State = CommandParts[1];
                MyCommand.Parameter1 = CommandParts[2];
                MyCommand.Parameter2 = CommandParts[3];
                MyCommand.Parameter3 = CommandParts[4];
                MyCommand.Parameter4 = CommandParts[5];
                // Only indexes 0 to 6 are read. The trailing pipe that ToString writes adds an
                // eighth, empty field, which is ignored.
                MyCommand.Force = Convert.ToBoolean(CommandParts[6]);
                return MyCommand;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Get the String Representation of this Command
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Writes the seven fields in the order FromString reads them, then a trailing pipe.
            // Null parameters are written as empty text, so after a round trip they come back as
            // empty strings rather than null.
            StringBuilder sb = new StringBuilder();
            sb.Append(Convert.ToInt32(CommandType).ToString());
            sb.Append("|");
            sb.Append(State);
            sb.Append("|");
            sb.Append(Parameter1);
            sb.Append("|");
            sb.Append(Parameter2);
            sb.Append("|");
            sb.Append(Parameter3);
            sb.Append("|");
            sb.Append(Parameter4);
            sb.Append("|");
            // Boolean.ToString gives True or False, which Convert.ToBoolean in FromString reads
            // back.
            sb.Append(Force.ToString());
            sb.Append("|");
            return sb.ToString();
        }

        /// <summary>
        /// Uses the same layout as ToString, but for the file-based command types Parameter1 loses
        /// its directory and keeps at most a trailing subfolder that matches the target. Copy,
        /// Move, MoveAfterReboot and Execute later resolve such a token-free source against
        /// GetAppPath.
        /// </summary>
        public string ToStringWOSourcePath()
        {

            // finalSource starts as the full Parameter1, which the command types not listed below
            // write unchanged.
            string finalSource = Parameter1;
            switch (CommandType)
            {
                case CommandTypeEnm.Move:
                case CommandTypeEnm.Copy:
                case CommandTypeEnm.Execute:
                case CommandTypeEnm.AddFirewallException:
                case CommandTypeEnm.RemoveFirewallException:
                case CommandTypeEnm.MoveAfterReboot:
                case CommandTypeEnm.KillProcess:
                {
                    // Example: Parameter2 [CLIENT]\Plugins\ gives subDir Plugins. Parameter1
                    // C:\build\Plugins\a.dll has a folder ending in \Plugins, so the source
                    // becomes Plugins\a.dll. With Parameter1 C:\build\a.dll it becomes just a.dll.
                    string subDir = GetSubDirectory(this.Parameter2);
                    finalSource = Path.GetFileName(finalSource);
                    // A source that already holds a token, or that ends in a separator and so has
                    // no file name, is kept whole.
                    if (finalSource == "" || Parameter1.IndexOf("[")!=-1)
                    {
                        finalSource = Parameter1;
                    }
                    else
                    {
                        // A backslash is put in front of both sides so that a subDir of Plugins
                        // does not match a folder named MyPlugins.
                        if ((subDir.Trim() != "") && ("\\" + Path.GetDirectoryName(Parameter1)).EndsWith("\\" + subDir))
                        {
                            finalSource = subDir + "\\" + finalSource;
                        }
                    }
                }
                    break;
                    
           }

            StringBuilder sb = new StringBuilder();
            sb.Append(Convert.ToInt32(CommandType).ToString());
            sb.Append("|");
            sb.Append(State);
            sb.Append("|");
            sb.Append(finalSource);
            sb.Append("|");
            sb.Append(Parameter2);
            sb.Append("|");
            sb.Append(Parameter3);
            sb.Append("|");
            sb.Append(Parameter4);
            sb.Append("|");
            sb.Append(Force.ToString());
            sb.Append("|");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the folder between the leading token and the file name of a target path, without
        /// outer backslashes. It returns empty text when the path does not start with a token.
        /// Example: [SERVICE]\Update\cfg.xml gives Update, and [CLIENT]\ gives empty text.
        /// </summary>
        private string GetSubDirectory(string filePath)
        {
            // Path does not start with a shortcut: return empty string
            if (!filePath.StartsWith("["))
            {
                return "";
            }
            string file = Path.GetFileName(filePath);
            string temp = RemoveSpecialPaths(filePath);
            if (file != "")
            {
                // Only the file name is taken out here, because RemoveSpecialPaths has already
                // removed the token.
                temp = temp.Replace(file, "");
            }
            if (temp.StartsWith("\\"))
            {
                temp = temp.Remove(0, 1);
            }
            if (temp.EndsWith("\\"))
            {
                temp = temp.Remove(temp.Length - 1, 1);
            }
            return temp;

        }

        /// <summary>
        /// Removes each known token without resolving it, leaving the path relative to whatever
        /// root the token stood for. Tokens not in this list stay in the text.
        /// </summary>
        private string RemoveSpecialPaths(string strTargetPath)
        {

            return strTargetPath.Replace("[SERVICE]", "")
                .Replace("[SERVER]","")
                .Replace("[CLIENT]","")
                .Replace("[PAYMENTTERMINAL]","")
                .Replace("[REMOTEMANAGER]","")
                .Replace("[CLIENTUPDATE]","")
                .Replace("[SERVERUPDATE]","")
                .Replace("[WINDIR]","")
                .Replace("[SYSTEM32]","")
                .Replace("[REMOTECONTROLSERVER]","")
                .Replace("[ICWLAN]","")
                .Replace("[CALTETIA]","");
        }

        /// <summary>
        /// Replace all Variables like [SERVICE] [SERVER] [CLIENT] [REMOTEMANAGER] [CLIENTUPDATE] [SERVERUPDATE] [WINDIR] [SYSTEM32]
        /// in Text if found.
        /// 
        /// It reads the Registry for the Values.
        /// </summary>
        /// <param name="Text"></param>
        /// <returns></returns>
        public static string ReplaceVariables(string Text)
        {
            // Every call reads all registry locations again and caches nothing, so each command
            // sees the registry as it is at that moment.
            object ServicePath = null;
            object ServerPath = null;
            object ClientPath = null;
            object PayTerminalPath = null;
            object RemoteManagerPath = null;
            object RemoteControlServerPath = null;
            object ICWlanPath = null;
            object CALTETIAPath = null;

            // Null input gives empty text, so optional parameters can be resolved without a check
            // first.
            if (Text == null)
            {
                return "";
            }

            
            CLRegistry Registry = new CLRegistry();


            // Each location is tried first under Wow6432Node, where a 32-bit installer registers
            // on 64-bit Windows. The plain SOFTWARE key is read only when the first read gives
            // null or empty text.
            Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Wow6432Node\blue image\GalviTro2008 Service", "Path", out ServicePath);
            if (ServicePath == null || string.IsNullOrEmpty(ServicePath.ToString()))
            {
                Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\blue image\GalviTro2008 Service", "Path", out ServicePath);
            }

            Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Wow6432Node\blue image\GalviTro2008 Server", "Path", out ServerPath);
            if (ServerPath == null || string.IsNullOrEmpty(ServerPath.ToString()))
            {
                Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\blue image\GalviTro2008 Server", "Path", out ServerPath);
            }


            Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Wow6432Node\blue image\GalviTro2008 Client", "Path", out ClientPath);
            if (ClientPath == null || string.IsNullOrEmpty(ClientPath.ToString()))
            {
                Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\blue image\GalviTro2008 Client", "Path", out ClientPath);
            }
            
            Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Wow6432Node\blue image\PaymentTerminal", "Path", out PayTerminalPath);
            if (PayTerminalPath == null || string.IsNullOrEmpty(PayTerminalPath.ToString()))
            {
                Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\blue image\PaymentTerminal", "Path", out PayTerminalPath);
            }
            // The payment terminal path has two more fallbacks under a second key name, again
            // 32-bit view first, so up to four keys are read before it gives up.
            if (PayTerminalPath == null || string.IsNullOrEmpty(PayTerminalPath.ToString()))
            {
                Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Wow6432Node\blue image\GalviTro2008 PaymentTerminal", "Path", out PayTerminalPath);
                if (PayTerminalPath == null || string.IsNullOrEmpty(PayTerminalPath.ToString()))
                {
                    Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\blue image\GalviTro2008 PaymentTerminal", "Path", out PayTerminalPath);
                }
            }

            Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Wow6432Node\blue image\GalviTro2008 RemoteManager", "Path", out RemoteManagerPath);
            if (RemoteManagerPath == null || string.IsNullOrEmpty(RemoteManagerPath.ToString()))
            {
                Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\blue image\GalviTro2008 RemoteManager", "Path", out RemoteManagerPath);
            }

            Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Wow6432Node\blue image\GalviTro2008 RemoteControlServer", "Path", out RemoteControlServerPath);
            if (RemoteControlServerPath == null || string.IsNullOrEmpty(RemoteControlServerPath.ToString()))
            {
                Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\blue image\GalviTro2008 RemoteControlServer", "Path", out RemoteControlServerPath);
            }

            Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Wow6432Node\Northwind Vendor\GalviTro WLAN", "Path", out ICWlanPath);
            if (ICWlanPath == null || string.IsNullOrEmpty(ICWlanPath.ToString()))
            {
                Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Northwind Vendor\GalviTro WLAN", "Path", out ICWlanPath);
            }

            Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Wow6432Node\dorvono\GalviTro2008 CALTETIA", "Path", out CALTETIAPath);
            if (CALTETIAPath == null || string.IsNullOrEmpty(CALTETIAPath.ToString()))
            {
                Registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\dorvono\GalviTro2008 CALTETIA", "Path", out CALTETIAPath); 
            }


            // [APPPATH] needs no registry value. GetAppPath has no trailing backslash, so
            // [APPPATH]\x.dll ends up with a single separator.
            Text = Text.Replace("[APPPATH]", GetAppPath());

            // A token whose registry value was not found is left in the text as it stands, so
            // later file operations see the literal bracketed name.
            if (ServicePath != null)
            {
                Text = Text.Replace("[SERVICE]", ServicePath.ToString());
            }

            // [SERVER] comes from the registry only while ServerDirectory is empty. A non-empty
            // ServerDirectory always takes its place.
            if (ServerPath != null && string.IsNullOrEmpty(ServerDirectory))
            {
                Text = Text.Replace("[SERVER]", ServerPath.ToString());
            }
            if (!String.IsNullOrEmpty(ServerDirectory))
            {
                Text = Text.Replace("[SERVER]", ServerDirectory);
            }
            if (ClientPath != null)
            {
                Text = Text.Replace("[CLIENT]", ClientPath.ToString());
            }

            if (PayTerminalPath != null)
            {
                Text = Text.Replace("[PAYMENTTERMINAL]", PayTerminalPath.ToString());
            }

            if (RemoteManagerPath != null)
            {
                Text = Text.Replace("[REMOTEMANAGER]", RemoteManagerPath.ToString());
            }

            if (RemoteControlServerPath != null)
            {
                Text = Text.Replace("[REMOTECONTROLSERVER]", RemoteControlServerPath.ToString());
            }

            if (ICWlanPath != null)
            {
                Text = Text.Replace("[ICWLAN]", ICWlanPath.ToString());
            }

            if (CALTETIAPath != null)
            {
                Text = Text.Replace("[CALTETIA]", CALTETIAPath.ToString());
            }

            // The update folders are built from the service path. Example: with a service path of
            // D:\Svc, [CLIENTUPDATE]\a.dll becomes D:\Svc\Update\ClientUpdate\a.dll. Without a
            // service path, both tokens stay unresolved.
            if (ServicePath != null)
            {
                Text = Text.Replace("[CLIENTUPDATE]", ServicePath.ToString() + @"\Update\ClientUpdate");
                Text = Text.Replace("[SERVERUPDATE]", ServicePath.ToString() + @"\Update\ServerUpdate");
            }

            // These tokens come from the windir environment variable, not the registry. If that
            // variable is unset, Replace gets null, so [WINDIR] is removed and [SYSTEM32] becomes
            // \system32.
            Text = Text.Replace("[WINDIR]", Environment.GetEnvironmentVariable("windir"));
            Text = Text.Replace("[SYSTEM32]", Environment.GetEnvironmentVariable("windir") + @"\system32");

            return Text;
        }

        /// <summary>
        /// Execute this command
        /// </summary>
        /// <param name="error">Error message</param>
        /// <returns>Success</returns>
        public bool Execute(out string error)
        {
            // error starts empty. A command type without a case, or a MessageBox command,
            // therefore returns with empty error text, while the other workers name the operation
            // and its parameters on failure.
            error = "";
            switch (this.CommandType)
            {
                case CommandTypeEnm.Copy:
                    return Copy(this.Parameter1, this.Parameter2, out error);
                case CommandTypeEnm.Del:
                    return Delete(this.Parameter1, out error);
                case CommandTypeEnm.DelDirectory:
                    return DeleteDirectory(this.Parameter1, out error);
                case CommandTypeEnm.DelRegEntryMachine:
                    return DelRegEntryMachine(this.Parameter1, this.Parameter2, out error);
                case CommandTypeEnm.DelRegEntryUser:
                    return DelRegEntryUser(this.Parameter1, this.Parameter2, out error);
                case CommandTypeEnm.Execute:
                    return Execute(this.Parameter1, this.Parameter2, this.Parameter3, out error);
                case CommandTypeEnm.Move:
                    return Move(this.Parameter1, this.Parameter2, out error);
                case CommandTypeEnm.MoveAfterReboot:
                    return MoveAfterReboot(this.Parameter1, this.Parameter2, out error);
                // Reboot takes its culture from Parameter4 and its question text from Parameter3.
                // It asks the user only when Parameter1 is exactly True, as Convert.ToString(true)
                // writes it, so true, TRUE or 1 do not count.
                case CommandTypeEnm.Reboot:
                    return Reboot(this.Parameter4, this.Force,
                        this.Parameter1 == Convert.ToString(true), this.Parameter3, out error);
                case CommandTypeEnm.Wait:
                    return Wait(this.Parameter1, out error);
                case CommandTypeEnm.WriteRegEntryMachine:
                    return WriteRegEntryMachine(this.Parameter1, this.Parameter2, this.Parameter3, out error);
                case CommandTypeEnm.WriteRegEntryUser:
                    return WriteRegEntryUser(this.Parameter1, this.Parameter2, this.Parameter3, out error);
                case CommandTypeEnm.AddFirewallException:
                    return AddFirewallException(this.Parameter1, out error);
                case CommandTypeEnm.RemoveFirewallException:
                    return RemoveFirewallException(this.Parameter1, out error);
                case CommandTypeEnm.MessageBox:
                    // The message box blocks until the user closes it and always counts as
                    // success.
                    return ShowMessageBox(this.Parameter1, this.Parameter2);
                case CommandTypeEnm.CreateDirectory:
                    return CreateDirectory(this.Parameter1, this.Parameter2, out error);
                case CommandTypeEnm.KillProcess:
                    return KillProcess(this.Parameter1, out error);
                case CommandTypeEnm.CheckFrameworkVersion:
                    return CheckFrameworkVersion(this.Parameter1,out error);
            }
            // Reached for numbers that have no enum member, since every member has a case above.
            return false;
        }

        /// <summary>
        /// Hands the name to the shared process helper. A false result and an exception both become
        /// an error text that names the process.
        /// </summary>
        private bool KillProcess(string processName, out string error)
        {
            error = "";
            try
            {
                bool success = CLProcess.Instance.KillProcess(processName);
                if (!success)
                {
                    error = "KillProcess / P1 = " + processName + " / Error: " + "Could not kill Process";
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {
                error = "KillProcess / P1 = " + processName + " / Error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Creates directoryToCreate only when ConditionalDirectory exists. A condition with a
        /// token is resolved through ReplaceVariables, and any other condition is taken relative to
        /// GetAppPath. An empty condition therefore becomes the executable's own folder, which
        /// exists, so the folder is always created.
        /// </summary>
        private bool CreateDirectory(string directoryToCreate, string ConditionalDirectory, out string error)
        {
            error = "";
            try
            {
                if (ConditionalDirectory.Contains("["))
                {

                    ConditionalDirectory = ReplaceVariables(ConditionalDirectory);
                }
                else
                {
                    ConditionalDirectory = GetAppPath() + @"\" + ConditionalDirectory;
                }

                if (ConditionalDirectory != null && ConditionalDirectory != "" && !System.IO.Directory.Exists(ConditionalDirectory))
                {
                    // A missing condition folder returns false with empty error text, unlike the
                    // failures caught below.
                    return false;
                }

                // The target is resolved only here, after the condition check.
                // Directory.CreateDirectory also creates missing parent folders and does nothing
                // if the folder already exists.
                Directory.CreateDirectory(ReplaceVariables(directoryToCreate));
                return true;
            }
            catch (Exception ex)
            {
                error = "CreateDirectory / P1 = " + directoryToCreate + " / Error: " + ex.Message;
                return false;
            }
        }

        private bool ShowMessageBox(string message, string caption)
        {
            MessageBox.Show(message, caption);
            return true;
        }

        /// <summary>
        /// Polls the clock every 50 ms until the requested time has passed. Zero or a negative
        /// value returns at once, and non-numeric text fails in Convert.ToInt32 and is reported.
        /// </summary>
        private bool Wait(string milliseconds, out string error)
        {
            error = "";
            try
            {
                int iMilliseconds = Convert.ToInt32(milliseconds);
                // The end time is fixed once. Example: 120 ms ends after the third 50 ms sleep, at
                // about 150 ms, so the real pause can overrun by up to one poll interval.
                DateTime now = System.DateTime.Now.AddMilliseconds(iMilliseconds);
                while (System.DateTime.Now.CompareTo(now) < 0)
                {
                    System.Threading.Thread.Sleep(50);
                }
                return true;

            }
            catch (Exception ex)
            {
                error = "Wait / P1 = " + milliseconds + " / Error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// When askUser is set, the question is shown only if the current UI culture name starts
        /// with culture, ignoring case, or if culture is en. Otherwise the command returns false
        /// without error text. Example: culture de passes on de-DE and fails on fr-FR.
        /// </summary>
        private bool Reboot(string culture, bool force, bool askUser, string text, out string error)
        {
            error = "";
            if (askUser)
            {
                if (!Thread.CurrentThread.CurrentUICulture.Name.ToUpper().StartsWith(culture.ToUpper()) && culture != "en")
                {
                    return false;
                }
                // The dialog has an empty caption and Yes and No buttons. Answering No skips the
                // restart but still counts as success.
                if (MessageBox.Show(text, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    return true;
                }
            }
            try
            {
                // force is passed through to the restart helper. On failure, the error text shows
                // the force flag as P1.
                CLWindowsController.ExitWindows(RestartOptions.Reboot, force);
                return true;

            }
            catch (Exception ex)
            {
                error = "Reboot / P1 = " + force.ToString() + " / Error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Resolves source and destination, then deletes an existing destination before calling
        /// File.Move, because File.Move does not overwrite.
        /// </summary>
        private bool Move(string source, string destination, out string error)
        {
            error = "";
            try
            {
                // A source with a token is resolved. Any other source is treated as a path
                // relative to the executable's folder.
                if (source.Contains("["))
                {
                    source = ReplaceVariables(source);
                }
                else
                {
                    source = GetAppPath() + @"\" + source;

                }
                destination = ReplaceVariables(destination);

                // A destination that ends in a separator names only a folder, so the source file
                // name is added. Example: [CLIENT]\ with a client path of C:\App and source a.dll
                // gives C:\App\a.dll.
                if (Path.GetFileName(destination) == "")
                {
                    destination = destination + Path.GetFileName(source);
                }

                // Only the destination folder is checked here. A missing source shows up as an
                // exception from File.Move and is caught below.
                if (!Directory.Exists(Path.GetDirectoryName(destination)))
                {
                    error = "Move / P1 = " + source + " / P2 = " + destination + " / Error: Directory not found!";
                    return false;
                }

                try
                {

                    // Clearing the attributes first lets a read-only file be deleted. The old file
                    // is deleted only when the source exists, so a missing source leaves the
                    // destination in place.
                    if (File.Exists(destination))
                    {
                        File.SetAttributes(destination, FileAttributes.Normal);
                        if (File.Exists(source))
                            File.Delete(destination);
                    }

                }
                catch (Exception ex)
                {
                    error = "Move / P1 = " + source + " / P2 = " + destination + " / Error: " + ex.Message;
                    return false;
                }

                File.Move(source, destination);

                return true;

            }
            catch (Exception ex)
            {
                error = "Move / P1 = " + source + " / P2 = " + destination + " / Error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Starts the program and returns once it has started, without waiting for it to exit.
        /// Success says nothing about the program's own result.
        /// </summary>
        private bool Execute(string path, string parameters, string DoNotUseShellExecuter, out string error)
        {
            error = "";
            try
            {
                if (path.Contains("["))
                {
                    path = ReplaceVariables(path);
                }
                else
                {
                    path = GetAppPath() + @"\" + path;
                }
                // Tokens in the argument string are always resolved, and null parameters give
                // empty arguments.
                parameters = ReplaceVariables(parameters);
                bool bUse = false;
                // Text that is not a valid boolean is ignored, and the shell is used, the same as
                // for an empty value.
                if (!string.IsNullOrEmpty(DoNotUseShellExecuter))
                {
                    try
                    {
                        bUse = Convert.ToBoolean(DoNotUseShellExecuter);
                    }
                    catch
                    {
                    }
                }
                Process myProcess;
                // With UseShellExecute false the path must be an executable. With true it may also
                // be a document, which is opened by its associated program.
                if (bUse)
                {
                    myProcess = new Process()
                    {
                        StartInfo =
                        {
                            FileName = path,
                            Arguments = parameters,
                            UseShellExecute = false
                        }
                    };
                }
                else
                {
                    myProcess = new Process()
                    {
                        StartInfo =
                        {
                            FileName = path,
                            Arguments = parameters,
                            UseShellExecute = true
                        }
                    };
                }

                // Start failures, such as a missing file, throw and are reported with the resolved
                // path.
                myProcess.Start();

                return true;

            }
            catch (Exception ex)
            {
                error = "Execute / P1 = " + path + " / Error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// An empty or null key removes the whole registry path through the two-argument overload.
        /// Otherwise the named key under path is removed. Neither path nor key passes through
        /// ReplaceVariables.
        /// </summary>
        private bool DelRegEntryMachine(string path, string key, out string error)
        {
            error = "";
            try
            {
                CLRegistry Registry = new CLRegistry();
                if (key != "" && key != null)
                {
                    Registry.DeleteRegistryKey(Microsoft.Win32.Registry.LocalMachine, path, key);
                }
                else
                {
                    Registry.DeleteRegistryKey(Microsoft.Win32.Registry.LocalMachine, path);
                }

                return true;


            }
            catch (Exception ex)
            {
                error = "DelRegEntryMachine / P1 = " + path + " / P2 = " + key + " / Error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Works like DelRegEntryMachine, but under HKEY_CURRENT_USER, which belongs to the account
        /// the process runs as.
        /// </summary>
        private bool DelRegEntryUser(string path, string key, out string error)
        {
            error = "";
            try
            {
                CLRegistry Registry = new CLRegistry();
                if (key != "" && key != null)
                {
                    Registry.DeleteRegistryKey(Microsoft.Win32.Registry.CurrentUser, path, key);
                }
                else
                {
                    Registry.DeleteRegistryKey(Microsoft.Win32.Registry.CurrentUser, path);
                }

                return true;
            }
            catch (Exception ex)
            {
                error = "DelRegEntryUser / P1 = " + path + " / P2 = " + key + " / Error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Resolves tokens in value, then writes text that parses as a 32-bit integer through the
        /// integer overload and anything else as text. Example: 42 is written as the number 42 and
        /// C:\App as text. A number beyond the Int32 range fails TryParse and is written as text.
        /// </summary>
        private bool WriteRegEntryMachine(string path, string key, string value, out string error)
        {
            error = "";
            try
            {
                CLRegistry Registry = new CLRegistry();
                int iValue = 0;
                value = ReplaceVariables(value);
                if (Int32.TryParse(value, out iValue))
                {
                    Registry.WriteRegistryKey(Microsoft.Win32.Registry.LocalMachine, path, key, iValue);
                }
                else
                {
                    Registry.WriteRegistryKey(Microsoft.Win32.Registry.LocalMachine, path, key, value);
                }
                return true;
            }
            catch (Exception ex)
            {
                error = "WriteRegEntryMachine / P1 = " + path + " / P2 = " + key + " / P3 = " + value +
                        " / Error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Follows the same rules as WriteRegEntryMachine, but under HKEY_CURRENT_USER.
        /// </summary>
        private bool WriteRegEntryUser(string path, string key, string value, out string error)
        {
            error = "";
            try
            {
                value = ReplaceVariables(value);

                CLRegistry Registry = new CLRegistry();
                int iValue = 0;
                if (Int32.TryParse(value, out iValue))
                {
                    Registry.WriteRegistryKey(Microsoft.Win32.Registry.CurrentUser, path, key, iValue);
                }
                else
                {
                    Registry.WriteRegistryKey(Microsoft.Win32.Registry.CurrentUser, path, key, value);
                }
                return true;
            }
            catch (Exception ex)
            {
                error = "WriteRegEntryUser / P1 = " + path + " / P2 = " + key + " / P3 = " + value + " / Error: " +
                        ex.Message;
                return false;
            }
        }

        /// <summary>
        /// File.Delete does not throw when the file is missing, so deleting an absent file counts
        /// as success. Unlike Copy and Move, a path without a token is not made relative to
        /// GetAppPath.
        /// </summary>
        private bool Delete(string filepath, out string error)
        {
            error = "";
            try
            {
                filepath = ReplaceVariables(filepath);
                File.Delete(filepath);
                return true;

            }
            catch (Exception ex)
            {
                error = "Delete / P1 = " + filepath + " / Error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes the folder with all its contents. A missing folder throws and is reported as an
        /// error, unlike a missing file in Delete.
        /// </summary>
        private bool DeleteDirectory(string dirPath, out string error)
        {
            error = "";
            try
            {
                dirPath = ReplaceVariables(dirPath);
                Directory.Delete(dirPath, true);
                return true;

            }
            catch (Exception ex)
            {
                error = "DeleteDirectory / P1 = " + dirPath + " / Error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Resolves source and target the same way as Move, but File.Copy with overwrite set
        /// replaces an existing target, so no delete is needed first.
        /// </summary>
        private bool Copy(string source, string target, out string error)
        {
            error = "";
            try
            {
                if (source.Contains("["))
                {
                    source = ReplaceVariables(source);
                }
                else
                {
                    source = GetAppPath() + @"\" + source;
                }
                target = ReplaceVariables(target);

                if (Path.GetFileName(target) == "")
                {
                    target = target + Path.GetFileName(source);
                }

                if (!Directory.Exists(Path.GetDirectoryName(target)))
                {
                    error = "Copy / P1 = " + source + " / P2 = " + target + " / Error: Directory not found!";
                    return false;
                }

                // A read-only target would make the overwriting copy fail, so its attributes are
                // reset first.
                if (File.Exists(target))
                {
                    File.SetAttributes(target, FileAttributes.Normal);
                }

                File.Copy(source, target, true);

                return true;

            }
            catch (Exception ex)
            {
                error = "Copy / P1 = " + source + " / P2 = " + target + " / Error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Checks now that the target folder and the source exist, then schedules the replacement.
        /// The file is moved only at the next restart, so files held open by running programs can
        /// still be replaced.
        /// </summary>
        private bool MoveAfterReboot(string source, string target, out string error)
        {
            error = "";
            try
            {
                if (source.Contains("["))
                {
                    source = ReplaceVariables(source);
                }
                else
                {
                    source = GetAppPath() + @"\" + source;
                }
                target = ReplaceVariables(target);

                if (Path.GetFileName(target) == "")
                {
                    target = target + Path.GetFileName(source);
                }

                if (!Directory.Exists(Path.GetDirectoryName(target)))
                {
                    error = "MoveAfterReboot / P1 = " + source + " / P2 = " + target + " / Error: Directory not found!";
                    return false;
                }
                // Unlike Move, a missing source is reported here, because nothing else would fail
                // before the restart.
                if (!File.Exists(source))
                {
                    error = "MoveAfterReboot / P1 = " + source + " / P2 = " + target + " / Error: Source not found!";
                    return false;
                }

                try
                {

                    // Resetting the attributes now lets the delayed replace overwrite a read-only
                    // target.
                    if (File.Exists(target))
                    {
                        File.SetAttributes(target, FileAttributes.Normal);
                    }

                }
                catch (Exception ex)
                {
                    error = "MoveAfterReboot / P1 = " + source + " / P2 = " + target + " / Error: " + ex.Message;
                    return false;
                }


                // When the API simply returned false, error from MoveFileAfterReboot is null, so
                // the message ends right after Error:.
                if (!MoveFileAfterReboot(source, target, out error))
                {
                    error = "MoveAfterReboot API Error / P1 = " + source + " / P2 = " + target + " / Error: " + error;
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {
                error = "MoveAfterReboot / P1 = " + source + " / P2 = " + target + " / Error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// A delayed move cannot cross volumes. When the roots differ, the source is copied next to
        /// the target under a free temporary name, and that copy is scheduled instead. Example:
        /// D:\new\a.dll to C:\App\a.dll copies to C:\App\a.dll.tmp000, or tmp001 if that exists,
        /// and schedules it to replace a.dll.
        /// </summary>
        private static bool MoveFileAfterReboot(string Source, string Target, out string error)
        {
            try
            {

                error = null;

                // Path.GetPathRoot gives the drive or share part, such as C:\, so two paths on the
                // same drive count as the same volume here.
                if (Path.GetPathRoot(Source) != Path.GetPathRoot(Target))
                {

                    bool available = false;

                    string tmpname = null;
                    // Ten names, tmp000 to tmp009, are tried. If all of them exist, the method
                    // returns false without copying.
                    for (int i = 0; i < 10; i++)
                    {
                        tmpname = Target + ".tmp" + i.ToString("000");
                        if (!File.Exists(tmpname))
                        {
                            available = true;
                            break;
                        }
                    }

                    if (available)
                    {
                        File.Copy(Source, tmpname, true);

                        // Windows renames the temporary copy at restart, not the source. The
                        // original source file stays where it is.
                        return MoveFileEx(tmpname, Target, MOVEFILE_REPLACE_EXISTING | MOVEFILE_DELAY_UNTIL_REBOOT /*Files or drivers in use by the OS*/);
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // On the same root, the source itself is scheduled and stays in place until
                    // the restart.
                    return MoveFileEx(Source, Target, MOVEFILE_REPLACE_EXISTING | MOVEFILE_DELAY_UNTIL_REBOOT);
                }

            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Get the path of the .exe
        /// </summary>
        /// <returns>Directory of Executable without backslash at the end</returns>
        public static string GetAppPath()
        {
            // CodeBase is a file URI, and after Path.GetDirectoryName the scheme prefix is still
            // in front. The Substring drops it: six characters with a backslash separator and five
            // with a slash.
            string appPath =
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Substring(Path.DirectorySeparatorChar == '/' ? 5 : 6);

            // Callers add a backslash themselves, so a trailing one is trimmed to avoid a doubled
            // separator.
            if (appPath.EndsWith(@"\"))
            {
                return appPath.Substring(0, appPath.Length - 1);
            }
            return appPath;
        }

        /// <summary>
        /// Resolves the program path and initialises the firewall helper before use. Any result
        /// code other than no error becomes an error text holding that code's name.
        /// </summary>
        private bool RemoveFirewallException(string filename, out string error)
        {
            error = "";
            try
            {
                filename = ReplaceVariables(filename);
                Moah.WinXPSP2FireWall firewall = new Moah.WinXPSP2FireWall();
                firewall.Initialize();
                Moah.WinXPSP2FireWall.FW_ERROR_CODE oError = firewall.RemoveApplication(filename);
                if (oError != Moah.WinXPSP2FireWall.FW_ERROR_CODE.FW_NOERROR)
                {
                    error = "RemoveFirewallException / P1 = " + filename + " / Error: " + oError.ToString();
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {
                error = "RemoveFirewallException / P1 = " + filename + " / Error: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Adds the resolved program path as an allowed application under a fixed display name.
        /// Failure codes and exceptions become error text, as in RemoveFirewallException.
        /// </summary>
        private bool AddFirewallException(string filename, out string error)
        {
            error = "";
            try
            {
                filename = ReplaceVariables(filename);
                Moah.WinXPSP2FireWall firewall = new Moah.WinXPSP2FireWall();
                firewall.Initialize();
                Moah.WinXPSP2FireWall.FW_ERROR_CODE oError = firewall.AddApplication(filename, "GalviTro 2008");
                if (oError != Moah.WinXPSP2FireWall.FW_ERROR_CODE.FW_NOERROR)
                {
                    error = "AddFirewallException / P1 = " + filename + " / Error: " + oError.ToString();
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {
                error = "AddFirewallException / P1 = " + filename + " / Error: " + ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Accepts only the exact strings 1.0, 1.1, 2.0, 3.0, 3.5, 4.0 Full and 4.5 Full. Any other
        /// text leaves success false and is reported as not found.
        /// </summary>
        private bool CheckFrameworkVersion(string version, out string error)
        {
            try
            {
                bool success = false;

                switch (version)
                {
                    case "1.0":
                        success = Solvovex.Software.FrameworkVersionDetection.IsInstalled(Solvovex.Software.FrameworkVersion.Fx10);
                        break;
                    case "1.1":
                        success = Solvovex.Software.FrameworkVersionDetection.IsInstalled(Solvovex.Software.FrameworkVersion.Fx11);
                        break;
                    case "2.0":
                        success = Solvovex.Software.FrameworkVersionDetection.IsInstalled(Solvovex.Software.FrameworkVersion.Fx20);
                        break;
                    case "3.0":
                        success = Solvovex.Software.FrameworkVersionDetection.IsInstalled(Solvovex.Software.FrameworkVersion.Fx30);
                        break;
                    case "3.5":
                        success = Solvovex.Software.FrameworkVersionDetection.IsInstalled(Solvovex.Software.FrameworkVersion.Fx35);
                        break;
                    case "4.0 Full":
                        // This case uses a separate detection routine instead of the version table
                        // used by the other cases.
                        success = Updater.FrameworkDetection.FrameworkDetection.Framework4FullInstalled();
                        break;
                    case "4.5 Full":
                        success = Solvovex.Software.FrameworkVersionDetection.IsInstalled(Solvovex.Software.FrameworkVersion.Fx45);
                        break;
                        
                }

                if (!success)
                {
                    error = "CheckFrameworkVersion / Version to check for: " + version + " / Not found.";
                }
                else
                {
                    // error is an out parameter that this method does not clear at the start, so
                    // it is set on both branches.
                    error = "";
                }

                return success;

            }
            catch (Exception ex)
            {
                error = "CheckFrameworkVersion / Version to check for: " + version + " / Error: " + ex.Message;
                return false;
            }
        }
        #endregion
    }
}
