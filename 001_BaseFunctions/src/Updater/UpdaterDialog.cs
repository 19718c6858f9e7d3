/*
 * Runs an update described by a settings file in the application folder, either through this
 * dialog or silently without it. The file is chosen by probing the service, client and server
 * variants in that order, and the first one found fixes the static programType that later steps
 * reuse. Its Commands section lists CLUpdateCommand entries keyed C0, C1 and so on, run in order
 * with progress shown in the dialog. After a successful service update the client and server
 * update files are copied to their update folders; errors go to a fixed log file.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using dorvono;
using dorvono.Settings;
using System.Threading;
using BaseFunctions;

namespace Updater
{
    public partial class UpdaterDialog : Form
    {
        /// <summary>
        /// Null when no update file or no matching description was found; the Load handler then
        /// closes the dialog unless SilentUpdate is set.
        /// </summary>
        string Description = null;
        /// <summary>
        /// Undefined means no update file has been detected yet; ReadDescription or ReadCommands
        /// replace it with the first variant whose file exists.
        /// </summary>
        public enum ProgramTypeEnum { Undefined, Service, Server, Client };
        /// <summary>
        /// Appended to by WriteToLog; FileMode.Append creates the file on first use.
        /// </summary>
        private static string m_LogFilePath = @"c:\GalviTroUpdateLog.txt";
        /// <summary>
        /// Static and shared by the dialog and StartSilentUpdate, so once set it decides which
        /// update file ReadCommands opens and whether the DAT files are copied on.
        /// </summary>
        private static ProgramTypeEnum programType = ProgramTypeEnum.Undefined;

        /// <summary>
        /// Set by the caller before the update runs: it turns move-after-reboot commands into plain
        /// copies, and in DoCommands it also skips reboot commands.
        /// </summary>
        public static bool NoCopyAfterReboot = false;
        /// <summary>
        /// Makes DoCommands skip message-box commands and the framework error box, and makes the
        /// dialog start the update from Load and close itself afterwards.
        /// </summary>
        public static bool SilentUpdate = false;
        /// <summary>
        /// Handed to CLUpdateCommand.ServerDirectory at the start of DoCommands.
        /// </summary>
        public static string DestinationFolder = null;
        public UpdaterDialog(string[] args)
        {
            InitializeComponent();

            // Registering btnCancel as CancelButton lets Escape close the dialog like a click on
            // Cancel.
            CancelButton = btnCancel;

            // Close and the progress group stay hidden until StartUpdate has run.
            btnClose.Visible = false;
            gpState.Visible = false;

            // Reading the description also sets programType as a side effect, which ReadCommands
            // relies on later.
            Description = ReadDescription();

            lblDescription.Text = Description;
            Text = Application.ProductName;
        }
        /// <summary>
        /// Lädt die Beschreibung wie die Anwendung durch den Update-Vorgang verändert wird
        /// </summary>
        /// <returns></returns>
        private string ReadDescription()
        {
            // Probes service, then client, then server; the first existing file is used and
            // recorded in programType, and null is returned if none exists, leaving programType
            // Undefined.
            string filepath = GetUpdateFilePath(UpdaterDialog.ProgramTypeEnum.Service);
            if (!File.Exists(filepath))
            {
                filepath = GetUpdateFilePath(UpdaterDialog.ProgramTypeEnum.Client);
                if (!File.Exists(filepath))
                {
                    filepath = GetUpdateFilePath(UpdaterDialog.ProgramTypeEnum.Server);
                    if (!File.Exists(filepath))
                    {
                        return null;
                    }
                    else
                    {
                        programType = UpdaterDialog.ProgramTypeEnum.Server;
                    }
                }
                else
                {
                    programType = UpdaterDialog.ProgramTypeEnum.Client;
                }
            }
            else
            {
                programType = UpdaterDialog.ProgramTypeEnum.Service;
            }

            Settings set = new Settings(filepath, false);
            //Get the name of the currently used UI Culture
            string con = Thread.CurrentThread.CurrentUICulture.Name;

            //First try to get a translated description for the whole culture name
            string desc = null;
            // Lookup falls back from the full culture name to its language part and then to
            // English. Example: with de-AT the keys tried are "de-AT", "de", then "en", and the
            // first non-null value wins.
            desc = set.ReadString("Description", con, null);

            if (desc != null) return desc;

            //Now try to get a translated description for only the first part of the culture name
            //(for example "de" wheras the complete name would be "de-DE"
            string[] splitTemp = con.Split('-');
            // For a culture name without '-' the split returns the whole name, so this repeats the
            // first lookup.
            desc = set.ReadString("Description", splitTemp[0], null);

            if (desc != null) return desc;

            //Finally try to get a default description
            desc = set.ReadString("Description", "en", null);

            if (desc != null) return desc;

            // Null also tells the Load handler to close the dialog when not running silently.
            return null;
        }
        /// <summary>
        /// Liest die Commands des Update-Vorgangs ein.
        /// </summary>
        /// <returns></returns>
        private static ArrayList ReadCommands()
        {
            string filepath = "";
            // When ReadDescription already ran, programType is reused and the file is opened
            // without another existence check; otherwise the same service, client, server probe
            // runs here.
            if (programType == ProgramTypeEnum.Undefined)
            {
                filepath = GetUpdateFilePath(UpdaterDialog.ProgramTypeEnum.Service);
                if (!File.Exists(filepath))
                {
                    filepath = GetUpdateFilePath(UpdaterDialog.ProgramTypeEnum.Client);
                    if (!File.Exists(filepath))
                    {
                        filepath = GetUpdateFilePath(UpdaterDialog.ProgramTypeEnum.Server);
                        if (!File.Exists(filepath))
                        {
                            // No update file: null makes both DoCommands variants return false
                            // straight away.
                            return null;
                        }
                        else
                        {
                            programType = UpdaterDialog.ProgramTypeEnum.Server;
                        }
                    }
                    else
                    {
                        programType = UpdaterDialog.ProgramTypeEnum.Client;
                    }
                }
                else
                {
                    programType = UpdaterDialog.ProgramTypeEnum.Service;
                }
            }
            else 
            {
                filepath = GetUpdateFilePath(programType);
            }
            
           
            Settings set = new Settings(filepath, false);
            ArrayList Commands = new ArrayList();

            int i = 0;
            string cmdString = "";
            // Reads keys C0, C1, ... until the first missing one; a gap ends the list, e.g. with
            // C0, C1 and C3 present only C0 and C1 are read.
            while (cmdString != null)
            {
                cmdString = set.ReadString("Commands", "C" + i.ToString(), null);
                if (cmdString != null)
                {
                    // Parsing is left to CLUpdateCommand.FromString; exceptions from it propagate
                    // out of ReadCommands.
                    CLUpdateCommand cmd = CLUpdateCommand.FromString(cmdString);
                    Commands.Add(cmd);
                }
                i++;
            }
            return Commands;
        }
        /// <summary>
        /// Liest den Updatepfad der aktuell installierten GalviTro Anwendung
        /// </summary>
        /// <returns></returns>
        private static string GetUpdateFilePath(ProgramTypeEnum type)
        {
            // Files live in the folder returned by CLBaseFunctions.GetAppPath; Undefined yields an
            // empty path.
            switch(type)
            {
                case ProgramTypeEnum.Client:
                    return CLBaseFunctions.GetAppPath() + "\\update_client.dat";
                case ProgramTypeEnum.Server:
                    return CLBaseFunctions.GetAppPath() + "\\update_server.dat";
                case ProgramTypeEnum.Service:
                    return CLBaseFunctions.GetAppPath() + "\\update.dat";
                default:
                    return "";
            }
        }
        //--------------
        // Update Funktionen
        //--------------
        /// <summary>
        /// Prüft ob ein Update des Service möglich ist.
        /// </summary>
        /// <returns></returns>
        private static bool ServiceUpdatePossible()
        {
            object WERT = null;
            HelperClasses.CLRegistry registry = new HelperClasses.CLRegistry();
            registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, 
                @"SOFTWARE\blue image\GalviTro2008 Service", "Path", out WERT);
            // The service counts as updatable when its Path value under HKEY_LOCAL_MACHINE exists
            // and is not blank after trimming.
            if (WERT == null || WERT.ToString().Trim() == "")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Prüft ob ein Update des Client möglich ist.
        /// </summary>
        /// <returns></returns>
        private static bool ClientUpdatePossible()
        {
            object WERT = null;
            HelperClasses.CLRegistry registry = new HelperClasses.CLRegistry();
            registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, 
                @"SOFTWARE\blue image\GalviTro2008 Client", "Path", out WERT);
            // Same test as ServiceUpdatePossible, against the client's registry key.
            if (WERT == null || WERT.ToString().Trim() == "")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Prüft ob ein Update des Servers möglich ist.
        /// </summary>
        /// <returns></returns>
        private static bool ServerUpdatePossible()
        {
            object WERT = null;
            HelperClasses.CLRegistry registry = new HelperClasses.CLRegistry();
            registry.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, 
                @"SOFTWARE\blue image\GalviTro2008 Server", "Path", out WERT);
            // Same test as ServiceUpdatePossible, against the server's registry key.
            if (WERT == null || WERT.ToString().Trim() == "")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Führt alle Update-Commands aus ohne dabei Fortschrittsanzeigen aufzurufen.
        /// </summary>
        /// <param name="Commands"></param>
        /// <returns></returns>
        private static bool DoCommandsSilent(ArrayList Commands)
        {
            // A null list means no update file was found and is reported as failure.
            if (Commands == null) return false;

            //Flag das angibt ob ein Neustart erfolgen muss.
            bool NeedsReboot = false;

            try
            {
                for (int i = 0; i < Commands.Count; i++)
                {
                    CLUpdateCommand cmd = Commands[i] as CLUpdateCommand;
                    if (cmd != null)
                    {
                        //Aktion ist keine Messagebox und es muß kein Neustart ausgelöst werden
                        if (cmd.CommandType != CLUpdateCommand.CommandTypeEnm.MessageBox &&
                            !(cmd.CommandType == CLUpdateCommand.CommandTypeEnm.Reboot && NeedsReboot))
                        {
                            //Wenn die Dateien zusammen mit Neustart nach dem Neustart verschoben werden können
                            //werden dies wiederum als kopierten-Befehl gewertet
                            if (cmd.CommandType == CLUpdateCommand.CommandTypeEnm.MoveAfterReboot && NoCopyAfterReboot)
                            {
                                // This overwrites CommandType on the command object itself, so the
                                // change stays if the same list is used again.
                                cmd.CommandType = CLUpdateCommand.CommandTypeEnm.Copy;
                            }

                            string error;
                            // A failed command is logged and the run continues; only a failed
                            // framework check stops the update with false.
                            if (!cmd.Execute(out error))
                            {
                                WriteToLog(error);
                                if (cmd.CommandType == CLUpdateCommand.CommandTypeEnm.CheckFrameworkVersion)
                                {
                                    return false;
                                }
                            }
                            // Set after the first reboot command whether or not it succeeded, so
                            // every later reboot command is skipped.
                            if (cmd.CommandType == CLUpdateCommand.CommandTypeEnm.Reboot)
                            {
                                NeedsReboot = true;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception is logged and ends the run with false, leaving the remaining
                // commands unexecuted.
                WriteToLog(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Führt alle Update-Commands aus
        /// </summary>
        /// <param name="Commands"></param>
        /// <returns></returns>
        private bool DoCommands(ArrayList Commands)
        {
            if (Commands == null) return false;

            //Flag das angibt ob ein Neustart erfolgen muss.
            bool NeedsReboot = false;

            try
            {
                // The bar gets one step per command, but skipped commands do not advance it: 10
                // commands with 2 message boxes in silent mode end at 8 of 10.
                progressBar1.Maximum = Commands.Count;
                progressBar1.Value = 0;
                
                //Einstellen des Zielverzeichnisses für die SERVER-Umgebung
                CLUpdateCommand.ServerDirectory = UpdaterDialog.DestinationFolder;

                for (int i = 0; i < Commands.Count; i++)
                {
                    CLUpdateCommand cmd = Commands[i] as CLUpdateCommand;
                    if (cmd != null)
                    {
                        //Bei Silent-Update die dialogboxen überspringen.
                        if (SilentUpdate && cmd.CommandType == CLUpdateCommand.CommandTypeEnm.MessageBox)
                        {
                            continue;
                        }

                        //Ein weiterer Neustart wird übersprungen, wenn bereits einer ausgelöst wurde.
                        if (cmd.CommandType == CLUpdateCommand.CommandTypeEnm.Reboot && NeedsReboot)
                        {
                            continue;
                        }
                        // Refresh repaints at once because this loop runs on the UI thread, which
                        // cannot paint on its own until the loop ends.
                        lblState.Text = cmd.State;
                        lblState.Refresh();

                        //Wenn die Dateien zusammen mit Neustart nach dem Neustart verschoben werden können
                        //werden dies wiederum als kopierten-Befehl gewertet
                        if (cmd.CommandType == CLUpdateCommand.CommandTypeEnm.MoveAfterReboot && NoCopyAfterReboot)
                        {
                            cmd.CommandType = CLUpdateCommand.CommandTypeEnm.Copy;
                        }
                        // With NoCopyAfterReboot set, reboot commands are skipped entirely and do
                        // not advance the progress bar.
                        if (cmd.CommandType == CLUpdateCommand.CommandTypeEnm.Reboot && NoCopyAfterReboot)
                        {
                            //Neustart wird übersprungen wenn Flag gesetzt ist
                            continue;
                        }

                        string error;
                        if (!cmd.Execute(out error))
                        {
                            WriteToLog(error);
                            // Only a failed framework check aborts; other failures are logged and
                            // the loop goes on to the next command.
                            if (cmd.CommandType == CLUpdateCommand.CommandTypeEnm.CheckFrameworkVersion)
                            {
                                if (!SilentUpdate)
                                {
                                    // Parameter1 of the failed command is inserted in place of
                                    // [x].
                                    MessageBox.Show("Die erforderliche .NET Framework-Version [x] wurde nicht gefunden. Das Update wird abgebrochen.".Replace("[x]", cmd.Parameter1),
                                        System.Windows.Forms.Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK,
                                        System.Windows.Forms.MessageBoxIcon.Error);
                                }

                                return false;
                            }
                        }
                        else
                        {
                            // Unlike DoCommandsSilent, NeedsReboot is only set when the reboot
                            // command succeeded, so after a failed reboot a later reboot command
                            // still runs.
                            if (cmd.CommandType == CLUpdateCommand.CommandTypeEnm.Reboot)
                            {
                                NeedsReboot = true;
                            }
                        }
                        // Capped at Maximum so the increment cannot leave the bar's range.
                        if (progressBar1.Value < progressBar1.Maximum) progressBar1.Value++;

                        progressBar1.Refresh();
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // Exceptions are shown in a message box and end the run with false.
                MessageBox.Show("DoCommands: " + e.Message);
                return false;
            }
        }

        private static void WriteToLog(string error)
        {
            try
            {
                // Each line is the current time, " - " and the message; a null message leaves only
                // the timestamp part.
                string str = DateTime.Now.ToString() + " - " + error;

                // Any failure here, e.g. no write access, is swallowed by the empty catch so
                // logging does not interrupt the update.
                FileStream fileStream = new FileStream(m_LogFilePath, FileMode.Append);
                StreamWriter streamWriter = new StreamWriter(fileStream);

                streamWriter.WriteLine(str);

                streamWriter.Flush();
                streamWriter.Close();

                fileStream.Close();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Startet den Updatevorgang ohne dabei Benutzereingaben unnötigerweise zu erwarten
        /// </summary>
        public static void StartSilentUpdate()
        {
            // Runs without the dialog; programType is still Undefined unless set earlier, so
            // ReadCommands probes for the update file itself. The DAT files are copied on only
            // after a fully successful service update.
            if (DoCommandsSilent(ReadCommands()))
            {
                if (programType == ProgramTypeEnum.Service)
                {
                    CopyDATFile(ProgramTypeEnum.Client);
                    CopyDATFile(ProgramTypeEnum.Server);
                }
            }
        }
        /// <summary>
        /// Startet den Update-Vorgang.
        /// </summary>
        private void StartUpdate()
        {
            // Buttons are disabled first so the update cannot be started twice while it runs on
            // the UI thread.
            btnCancel.Enabled = btnContinue.Enabled = false;
            lblState.Text = "";
            gpState.Visible = true;
            // ReadCommands reuses the programType found by ReadDescription in the constructor.
            ArrayList Commands = ReadCommands();

            if(DoCommands(Commands))
            {
                // Only a successful service update passes the client and server update files on.
                if (programType == ProgramTypeEnum.Service)
                {
                    CopyDATFile(ProgramTypeEnum.Client);
                    CopyDATFile(ProgramTypeEnum.Server);
                }
            }
            gpState.Visible = false;
            // Whatever the outcome, the dialog then offers only Close; in silent mode it closes
            // itself.
            btnCancel.Visible = btnContinue.Visible = false;
            btnClose.Visible = true;
            if (SilentUpdate) Close();
        }
        /// <summary>
        /// Kopiert die DAT-Datei in die Update-Verzeichnisse für Client bzw. Server
        /// </summary>
        /// <param name="type"></param>
        private static void CopyDATFile(ProgramTypeEnum type)
        {
            try
            {
                string filepath;
                string fileDestination;
                switch (type)
                {
                    case ProgramTypeEnum.Server:
                        filepath = GetUpdateFilePath(ProgramTypeEnum.Server);
                        // The target folder comes from the [SERVERUPDATE] placeholder resolved by
                        // CLUpdateCommand.ReplaceVariables, keeping the source file name; an
                        // existing file is overwritten.
                        fileDestination = CLUpdateCommand.ReplaceVariables(@"[SERVERUPDATE]\" + Path.GetFileName(filepath));
                        File.Copy(filepath,fileDestination,true);
                        break;
                    case ProgramTypeEnum.Client:
                        filepath = GetUpdateFilePath(ProgramTypeEnum.Client);
                        // Same as the server case, using the [CLIENTUPDATE] placeholder.
                        fileDestination = CLUpdateCommand.ReplaceVariables(@"[CLIENTUPDATE]\" + Path.GetFileName(filepath));
                        File.Copy(filepath, fileDestination,true);
                        break;
                }
            }
            catch (Exception e)
            {
                // Copy errors, such as a missing source file, are logged and not passed on.
                WriteToLog("CopyDATFile: " + e.Message);
            }
        }
        //-------------
        // Event-Handler
        //-------------
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void UpdaterDialog_Load(object sender,EventArgs e)
        {
            // Load runs before the form is first shown, so a silent update starts right away and
            // StartUpdate then closes the form.
            if (SilentUpdate)
            {
                StartUpdate();
            }
            else if (Description == null)
            {
                // With no update file or description the dialog closes without offering an update.
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnContinue_Click(object sender, EventArgs e)
        {
            StartUpdate();
        }
    }
}
