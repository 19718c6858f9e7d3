using System;
using System.Collections;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Text;
using Cryptography;
using BaseFunctions;

using Logwriter;

namespace ClientConfiguration
{
	/// <summary>
	/// CLClientSettings - Client Settings
	/// 
	/// Saves all configuration settings for the client
	/// done as a standard Instance
	/// 
	/// -Save()	- store all Settings to File
	/// -Load()	- read settings from file
	/// </summary>
	/// 
	public sealed class CLClientSettings
	{
		
		#region Enums
        /// <summary>
        /// Combo
        /// </summary>
        public enum WebsiteCalculationEnum
        {
            Undefine,
            NoWebsites,
            AllWebsite,
            Only
        }
         
        /// <summary>
        /// Combo
        /// </summary>
        public enum AmountTimeDisplayEnum
        {
            Undefine,
            AmountAndTime,
            Time,
            Amount,
            Nothing
        }

        /// <summary>
        /// Combo
        /// </summary>
        public enum CoinAcceptorConnectionTypeEnum
        {
            Undefine,
            MDB,
            LPT,
            CCTalk,
            Impuls_Seriell
        }

        /// <summary>
        /// Combo
        /// </summary>
        public enum LptPortEnum
		{
			LPT1 = 1,
			LPT2 = 2,
			LPT3 = 3,
		}

		/// <summary>
		/// Combo
		/// </summary>
		public enum ComPortEnum
		{
            COM1 = 1,
            COM2 = 2,
            COM3 = 3,
            COM4 = 4,
            COM5 = 5,
            COM6 = 6,
            COM7 = 7,
            COM8 = 8,
            COM9 = 9,
            COM10 = 10,
            COM11 = 11,
            COM12 = 12,
            COM13 = 13,
            COM14 = 14,
            COM15 = 15,
            COM16 = 16,
            COM17 = 17,
            COM18 = 18,
            COM19 = 19,
            COM20 = 20
        }
        #endregion

        #region Properties
        /// <summary>
        /// PrinterStruct
        /// 
        /// Struct to save printer privileges for user
        /// 
        /// Saves Name of Printer and Flag for allowing
        /// </summary>
        /// 
        public struct PrinterStruct
		{
			public string Name;
			public bool available;
		}
        #endregion

        #region Values
        /// <summary>
        /// Lock object for Singeleton
        /// </summary>
        private static readonly object padlock = new object();
        /// <summary>
        /// Singeleton Object
        /// </summary>
        private static CLClientSettings instance = null;

        /// <summary>
        /// file for common settings
        /// </summary>
        private string settingFile = CLBaseFunctions.GetAppPath() + @"\config_all.dat";
        /// <summary>
        /// file for settings of a special user
        /// </summary>
        private string userSettingFile;

        /// <summary>
        /// use broadcast
        /// </summary>
        private bool m_UseBroadCast;
		/// <summary>
		/// Start Windows with Desktop
		/// </summary>
		private bool m_IsStartWindowsAutomatically;
        /// <summary>
        /// shutdown PC if client crashed
        /// </summary>
        private bool m_IsByClientEndPCnewStart;
        /// <summary>
        /// for Active Coin Acceptor
        /// </summary>
        private bool m_IsMZPaktive;
        /// <summary>
        /// Coin Acceptor connection type
        /// </summary>
        private int m_MZPConnection = 1;
        /// <summary>
        /// Coin Acceptor port
        /// </summary>
        private int m_MZPPort = 1;

        /// <summary>
        /// Server address
        /// </summary>
        private string m_Server = "";
        /// <summary>
        /// Windows user
        /// </summary>
        private string m_WinUser = "";
        /// <summary>
        /// Password
        /// </summary>
        private string m_Password = "";
        /// <summary>
        /// Lock screen file
        /// </summary>
        private string m_LockScreenFile = "";
        /// <summary>
        /// Break screen file
        /// </summary>
        private string m_BreakScreenFile = "";
        /// <summary>
        /// Reserve screen file
        /// </summary>
        private string m_ReserveScreenFile = "";
        /// <summary>
        /// Busy screen file
        /// </summary>
        private string m_BusyScreenFile = "";
        /// <summary>
        /// List of directories to delete
        /// </summary>
        private ArrayList m_DirectoryDeleteList = new ArrayList();

		/// <summary>
		/// Coinchannel 0
		/// </summary>
		private double m_CoinValue0;
		/// <summary>
		/// Coinchannel 1
		/// </summary>
		private double m_CoinValue1;
		/// <summary>
		/// Coinchannel 2
		/// </summary>
		private double m_CoinValue2;
		/// <summary>
		/// Coinchannel 3
		/// </summary>
		private double m_CoinValue3;
		/// <summary>
		/// Coinchannel 4
		/// </summary>
		private double m_CoinValue4;
		/// <summary>
		/// Coinchannel 5
		/// </summary>
		private double m_CoinValue5;
		/// <summary>
		/// Coinchannel 6
		/// </summary>
		private double m_CoinValue6;
		/// <summary>
		/// Coinchannel 7
		/// </summary>
		private double m_CoinValue7;
		/// <summary>
		/// Coinchannel 8
		/// </summary>
		private double m_CoinValue8;
		/// <summary>
		/// Coinchannel 9
		/// </summary>
		private double m_CoinValue9;
		/// <summary>
		/// Coinchannel 10
		/// </summary>
		private double m_CoinValue10;
		/// <summary>
		/// Coinchannel 11
		/// </summary>
		private double m_CoinValue11;
		/// <summary>
		/// Coinchannel 12
		/// </summary>
		private double m_CoinValue12;
		/// <summary>
		/// Coinchannel 13
		/// </summary>
		private double m_CoinValue13;
		/// <summary>
		/// Coinchannel 14
		/// </summary>
		private double m_CoinValue14;
		/// <summary>
		/// Coinchannel 15
		/// </summary>
		private double m_CoinValue15;
		/// <summary>
		/// Allowed Coinchannel 0 - Activated
		/// </summary>
		private bool m_CoinAllowed0;
		/// <summary>
		/// Allowed Coinchannel 1 - Activated
		/// </summary>
		private bool m_CoinAllowed1;
		/// <summary>
		/// Allowed Coinchannel 2 - Activated
		/// </summary>
		private bool m_CoinAllowed2;
		/// <summary>
		/// Allowed Coinchannel 3 - Activated
		/// </summary>
		private bool m_CoinAllowed3;
		/// <summary>
		/// Allowed Coinchannel 4 - Activated
		/// </summary>
		private bool m_CoinAllowed4;
		/// <summary>
		/// Allowed Coinchannel 5 - Activated
		/// </summary>
		private bool m_CoinAllowed5;
		/// <summary>
		/// Allowed Coinchannel 6 - Activated
		/// </summary>
		private bool m_CoinAllowed6;
		/// <summary>
		/// Allowed Coinchannel 7 - Activated
		/// </summary>
		private bool m_CoinAllowed7;
		/// <summary>
		/// Allowed Coinchannel 8 - Activated
		/// </summary>
		private bool m_CoinAllowed8;
		/// <summary>
		/// Allowed Coinchannel 9 - Activated
		/// </summary>
		private bool m_CoinAllowed9;
		/// <summary>
		/// Allowed Coinchannel 10 - Activated
		/// </summary>
		private bool m_CoinAllowed10;
		/// <summary>
		/// Allowed Coinchannel 11 - Activated
		/// </summary>
		private bool m_CoinAllowed11;
		/// <summary>
		/// Allowed Coinchannel 12 - Activated
		/// </summary>
		private bool m_CoinAllowed12;
		/// <summary>
		/// Allowed Coinchannel 13 - Activated
		/// </summary>
		private bool m_CoinAllowed13;
		/// <summary>
		/// Allowed Coinchannel 14 - Activated
		/// </summary>
		private bool m_CoinAllowed14;
		/// <summary>
		/// Allowed Coinchannel 15 - Activated
		/// </summary>
		private bool m_CoinAllowed15;
		/// <summary>
		/// Flag for Note-Acceptor Active / Inactive
		/// </summary>
		private bool m_IsNotesActivated;
        /// <summary>
        /// NoteACceptor Port
        /// </summary>
        private int m_NotesPort;
        /// <summary>
		/// Note 0 Value
		/// </summary>
		private double m_NoteValue0;
		/// <summary>
		/// Note 1 Value
		/// </summary>
		private double m_NoteValue1;
		/// <summary>
		/// Note 2 Value
		/// </summary>
		private double m_NoteValue2;
		/// <summary>
		/// Note 3 Value
		/// </summary>
		private double m_NoteValue3;
		/// <summary>
		/// Note 4 Value
		/// </summary>
		private double m_NoteValue4;
		/// <summary>
		/// Note 5 Value
		/// </summary>
		private double m_NoteValue5;
		/// <summary>
		/// Note 6 Value
		/// </summary>
		private double m_NoteValue6;
		/// <summary>
		/// Note 7 Value
		/// </summary>
		private double m_NoteValue7;
		/// <summary>
		/// Note 8 Value
		/// </summary>
		private double m_NoteValue8;
		/// <summary>
		/// Note 9 Value
		/// </summary>
		private double m_NoteValue9;
		/// <summary>
		/// Note 10 Value
		/// </summary>
		private double m_NoteValue10;
		/// <summary>
		/// Note 11 Value
		/// </summary>
		private double m_NoteValue11;
		/// <summary>
		/// Note 12 Value
		/// </summary>
		private double m_NoteValue12;
		/// <summary>
		/// Note 13 Value
		/// </summary>
		private double m_NoteValue13;
		/// <summary>
		/// Note 14 Value
		/// </summary>
		private double m_NoteValue14;
		/// <summary>
		/// Note 15 Value
		/// </summary>
		private double m_NoteValue15;
		/// <summary>
		/// Flag for Note 0 Allowed
		/// </summary>
		private bool m_NoteAllowed0;
		/// <summary>
		/// Flag for Note 1 Allowed
		/// </summary>
		private bool m_NoteAllowed1;
		/// <summary>
		/// Flag for Note 2 Allowed
		/// </summary>
		private bool m_NoteAllowed2;
		/// <summary>
		/// Flag for Note 3 Allowed
		/// </summary>
		private bool m_NoteAllowed3;
		/// <summary>
		/// Flag for Note 4 Allowed
		/// </summary>
		private bool m_NoteAllowed4;
		/// <summary>
		/// Flag for Note 5 Allowed
		/// </summary>
		private bool m_NoteAllowed5;
		/// <summary>
		/// Flag for Note 6 Allowed
		/// </summary>
		private bool m_NoteAllowed6;
		/// <summary>
		/// Flag for Note 7 Allowed
		/// </summary>
		private bool m_NoteAllowed7;
		/// <summary>
		/// Flag for Note 8 Allowed
		/// </summary>
		private bool m_NoteAllowed8;
		/// <summary>
		/// Flag for Note 9 Allowed
		/// </summary>
		private bool m_NoteAllowed9;
		/// <summary>
		/// Flag for Note 10 Allowed
		/// </summary>
		private bool m_NoteAllowed10;
		/// <summary>
		/// Flag for Note 11 Allowed
		/// </summary>
		private bool m_NoteAllowed11;
		/// <summary>
		/// Flag for Note 12 Allowed
		/// </summary>
		private bool m_NoteAllowed12;
		/// <summary>
		/// Flag for Note 13 Allowed
		/// </summary>
		private bool m_NoteAllowed13;
		/// <summary>
		/// Flag for Note 14 Allowed
		/// </summary>
		private bool m_NoteAllowed14;
		/// <summary>
		/// Flag for Note 15 Allowed
		/// </summary>
		private bool m_NoteAllowed15;
		/// <summary>
		/// PIN
		/// </summary>
		private string m_Pin ="";
        /// <summary>
        /// number of printers
        /// </summary>
        private int m_PrinterCount;
        /// <summary>
        /// Printer List with Name and Availability
        /// </summary>
        private ArrayList m_PrinterList = new ArrayList();

		/// <summary>
		/// flag for freeing by login
		/// </summary>
		private bool m_IsParamsByProgramstartFreeing;
        /// <summary>
		/// flag for blockung by logout
		/// </summary>
		private bool m_IsParamsByProgramstartBlock;
        /// <summary>
		/// flag for break by break
		/// </summary>
		private bool m_IsParamsByProgramstartBreak;
        /// <summary>
		/// flag for service by break
		/// </summary>
		private bool m_IsParamsByProgramstartService;
        /// <summary>
		/// Program by login
		/// </summary>
		private string m_ProgramstartByUnlock="";
        /// <summary>
		/// Program by logout
		/// </summary>
		private string m_ProgramstartByBlock="";
        /// <summary>
		/// Program by break
		/// </summary>
		private string m_ProgramstartByBreak="";
        /// <summary>
		/// Program by service
		/// </summary>
		private string m_ProgramstartByService="";
		/// <summary>
		/// flag for waiting for freeing program by login
		/// </summary>
		private bool m_IsWaitForProgramEndFreeing;
        /// <summary>
		/// flag for waiting for blocking program by logout
		/// </summary>
		private bool m_IsWaitForProgramEndBlock;
        /// <summary>
		/// flag for waiting for break program by logout
		/// </summary>
		private bool m_IsWaitForProgramEndBreak;
        /// <summary>
		/// flag for waiting for service program by logout
		/// </summary>
		private bool m_IsWaitForProgramEndService;
		/// <summary>
		/// flag for starting program unlock with system privileges
		/// </summary>
		private bool m_IsStartProgramByFreeingWithSystemPrivileges;
        /// <summary>
		/// flag for starting program block with system privileges
		/// </summary>
		private bool m_IsStartProgramByBlockWithSystemPrivileges;
        /// <summary>
		/// flag for starting program break with system privileges
		/// </summary>
		private bool m_IsStartProgramByBreakWithSystemPrivileges;
        /// <summary>
		/// flag for starting program service with system privileges
		/// </summary>
		private bool m_IsStartProgramByServiceWithSystemPrivileges;

        /// <summary>
		/// PCShutdown
		/// </summary>
		private bool m_IsPCShutdown;
        /// <summary>
		/// PCNewStart
		/// </summary>
		private bool m_IsPCnewStart;
        /// <summary>
		/// seconds for warning before PCshutdown
		/// </summary>
		private int m_SecForPCShutdown;

		/// <summary>
		/// sound file of warning before shutdown
		/// </summary>
		private string m_SoundFileWarning="";
        /// <summary>
        /// sound file for last minute warning
        /// </summary>
        private string m_SoundFileLastMin = "";

        /// <summary>
		/// flag for warning over Merlin
		/// </summary>
		private bool m_IsWarningOverMerlin;

		/// <summary>
		/// Selected Language
		/// </summary>
		private string m_SelectedlanguageID = "";

		/// <summary>
		/// IsThinClient
		/// </summary>
		private bool m_IsThinClient;

		/// <summary>
		/// ConfigForUserName - load special configuration on windows login
		/// </summary>
		private string m_ConfigForUserName;

		/// <summary>
		/// don't start client if special config is loaded
		/// </summary>
		private bool m_DoNotStartClientForCurrentUser = false;

		/// <summary>
		/// Flag to signal that special config is loaded
		/// </summary>
		private bool m_ConfigLoadedForSpecialUser = false;

		/// <summary>
		/// VoIP Variables
		/// </summary>
		private string m_VoIPSoundDeviceSpeakers = "";
		/// <summary>
		/// VoIP Variables
		/// </summary>
		private string m_VoIPSoundDeviceMic = "";

		/// <summary>
		/// Start Windows Explorer after Client has started
		/// </summary>
		private bool m_StartWindowsExplorerAfterStartup;

		/// <summary>
		/// Standard User for exit - security feature - at least this user will remain logged in if client is closed
		/// </summary>
		private string m_StandardUserForExit;


		/// <summary>
		/// Coinchannel for forcing immediately shuttdown
		/// </summary>
		private string m_CoinChannelForShutdown = "-";

        #endregion 
        #region Constructor
        /// <summary>
        /// Private Constructor
        /// </summary>
        private CLClientSettings()
		{
		}
        #endregion 
        #region Methods
        #region Static Methods

        /// <summary>
        /// GetInstance Method
        /// 
        /// gets Singleten Object from Client Settings
        /// 
        /// loads stored Settings in Singleton-Object
        /// 
        /// </summary>
        /// <returns>CLClientSettings - Singleton-Object</returns>
        public static CLClientSettings GetInstance()
		{
			lock (padlock)
			{
				if (instance == null)
				{
					instance = new CLClientSettings();
					instance.Load();
				}
				return instance;
			}
		}

		#endregion
		#region Methods - Save & Load

		/// <summary>
		/// Saves Actual Settings to xml-file config_all.dat
		/// </summary>
		/// <returns>bool: success</returns>
		public bool Save()
		{
			lock (padlock)
			{

				CLRegistry reg1 = new CLRegistry();

				try
				{
					System.IO.File.Delete(settingFile);
					XMLFileIO xmlfile = new XMLFileIO(settingFile);
				  
					xmlfile.WriteBool("Miscellaneous","IsThinClient", IsThinClient);
                    xmlfile.WriteString("Language", "SelectedlanguageID", SelectedlanguageID);

                    xmlfile.Flush();

					// Write Config for this username
					//##########################################################
					if (ConfigForUserName != null && ConfigForUserName != "")
					{
						userSettingFile = CLBaseFunctions.GetAppPath() + @"\config_" + 
							ConfigForUserName + ".dat";
						System.IO.File.Delete(userSettingFile);
						xmlfile = new XMLFileIO(userSettingFile);
					}
						

					xmlfile.WriteString("Common", "Server", Server);
					xmlfile.WriteBool("Common", "UseBroadCast", UseBroadCast);
					
										
					string encryptPassword = this.encryptPassword();
					xmlfile.WriteString("Common", "Password", encryptPassword);
					try
					{
						reg1.WriteRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Compatibility",
							"FOGDPA", encryptPassword);
					}
					catch
					{
					}
		

					xmlfile.WriteString("LockScreen", "LockScreenFile", LockScreenFile);
					xmlfile.WriteString("LockScreen", "BreakScreenFile", BreakScreenFile);
					xmlfile.WriteString("LockScreen", "ReserveScreenFile", ReserveScreenFile);
                    xmlfile.WriteString("LockScreen", "BusyScreenFile", BusyScreenFile);

					System.Text.StringBuilder MyStringBuilderDirList = new System.Text.StringBuilder();
					string DirList = "";
					MyStringBuilderDirList.Remove(0, MyStringBuilderDirList.Length);

					foreach (string dir in DirectoryDeleteList)
					{
						MyStringBuilderDirList.Append(dir + "|");
					}
					if (MyStringBuilderDirList.Length > 0)
						DirList = MyStringBuilderDirList.ToString().Substring(0, MyStringBuilderDirList.Length - 1);
					xmlfile.WriteString("Policy", "DirectoryDelete", DirList);

					xmlfile.WriteBool("Policy", "ShutdownPCIfClientCrashed", 
						this.ShutdownPCIfClientCrashed);

					
					xmlfile.WriteInt("Printer", "PrinterCount", PrinterCount);

                    string Printer = "";
                    string PrinterString = "";
					PrinterStruct printerStruct;
					for(int i=0;i<PrinterList.Count;i++)
					{
						printerStruct= (PrinterStruct)PrinterList[i];
						Printer = "Printer"+i.ToString();

						PrinterString = printerStruct.Name+"|"+printerStruct.available.ToString();


						xmlfile.WriteString("Printer",Printer ,PrinterString );
					}

					xmlfile.WriteString("Program", "ProgramstartByUnlock", ProgramstartByUnlock);
					xmlfile.WriteString("Program", "ProgramstartByBlock", ProgramstartByLock);
					xmlfile.WriteString("Program", "ProgramstartByBreak", ProgramstartByPause);
					xmlfile.WriteString("Program", "ProgramstartByService", ProgramstartByMaintenance);

					xmlfile.WriteBool("Program", "ParamsByProgramstartFreeing", IsParamsByProgramstartUnlock);
                    xmlfile.WriteBool("Program", "ParamsByProgramstartBlock", IsParamsByProgramstartLock);
                    xmlfile.WriteBool("Program", "ParamsByProgramstartBreak", IsParamsByProgramstartPause);
                    xmlfile.WriteBool("Program", "ParamsByProgramstartService", IsParamsByProgramstartMaintenance);
					
					xmlfile.WriteBool("Program", "WaitForProgramEndFreeing", IsWaitForProgramEndUnlock);
                    xmlfile.WriteBool("Program", "WaitForProgramEndBlock", IsWaitForProgramEndLock);
                    xmlfile.WriteBool("Program", "WaitForProgramEndBreak", IsWaitForProgramEndPause);
                    xmlfile.WriteBool("Program", "WaitForProgramEndService", IsWaitForProgramEndMaintenance);

					xmlfile.WriteBool("Program", "StartProgramByFreeWithSystemPrivileges", 
						IsStartProgramByFreeingWithSystemPrivileges);
					xmlfile.WriteBool("Program", "StartProgramByBlockWithSystemPrivileges", 
                        IsStartProgramByBlockWithSystemPrivileges);
					xmlfile.WriteBool("Program", "StartProgramByBreakWithSystemPrivileges", 
                        IsStartProgramByBreakWithSystemPrivileges);
					xmlfile.WriteBool("Program", "StartProgramByServiceWithSystemPrivileges", 
                        IsStartProgramByServiceWithSystemPrivileges);



					xmlfile.WriteBool("Miscellaneous", "PCShutdown", IsPCShutdown);
					xmlfile.WriteBool("Miscellaneous", "PCNewStart", IsPCnewStart);
					xmlfile.WriteInt("Miscellaneous", "WarningSec", SecForPCShutdown);

					xmlfile.WriteString("Miscellaneous", "SoundFileWarning", SoundFileNameCreditOrOpeningTimeEndWarning);
                    xmlfile.WriteString("Miscellaneous", "SoundFileLastMin", SoundFileLastMinuteWarning);

					xmlfile.WriteBool("Miscellaneous", "WarningOverMerlin", IsWarningOverMerlin);
					xmlfile.WriteString("Miscellaneous", "VoIPSoundDeviceMic", VoIPSoundDeviceMic);
					xmlfile.WriteString("Miscellaneous", "VoIPSoundDeviceSpeakers", VoIPSoundDeviceSpeakers);

					xmlfile.WriteBool("CoinAcceptor", "Activated", isCoinAcceptorActivated);
					xmlfile.WriteInt("CoinAcceptor", "Connection", CoinAcceptorConnectionType);
					xmlfile.WriteInt("CoinAcceptor", "Port", CoinAcceptorPort);

					xmlfile.WriteDouble("CoinAcceptor", "Coin0_Value", CoinValue0);
					xmlfile.WriteDouble("CoinAcceptor", "Coin1_Value", CoinValue1);
					xmlfile.WriteDouble("CoinAcceptor", "Coin2_Value", CoinValue2);
					xmlfile.WriteDouble("CoinAcceptor", "Coin3_Value", CoinValue3);
					xmlfile.WriteDouble("CoinAcceptor", "Coin4_Value", CoinValue4);
					xmlfile.WriteDouble("CoinAcceptor", "Coin5_Value", CoinValue5);
					xmlfile.WriteDouble("CoinAcceptor", "Coin6_Value", CoinValue6);
					xmlfile.WriteDouble("CoinAcceptor", "Coin7_Value", CoinValue7);
					xmlfile.WriteDouble("CoinAcceptor", "Coin8_Value", CoinValue8);
					xmlfile.WriteDouble("CoinAcceptor", "Coin9_Value", CoinValue9);
					xmlfile.WriteDouble("CoinAcceptor", "Coin10_Value", CoinValue10);
					xmlfile.WriteDouble("CoinAcceptor", "Coin11_Value", CoinValue11);
					xmlfile.WriteDouble("CoinAcceptor", "Coin12_Value", CoinValue12);
					xmlfile.WriteDouble("CoinAcceptor", "Coin13_Value", CoinValue13);
					xmlfile.WriteDouble("CoinAcceptor", "Coin14_Value", CoinValue14);
					xmlfile.WriteDouble("CoinAcceptor", "Coin15_Value", CoinValue15);

					xmlfile.WriteBool("CoinAcceptor", "Coin0_Allowed", CoinAllowed0);
					xmlfile.WriteBool("CoinAcceptor", "Coin1_Allowed", CoinAllowed1);
					xmlfile.WriteBool("CoinAcceptor", "Coin2_Allowed", CoinAllowed2);
					xmlfile.WriteBool("CoinAcceptor", "Coin3_Allowed", CoinAllowed3);
					xmlfile.WriteBool("CoinAcceptor", "Coin4_Allowed", CoinAllowed4);
					xmlfile.WriteBool("CoinAcceptor", "Coin5_Allowed", CoinAllowed5);
					xmlfile.WriteBool("CoinAcceptor", "Coin6_Allowed", CoinAllowed6);
					xmlfile.WriteBool("CoinAcceptor", "Coin7_Allowed", CoinAllowed7);
					xmlfile.WriteBool("CoinAcceptor", "Coin8_Allowed", CoinAllowed8);
					xmlfile.WriteBool("CoinAcceptor", "Coin9_Allowed", CoinAllowed9);
					xmlfile.WriteBool("CoinAcceptor", "Coin10_Allowed", CoinAllowed10);
					xmlfile.WriteBool("CoinAcceptor", "Coin11_Allowed", CoinAllowed11);
					xmlfile.WriteBool("CoinAcceptor", "Coin12_Allowed", CoinAllowed12);
					xmlfile.WriteBool("CoinAcceptor", "Coin13_Allowed", CoinAllowed13);
					xmlfile.WriteBool("CoinAcceptor", "Coin14_Allowed", CoinAllowed14);
					xmlfile.WriteBool("CoinAcceptor", "Coin15_Allowed", CoinAllowed15);

					xmlfile.WriteBool("Notes", "Activated", IsNotesActivated);
					xmlfile.WriteInt("Notes", "Port", NotesPort);

					xmlfile.WriteDouble("Notes", "Note0_Value", NoteValue0);
					xmlfile.WriteDouble("Notes", "Note1_Value", NoteValue1);
					xmlfile.WriteDouble("Notes", "Note2_Value", NoteValue2);
					xmlfile.WriteDouble("Notes", "Note3_Value", NoteValue3);
					xmlfile.WriteDouble("Notes", "Note4_Value", NoteValue4);
					xmlfile.WriteDouble("Notes", "Note5_Value", NoteValue5);
					xmlfile.WriteDouble("Notes", "Note6_Value", NoteValue6);
					xmlfile.WriteDouble("Notes", "Note7_Value", NoteValue7);
					xmlfile.WriteDouble("Notes", "Note8_Value", NoteValue8);
					xmlfile.WriteDouble("Notes", "Note9_Value", NoteValue9);
					xmlfile.WriteDouble("Notes", "Note10_Value", NoteValue10);
					xmlfile.WriteDouble("Notes", "Note11_Value", NoteValue11);
					xmlfile.WriteDouble("Notes", "Note12_Value", NoteValue12);
					xmlfile.WriteDouble("Notes", "Note13_Value", NoteValue13);
					xmlfile.WriteDouble("Notes", "Note14_Value", NoteValue14);
					xmlfile.WriteDouble("Notes", "Note15_Value", NoteValue15);

					xmlfile.WriteBool("Notes", "Note0_Allowed", NoteAllowed0);
					xmlfile.WriteBool("Notes", "Note1_Allowed", NoteAllowed1);
					xmlfile.WriteBool("Notes", "Note2_Allowed", NoteAllowed2);
					xmlfile.WriteBool("Notes", "Note3_Allowed", NoteAllowed3);
					xmlfile.WriteBool("Notes", "Note4_Allowed", NoteAllowed4);
					xmlfile.WriteBool("Notes", "Note5_Allowed", NoteAllowed5);
					xmlfile.WriteBool("Notes", "Note6_Allowed", NoteAllowed6);
					xmlfile.WriteBool("Notes", "Note7_Allowed", NoteAllowed7);
					xmlfile.WriteBool("Notes", "Note8_Allowed", NoteAllowed8);
					xmlfile.WriteBool("Notes", "Note9_Allowed", NoteAllowed9);
					xmlfile.WriteBool("Notes", "Note10_Allowed", NoteAllowed10);
					xmlfile.WriteBool("Notes", "Note11_Allowed", NoteAllowed11);
					xmlfile.WriteBool("Notes", "Note12_Allowed", NoteAllowed12);
					xmlfile.WriteBool("Notes", "Note13_Allowed", NoteAllowed13);
					xmlfile.WriteBool("Notes", "Note14_Allowed", NoteAllowed14);
					xmlfile.WriteBool("Notes", "Note15_Allowed", NoteAllowed15);

					xmlfile.WriteString("Notes", "PIN", encryptPin());

					xmlfile.WriteBool("Program", "DoNotStartClientForCurrentUser", DoNotStartClientForCurrentUser);
					xmlfile.WriteBool("Program", "StartWindowsExplorerAfterStartup", StartWindowsExplorerAfterStartup);
					xmlfile.WriteString("Program", "StandardUserForExit", StandardUserForExit);
					xmlfile.WriteString("Program", "CoinChannelForShutdown", CoinChannelForShutdown);

					xmlfile.WriteBool("FingerPrint", "Activated", this.FingerprintActivated);

					xmlfile.Save();
					return true;
				}
				catch (Exception ex1)
				{

                    CLLogwriter.getInstance().WriteLog(ex1.Message, "CLClientSettings.Save", CLLogwriter.LogFileType.PrintPreviewLog);
                    return false;
				}
				
			}
		}

		/// <summary>
		/// Load it
		/// </summary>
		/// <returns>bool: success</returns>
		public bool Load()
		{
			lock (padlock)
			{


				CLRegistry reg1 = new CLRegistry();
				

				try
				{
                    XMLFileIO xmlfile = new XMLFileIO(CLClientSettings.instance.settingFile);


					CLClientSettings.instance.IsThinClient = xmlfile.ReadBool("Miscellaneous", "IsThinClient", false);
                    CLClientSettings.instance.SelectedlanguageID = xmlfile.ReadString("Language", "SelectedlanguageID", ""); 
					
					// Load user settings from different file
					//##########################################################
					if (ConfigForUserName != null && ConfigForUserName !="")
					{
						userSettingFile = CLBaseFunctions.GetAppPath() + @"\config_" + ConfigForUserName + ".dat";
						if (System.IO.File.Exists(userSettingFile))
						{
							this.ConfigLoadedForSpecialUser = true;

							xmlfile = new XMLFileIO(userSettingFile);
						}

					}

					CLClientSettings.instance.Server = xmlfile.ReadString("Common", "Server", "");
					CLClientSettings.instance.UseBroadCast = xmlfile.ReadBool("Common", "UseBroadCast", true);
					object Ergebnis = null;
					bool encrypted = false;
					reg1.ReadRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Compatibility",
						"FOGDPA",out Ergebnis);

					if (Ergebnis == null || Ergebnis.ToString() == "")
					{
						Ergebnis = xmlfile.ReadString("Common", "Password", "");
					}
					else
					{
						if (xmlfile.ReadString("Common", "Password", "") == "")
							encrypted = true;
					}
					CLClientSettings.instance.Password = decryptPassword(Ergebnis.ToString());

					
					CLClientSettings.instance.LockScreenFile = xmlfile.ReadString("LockScreen", "LockScreenFile", "");

                    CLLogwriter.getInstance().WriteLog("Reading LockscreenFile:" + CLClientSettings.instance.LockScreenFile, "Load", CLLogwriter.LogFileType.ClientDebugLog);

					CLClientSettings.instance.BreakScreenFile = xmlfile.ReadString("LockScreen", "BreakScreenFile", "");
					CLClientSettings.instance.ReserveScreenFile = xmlfile.ReadString("LockScreen", "ReserveScreenFile", "");
					CLClientSettings.instance.BusyScreenFile = xmlfile.ReadString("LockScreen", "BusyScreenFile", ""); 
					
					string DirList = xmlfile.ReadString("Policy", "DirectoryDelete", "");

					if (DirList.Length > 0)
					{
						string[] Dirs = null;
						if (DirList.Length > 0)
						{
							Dirs = 
								DirList.Split('|');
						}
						if(instance.DirectoryDeleteList!=null)
							instance.DirectoryDeleteList.Clear();
						foreach(string dir in Dirs)
							instance.AddDirectoryDeleteList(dir);
					}
					CLClientSettings.instance.ShutdownPCIfClientCrashed = 
						xmlfile.ReadBool("Policy", "ShutdownPCIfClientCrashed", false);
					//Printers
					//####################
					{
						PrinterCount = xmlfile.ReadInt("Printer","PrinterCount", 0);
						instance.PrinterList.Clear();
		
						string Printer;
						string[] fields;
						PrinterStruct printerStruct;
						for(int i=0;i<PrinterCount;i++)
						{
							Printer = "Printer"+i.ToString();
							fields = (xmlfile.ReadString("Printer",Printer,"").Split('|'));
							printerStruct.Name = fields[0];
							printerStruct.available = Convert.ToBoolean(fields[1]);
							instance.AddPrinterList(printerStruct);
						}
					}

					CLClientSettings.instance.ProgramstartByUnlock = xmlfile.ReadString("Program", "ProgramstartByUnlock", "");
					CLClientSettings.instance.ProgramstartByLock = xmlfile.ReadString("Program", "ProgramstartByBlock", "");
					CLClientSettings.instance.ProgramstartByPause = xmlfile.ReadString("Program", "ProgramstartByBreak", "");
					CLClientSettings.instance.ProgramstartByMaintenance = xmlfile.ReadString("Program", "ProgramstartByService", "");

					CLClientSettings.instance.IsParamsByProgramstartUnlock = xmlfile.ReadBool("Program", "ParamsByProgramstartFreeing", false);					
					CLClientSettings.instance.IsParamsByProgramstartLock = xmlfile.ReadBool("Program", "ParamsByProgramstartBlock", false);					
					CLClientSettings.instance.IsParamsByProgramstartPause = xmlfile.ReadBool("Program", "ParamsByProgramstartBreak", false);					
					CLClientSettings.instance.IsParamsByProgramstartMaintenance = xmlfile.ReadBool("Program", "ParamsByProgramstartService", false);					

					CLClientSettings.instance.IsWaitForProgramEndUnlock = xmlfile.ReadBool("Program", "WaitForProgramEndFreeing", false);					
					CLClientSettings.instance.IsWaitForProgramEndLock = xmlfile.ReadBool("Program", "WaitForProgramEndBlock", false);					
					CLClientSettings.instance.IsWaitForProgramEndPause = xmlfile.ReadBool("Program", "WaitForProgramEndBreak", false);					
					CLClientSettings.instance.IsWaitForProgramEndMaintenance = xmlfile.ReadBool("Program", "WaitForProgramEndService", false);					

                    CLClientSettings.instance.IsStartProgramByFreeingWithSystemPrivileges = 
						xmlfile.ReadBool("Program", "StartProgramByFreeWithSystemPrivileges", false);
                    CLClientSettings.instance.IsStartProgramByBlockWithSystemPrivileges = 
						xmlfile.ReadBool("Program", "StartProgramByBlockWithSystemPrivileges", false);
                    CLClientSettings.instance.IsStartProgramByBreakWithSystemPrivileges = 
						xmlfile.ReadBool("Program", "StartProgramByBreakWithSystemPrivileges", false);
                    CLClientSettings.instance.IsStartProgramByServiceWithSystemPrivileges = 
						xmlfile.ReadBool("Program", "StartProgramByServiceWithSystemPrivileges", false);



					CLClientSettings.instance.IsPCShutdown = xmlfile.ReadBool("Miscellaneous", "PCShutdown", false);
					CLClientSettings.instance.IsPCnewStart = xmlfile.ReadBool("Miscellaneous", "PCNewStart", false);
					CLClientSettings.instance.SecForPCShutdown = xmlfile.ReadInt("Miscellaneous", "WarningSec", 120);

					CLClientSettings.instance.SoundFileNameCreditOrOpeningTimeEndWarning =
						 xmlfile.ReadString("Miscellaneous", "SoundFileWarning", "");

                    CLClientSettings.instance.SoundFileLastMinuteWarning =
                         xmlfile.ReadString("Miscellaneous", "SoundFileLastMin", "");

					CLClientSettings.instance.IsWarningOverMerlin = xmlfile.ReadBool("Miscellaneous", "WarningOverMerlin", false);
					CLClientSettings.instance.VoIPSoundDeviceMic = xmlfile.ReadString("Miscellaneous", "VoIPSoundDeviceMic", "");
					CLClientSettings.instance.VoIPSoundDeviceSpeakers = xmlfile.ReadString("Miscellaneous", "VoIPSoundDeviceSpeakers", "");

					CLClientSettings.instance.isCoinAcceptorActivated = xmlfile.ReadBool("CoinAcceptor", "Activated", false);
					CLClientSettings.instance.CoinAcceptorConnectionType = xmlfile.ReadInt("CoinAcceptor", "Connection", 
						(int)CLClientSettings.CoinAcceptorConnectionTypeEnum.CCTalk);
					CLClientSettings.instance.CoinAcceptorPort = xmlfile.ReadInt("CoinAcceptor", "Port", 
						(int)CLClientSettings.LptPortEnum.LPT1);


					CLClientSettings.instance.CoinValue0 = xmlfile.ReadDouble("CoinAcceptor", "Coin0_Value", (double)0);
					CLClientSettings.instance.CoinValue1 = xmlfile.ReadDouble("CoinAcceptor", "Coin1_Value", (double)0);
					CLClientSettings.instance.CoinValue2 = xmlfile.ReadDouble("CoinAcceptor", "Coin2_Value", (double)0);
					CLClientSettings.instance.CoinValue3 = xmlfile.ReadDouble("CoinAcceptor", "Coin3_Value", (double)0);
					CLClientSettings.instance.CoinValue4 = xmlfile.ReadDouble("CoinAcceptor", "Coin4_Value", (double)0);
					CLClientSettings.instance.CoinValue5 = xmlfile.ReadDouble("CoinAcceptor", "Coin5_Value", (double)0);
					CLClientSettings.instance.CoinValue6 = xmlfile.ReadDouble("CoinAcceptor", "Coin6_Value", (double)0);
					CLClientSettings.instance.CoinValue7 = xmlfile.ReadDouble("CoinAcceptor", "Coin7_Value", (double)0);
					CLClientSettings.instance.CoinValue8 = xmlfile.ReadDouble("CoinAcceptor", "Coin8_Value", (double)0);
					CLClientSettings.instance.CoinValue9 = xmlfile.ReadDouble("CoinAcceptor", "Coin9_Value", (double)0);
					CLClientSettings.instance.CoinValue10 = xmlfile.ReadDouble("CoinAcceptor", "Coin10_Value", (double)0);
					CLClientSettings.instance.CoinValue11 = xmlfile.ReadDouble("CoinAcceptor", "Coin11_Value", (double)0);
					CLClientSettings.instance.CoinValue12 = xmlfile.ReadDouble("CoinAcceptor", "Coin12_Value", (double)0);
					CLClientSettings.instance.CoinValue13 = xmlfile.ReadDouble("CoinAcceptor", "Coin13_Value", (double)0);
					CLClientSettings.instance.CoinValue14 = xmlfile.ReadDouble("CoinAcceptor", "Coin14_Value", (double)0);
					CLClientSettings.instance.CoinValue15 = xmlfile.ReadDouble("CoinAcceptor", "Coin15_Value", (double)0);

					CLClientSettings.instance.CoinAllowed0 = xmlfile.ReadBool("CoinAcceptor", "Coin0_Allowed", false);
					CLClientSettings.instance.CoinAllowed1 = xmlfile.ReadBool("CoinAcceptor", "Coin1_Allowed", false);
					CLClientSettings.instance.CoinAllowed2 = xmlfile.ReadBool("CoinAcceptor", "Coin2_Allowed", false);
					CLClientSettings.instance.CoinAllowed3 = xmlfile.ReadBool("CoinAcceptor", "Coin3_Allowed", false);
					CLClientSettings.instance.CoinAllowed4 = xmlfile.ReadBool("CoinAcceptor", "Coin4_Allowed", false);
					CLClientSettings.instance.CoinAllowed5 = xmlfile.ReadBool("CoinAcceptor", "Coin5_Allowed", false);
					CLClientSettings.instance.CoinAllowed6 = xmlfile.ReadBool("CoinAcceptor", "Coin6_Allowed", false);
					CLClientSettings.instance.CoinAllowed7 = xmlfile.ReadBool("CoinAcceptor", "Coin7_Allowed", false);
					CLClientSettings.instance.CoinAllowed8 = xmlfile.ReadBool("CoinAcceptor", "Coin8_Allowed", false);
					CLClientSettings.instance.CoinAllowed9 = xmlfile.ReadBool("CoinAcceptor", "Coin9_Allowed", false);
					CLClientSettings.instance.CoinAllowed10 = xmlfile.ReadBool("CoinAcceptor", "Coin10_Allowed", false);
					CLClientSettings.instance.CoinAllowed11 = xmlfile.ReadBool("CoinAcceptor", "Coin11_Allowed", false);
					CLClientSettings.instance.CoinAllowed12 = xmlfile.ReadBool("CoinAcceptor", "Coin12_Allowed", false);
					CLClientSettings.instance.CoinAllowed13 = xmlfile.ReadBool("CoinAcceptor", "Coin13_Allowed", false);
					CLClientSettings.instance.CoinAllowed14 = xmlfile.ReadBool("CoinAcceptor", "Coin14_Allowed", false);
					CLClientSettings.instance.CoinAllowed15 = xmlfile.ReadBool("CoinAcceptor", "Coin15_Allowed", false);

					CLClientSettings.instance.IsNotesActivated = xmlfile.ReadBool("Notes", "Activated", false);
					CLClientSettings.instance.NotesPort = xmlfile.ReadInt("Notes", "Port", (int)CLClientSettings.ComPortEnum.COM1);

					CLClientSettings.instance.NoteValue0 = xmlfile.ReadDouble("Notes", "Note0_Value", (double)0);
					CLClientSettings.instance.NoteValue1 = xmlfile.ReadDouble("Notes", "Note1_Value", (double)0);
					CLClientSettings.instance.NoteValue2 = xmlfile.ReadDouble("Notes", "Note2_Value", (double)0);
					CLClientSettings.instance.NoteValue3 = xmlfile.ReadDouble("Notes", "Note3_Value", (double)0);
					CLClientSettings.instance.NoteValue4 = xmlfile.ReadDouble("Notes", "Note4_Value", (double)0);
					CLClientSettings.instance.NoteValue5 = xmlfile.ReadDouble("Notes", "Note5_Value", (double)0);
					CLClientSettings.instance.NoteValue6 = xmlfile.ReadDouble("Notes", "Note6_Value", (double)0);
					CLClientSettings.instance.NoteValue7 = xmlfile.ReadDouble("Notes", "Note7_Value", (double)0);
					CLClientSettings.instance.NoteValue8 = xmlfile.ReadDouble("Notes", "Note8_Value", (double)0);
					CLClientSettings.instance.NoteValue9 = xmlfile.ReadDouble("Notes", "Note9_Value", (double)0);
					CLClientSettings.instance.NoteValue10 = xmlfile.ReadDouble("Notes", "Note10_Value", (double)0);
					CLClientSettings.instance.NoteValue11 = xmlfile.ReadDouble("Notes", "Note11_Value", (double)0);
					CLClientSettings.instance.NoteValue12 = xmlfile.ReadDouble("Notes", "Note12_Value", (double)0);
					CLClientSettings.instance.NoteValue13 = xmlfile.ReadDouble("Notes", "Note13_Value", (double)0);
					CLClientSettings.instance.NoteValue14 = xmlfile.ReadDouble("Notes", "Note14_Value", (double)0);
					CLClientSettings.instance.NoteValue15 = xmlfile.ReadDouble("Notes", "Note15_Value", (double)0);

					CLClientSettings.instance.NoteAllowed0 = xmlfile.ReadBool("Notes", "Note0_Allowed", false);
					CLClientSettings.instance.NoteAllowed1 = xmlfile.ReadBool("Notes", "Note1_Allowed", false);
					CLClientSettings.instance.NoteAllowed2 = xmlfile.ReadBool("Notes", "Note2_Allowed", false);
					CLClientSettings.instance.NoteAllowed3 = xmlfile.ReadBool("Notes", "Note3_Allowed", false);
					CLClientSettings.instance.NoteAllowed4 = xmlfile.ReadBool("Notes", "Note4_Allowed", false);
					CLClientSettings.instance.NoteAllowed5 = xmlfile.ReadBool("Notes", "Note5_Allowed", false);
					CLClientSettings.instance.NoteAllowed6 = xmlfile.ReadBool("Notes", "Note6_Allowed", false);
					CLClientSettings.instance.NoteAllowed7 = xmlfile.ReadBool("Notes", "Note7_Allowed", false);
					CLClientSettings.instance.NoteAllowed8 = xmlfile.ReadBool("Notes", "Note8_Allowed", false);
					CLClientSettings.instance.NoteAllowed9 = xmlfile.ReadBool("Notes", "Note9_Allowed", false);
					CLClientSettings.instance.NoteAllowed10 = xmlfile.ReadBool("Notes", "Note10_Allowed", false);
					CLClientSettings.instance.NoteAllowed11 = xmlfile.ReadBool("Notes", "Note11_Allowed", false);
					CLClientSettings.instance.NoteAllowed12 = xmlfile.ReadBool("Notes", "Note12_Allowed", false);
					CLClientSettings.instance.NoteAllowed13 = xmlfile.ReadBool("Notes", "Note13_Allowed", false);
					CLClientSettings.instance.NoteAllowed14 = xmlfile.ReadBool("Notes", "Note14_Allowed", false);
					CLClientSettings.instance.NoteAllowed15 = xmlfile.ReadBool("Notes", "Note15_Allowed", false);

					CLClientSettings.instance.Pin = decryptPin(xmlfile.ReadString("Notes", "PIN", ""));
					if (string.IsNullOrEmpty(CLClientSettings.instance.Pin))
						CLClientSettings.instance.Pin = "123456"; // default

					CLClientSettings.instance.DoNotStartClientForCurrentUser = xmlfile.ReadBool("Program", 
						"DoNotStartClientForCurrentUser", false);

					CLClientSettings.instance.StartWindowsExplorerAfterStartup = xmlfile.ReadBool("Program",
						"StartWindowsExplorerAfterStartup", false);

					CLClientSettings.instance.StandardUserForExit = xmlfile.ReadString("Program", "StandardUserForExit", "CLIENTCONFIG");
					CLClientSettings.instance.CoinChannelForShutdown = xmlfile.ReadString("Program", "CoinChannelForShutdown", "-");

					this.FingerprintActivated = xmlfile.ReadBool("FingerPrint", "Activated", false);


					if(encrypted)
						CLClientSettings.instance.Save();
						
					
					return true;
				}
				catch (Exception ex1)
				{
                    CLLogwriter.getInstance().WriteLog(ex1.Message, "CLClientSettings.Load", CLLogwriter.LogFileType.ClientErrorLog);
                    return false;
				}

			}
		}

		#endregion
        #region Crypt
		/// <summary>
		/// encrypts password
		/// </summary>
		/// <returns>encrypted password</returns>
		private string encryptPassword()
		{
			SymCryptography m_crypt = new SymCryptography
				(SymCryptography.ServiceProviderEnum.TripleDES);
			m_crypt.Salt = "PASSWORD_SALT_PLACEHOLDER";

			if (m_Password == null)
				return "";
			return m_crypt.Encrypt(m_Password);
		}

		/// <summary>
		/// decrypts password
		/// </summary>
		/// <returns>decrypted password</returns>
		private string  decryptPassword(string decryptPw)
		{
			SymCryptography m_crypt = new SymCryptography
				(SymCryptography.ServiceProviderEnum.TripleDES);
			m_crypt.Salt = "PASSWORD_SALT_PLACEHOLDER";

            return m_crypt.Decrypt(decryptPw);
		}

        /// <summary>
        /// encrypts Pin
        /// </summary>
        /// <returns>encryptPin</returns>
        private string encryptPin()
        {
            SymCryptography m_crypt = new SymCryptography
                (SymCryptography.ServiceProviderEnum.TripleDES);
            m_crypt.Salt = "PIN_SALT_PLACEHOLDER";

            if (m_Pin == null)
                return null;
            return m_crypt.Encrypt(m_Pin);
        }

        /// <summary>
        /// decrypts Pin
        /// </summary>
        /// <returns>decyptPin</returns>
        private string decryptPin(string encryptPin)
        {
            SymCryptography m_crypt = new SymCryptography
                (SymCryptography.ServiceProviderEnum.TripleDES);
            m_crypt.Salt = "PIN_SALT_PLACEHOLDER";
            return m_crypt.Decrypt(encryptPin);
        }
        #endregion
        #region Functions
		/// <summary>
		/// Method AddDirectoryDeleteList
		/// 
		/// adds certain dir to a List of hidden dirs
		/// </summary>
		/// <param name="dir"></param>
		public void AddDirectoryDeleteList(string dir)
		{	
			if (dir.Length > 0)
			{
				m_DirectoryDeleteList.Add(dir);
			}
		}

		/// <summary>
		/// METHOD: AddPrinterList
		/// 
		/// adds a printer to the list
		/// easier to access its struct
		/// </summary>
		/// <param name="pStruc"></param>
		public void AddPrinterList(PrinterStruct pStruc)
		{
			m_PrinterList.Add(pStruc);
		}
		#endregion
        #endregion #endregions
        #region Properties

        /// <summary>
        /// Gets or sets the brooadcast
        /// </summary>
        public bool UseBroadCast
        {
            get { return this.m_UseBroadCast; }
            set { this.m_UseBroadCast = value; }
        }

		/// <summary>
		/// Gets or sets the IsStartWindowsAutomatically
		/// </summary>
		public bool IsStartWindowsAutomatically
		{
			get { return this.m_IsStartWindowsAutomatically; }
			set { this.m_IsStartWindowsAutomatically = value; }
		}

        /// <summary>
        /// Gets or sets the ServerAddress
        /// </summary>
        public string Server
        {
            get { return m_Server; }
            set { this.m_Server = value; }
        }

        /// <summary>
        /// Gets or sets the Winuser
        /// </summary>
        public string WinUser
        {
            get { return this.m_WinUser; }
            set { this.m_WinUser = value; }
        }

        /// <summary>
        /// Gets or sets the WinPassword
        /// </summary>
        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }

        /// <summary>
        /// Gets or sets the LockScreenFile
        /// </summary>
        public string LockScreenFile
        {
            get { return this.m_LockScreenFile; }
            set { this.m_LockScreenFile = value; }
        }

        /// <summary>
        /// Gets or sets the BreakScreenFile
        /// </summary>
        public string BreakScreenFile
        {
            get { return this.m_BreakScreenFile; }
            set { this.m_BreakScreenFile = value; }
        }

        /// <summary>
        /// Gets or sets the ReserveScreenFile
        /// </summary>
        public string ReserveScreenFile
        {
            get { return this.m_ReserveScreenFile; }
            set { this.m_ReserveScreenFile = value; }
        }

        /// <summary>
        /// Gets or sets the BusyScreenFile
        /// </summary>
        public string BusyScreenFile
        {
            get { return this.m_BusyScreenFile; }
            set { this.m_BusyScreenFile = value; }
        }

        /// <summary>
        /// Gets or sets the DirectoryDeleteList
        /// </summary>
        public ArrayList DirectoryDeleteList
        {
            get { return this.m_DirectoryDeleteList; }
            set { m_DirectoryDeleteList = value; }
        }

        /// <summary>
        /// Gets or sets the ShutdownPCIfClientCrashed
        /// </summary>
        public bool ShutdownPCIfClientCrashed
        {
            get { return this.m_IsByClientEndPCnewStart; }
            set { this.m_IsByClientEndPCnewStart = value; }
        }

		/// <summary>
		/// Gets or sets the isMZPactive
		/// </summary>
		public bool isCoinAcceptorActivated
		{
			get { return this.m_IsMZPaktive; }
			set { this.m_IsMZPaktive = value; }
		}

		/// <summary>
		/// Gets or sets the MZPPort
		/// </summary>
		public int CoinAcceptorConnectionType
		{
			get { return this.m_MZPConnection; }
			set { this.m_MZPConnection = value; }
		}

		/// <summary>
		/// Gets or sets the MZPPort
		/// </summary>
		public int CoinAcceptorPort
		{
			get { return this.m_MZPPort; }
			set { this.m_MZPPort = value; }
		}


		/// <summary>
		/// Gets or sets the m_CoinChannel0Value
		/// </summary>
		public double CoinValue0
		{
			get { return this.m_CoinValue0; }
			set { this.m_CoinValue0 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel1Value
		/// </summary>
		public double CoinValue1
		{
			get { return this.m_CoinValue1; }
			set { this.m_CoinValue1 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel2Value
		/// </summary>
		public double CoinValue2
		{
			get { return this.m_CoinValue2; }
			set { this.m_CoinValue2 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel3Value
		/// </summary>
		public double CoinValue3
		{
			get { return this.m_CoinValue3; }
			set { this.m_CoinValue3 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel4Value
		/// </summary>
		public double CoinValue4
		{
			get { return this.m_CoinValue4; }
			set { this.m_CoinValue4 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel5Value
		/// </summary>
		public double CoinValue5
		{
			get { return this.m_CoinValue5; }
			set { this.m_CoinValue5 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel6Value
		/// </summary>
		public double CoinValue6
		{
			get { return this.m_CoinValue6; }
			set { this.m_CoinValue6 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel7Value
		/// </summary>
		public double CoinValue7
		{
			get { return this.m_CoinValue7; }
			set { this.m_CoinValue7 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel8Value
		/// </summary>
		public double CoinValue8
		{
			get { return this.m_CoinValue8; }
			set { this.m_CoinValue8 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel9Value
		/// </summary>
		public double CoinValue9
		{
			get { return this.m_CoinValue9; }
			set { this.m_CoinValue9 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel10Value
		/// </summary>
		public double CoinValue10
		{
			get { return this.m_CoinValue10; }
			set { this.m_CoinValue10 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel11Value
		/// </summary>
		public double CoinValue11
		{
			get { return this.m_CoinValue11; }
			set { this.m_CoinValue11 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel12Value
		/// </summary>
		public double CoinValue12
		{
			get { return this.m_CoinValue12; }
			set { this.m_CoinValue12 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel13Value
		/// </summary>
		public double CoinValue13
		{
			get { return this.m_CoinValue13; }
			set { this.m_CoinValue13 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel14Value
		/// </summary>
		public double CoinValue14
		{
			get { return this.m_CoinValue14; }
			set { this.m_CoinValue14 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel15Value
		/// </summary>
		public double CoinValue15
		{
			get { return this.m_CoinValue15; }
			set { this.m_CoinValue15 = value; }
		}



		/// <summary>
		/// Gets or sets the CoinChannel0Allowed
		/// </summary>
		public bool CoinAllowed0
		{
			get { return this.m_CoinAllowed0; }
			set { this.m_CoinAllowed0 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel1Allowed
		/// </summary>
		public bool CoinAllowed1
		{
			get { return this.m_CoinAllowed1; }
			set { this.m_CoinAllowed1 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel2Allowed
		/// </summary>
		public bool CoinAllowed2
		{
			get { return this.m_CoinAllowed2; }
			set { this.m_CoinAllowed2 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel3Allowed
		/// </summary>
		public bool CoinAllowed3
		{
			get { return this.m_CoinAllowed3; }
			set { this.m_CoinAllowed3 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel4Allowed
		/// </summary>
		public bool CoinAllowed4
		{
			get { return this.m_CoinAllowed4; }
			set { this.m_CoinAllowed4 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel5Allowed
		/// </summary>
		public bool CoinAllowed5
		{
			get { return this.m_CoinAllowed5; }
			set { this.m_CoinAllowed5 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel6Allowed
		/// </summary>
		public bool CoinAllowed6
		{
			get { return this.m_CoinAllowed6; }
			set { this.m_CoinAllowed6 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel7Allowed
		/// </summary>
		public bool CoinAllowed7
		{
			get { return this.m_CoinAllowed7; }
			set { this.m_CoinAllowed7 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel8Allowed
		/// </summary>
		public bool CoinAllowed8
		{
			get { return this.m_CoinAllowed8; }
			set { this.m_CoinAllowed8 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel9Allowed
		/// </summary>
		public bool CoinAllowed9
		{
			get { return this.m_CoinAllowed9; }
			set { this.m_CoinAllowed9 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel10Allowed
		/// </summary>
		public bool CoinAllowed10
		{
			get { return this.m_CoinAllowed10; }
			set { this.m_CoinAllowed10 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel11Allowed
		/// </summary>
		public bool CoinAllowed11
		{
			get { return this.m_CoinAllowed11; }
			set { this.m_CoinAllowed11 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel12Allowed
		/// </summary>
		public bool CoinAllowed12
		{
			get { return this.m_CoinAllowed12; }
			set { this.m_CoinAllowed12 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel13Allowed
		/// </summary>
		public bool CoinAllowed13
		{
			get { return this.m_CoinAllowed13; }
			set { this.m_CoinAllowed13 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel14Allowed
		/// </summary>
		public bool CoinAllowed14
		{
			get { return this.m_CoinAllowed14; }
			set { this.m_CoinAllowed14 = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannel15Allowed
		/// </summary>
		public bool CoinAllowed15
		{
			get { return this.m_CoinAllowed15; }
			set { this.m_CoinAllowed15 = value; }
		}

		/// <summary>
		/// Gets or sets the ActiveNotes
		/// </summary>
		public bool IsNotesActivated
		{
            get { return this.m_IsNotesActivated; }
			set { this.m_IsNotesActivated = value; }
		}

		/// <summary>
		/// Gets or sets the MZPPort
		/// </summary>
		public int NotesPort
		{
            get { return this.m_NotesPort; }
            set { this.m_NotesPort = value; }
		}

        /// <summary>
        /// Gets or sets the NoteValue0
        /// </summary>
        public double NoteValue0
        {
            get { return this.m_NoteValue0; }
            set { this.m_NoteValue0 = value; }
        }

        /// <summary>
        /// Gets or sets the NoteValue1
        /// </summary>
        public double NoteValue1
        {
            get { return this.m_NoteValue1; }
            set { this.m_NoteValue1 = value; }
        }

        /// <summary>
        /// Gets or sets the NoteValue2
        /// </summary>
        public double NoteValue2
        {
            get { return this.m_NoteValue2; }
            set { this.m_NoteValue2 = value; }
        }

        /// <summary>
        /// Gets or sets the NoteValue3
        /// </summary>
        public double NoteValue3
        {
            get { return this.m_NoteValue3; }
            set { this.m_NoteValue3 = value; }
        }

        /// <summary>
        /// Gets or sets the NoteValue4
        /// </summary>
        public double NoteValue4
        {
            get { return this.m_NoteValue4; }
            set { this.m_NoteValue4 = value; }
        }

        /// <summary>
        /// Gets or sets the NoteValue5
        /// </summary>
        public double NoteValue5
        {
            get { return this.m_NoteValue5; }
            set { this.m_NoteValue5 = value; }
        }

        /// <summary>
        /// Gets or sets the NoteValue6
        /// </summary>
        public double NoteValue6
        {
            get { return this.m_NoteValue6; }
            set { this.m_NoteValue6 = value; }
        }

        /// <summary>
        /// Gets or sets the NoteValue7
        /// </summary>
        public double NoteValue7
        {
            get { return this.m_NoteValue7; }
            set { this.m_NoteValue7 = value; }
        }

        /// <summary>
        /// Gets or sets the NoteValue8
        /// </summary>
        public double NoteValue8
        {
            get { return this.m_NoteValue8; }
            set { this.m_NoteValue8 = value; }
        }

        /// <summary>
        /// Gets or sets the NoteValue9
        /// </summary>
        public double NoteValue9
        {
            get { return this.m_NoteValue9; }
            set { this.m_NoteValue9 = value; }
        }
        /// <summary>
        /// Gets or sets the NoteValue10
        /// </summary>
        public double NoteValue10
        {
            get { return this.m_NoteValue10; }
            set { this.m_NoteValue10 = value; }
        }
        /// <summary>
        /// Gets or sets the NoteValue11
        /// </summary>
        public double NoteValue11
        {
            get { return this.m_NoteValue11; }
            set { this.m_NoteValue11 = value; }
        }
        /// <summary>
        /// Gets or sets the NoteValue12
        /// </summary>
        public double NoteValue12
        {
            get { return this.m_NoteValue12; }
            set { this.m_NoteValue12 = value; }
        }
        /// <summary>
        /// Gets or sets the NoteValue13
        /// </summary>
        public double NoteValue13
        {
            get { return this.m_NoteValue13; }
            set { this.m_NoteValue13 = value; }
        }
        /// <summary>
        /// Gets or sets the NoteValue14
        /// </summary>
        public double NoteValue14
        {
            get { return this.m_NoteValue14; }
            set { this.m_NoteValue14 = value; }
        }
        /// <summary>
        /// Gets or sets the NoteValue15
        /// </summary>
        public double NoteValue15
        {
            get { return this.m_NoteValue15; }
            set { this.m_NoteValue15 = value; }
        }


        /// <summary>
        /// Gets or sets the NotesAllowed0
        /// </summary>
        public bool NoteAllowed0
        {
            get { return this.m_NoteAllowed0; }
            set { this.m_NoteAllowed0 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed1
        /// </summary>
        public bool NoteAllowed1
        {
            get { return this.m_NoteAllowed1; }
            set { this.m_NoteAllowed1 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed2
        /// </summary>
        public bool NoteAllowed2
        {
            get { return this.m_NoteAllowed2; }
            set { this.m_NoteAllowed2 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed3
        /// </summary>
        public bool NoteAllowed3
        {
            get { return this.m_NoteAllowed3; }
            set { this.m_NoteAllowed3 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed4
        /// </summary>
        public bool NoteAllowed4
        {
            get { return this.m_NoteAllowed4; }
            set { this.m_NoteAllowed4 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed5
        /// </summary>
        public bool NoteAllowed5
        {
            get { return this.m_NoteAllowed5; }
            set { this.m_NoteAllowed5 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed6
        /// </summary>
        public bool NoteAllowed6
        {
            get { return this.m_NoteAllowed6; }
            set { this.m_NoteAllowed6 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed7
        /// </summary>
        public bool NoteAllowed7
        {
            get { return this.m_NoteAllowed7; }
            set { this.m_NoteAllowed7 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed8
        /// </summary>
        public bool NoteAllowed8
        {
            get { return this.m_NoteAllowed8; }
            set { this.m_NoteAllowed8 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed9
        /// </summary>
        public bool NoteAllowed9
        {
            get { return this.m_NoteAllowed9; }
            set { this.m_NoteAllowed9 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed10
        /// </summary>
        public bool NoteAllowed10
        {
            get { return this.m_NoteAllowed10; }
            set { this.m_NoteAllowed10 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed11
        /// </summary>
        public bool NoteAllowed11
        {
            get { return this.m_NoteAllowed11; }
            set { this.m_NoteAllowed11 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed12
        /// </summary>
        public bool NoteAllowed12
        {
            get { return this.m_NoteAllowed12; }
            set { this.m_NoteAllowed12 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed13
        /// </summary>
        public bool NoteAllowed13
        {
            get { return this.m_NoteAllowed13; }
            set { this.m_NoteAllowed13 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed14
        /// </summary>
        public bool NoteAllowed14
        {
            get { return this.m_NoteAllowed14; }
            set { this.m_NoteAllowed14 = value; }
        }
        /// <summary>
        /// Gets or sets the NotesAllowed15
        /// </summary>
        public bool NoteAllowed15
        {
            get { return this.m_NoteAllowed15; }
            set { this.m_NoteAllowed15 = value; }
        }

		/// <summary>
		/// property PIN
		/// </summary>
		public string Pin
		{
			get { return this.m_Pin; }
			set { this.m_Pin = value; }
		}

        /// <summary>
        /// Gets or sets the PrinterCount
        /// </summary>
        public int PrinterCount
        {
            get { return this.m_PrinterCount; }
            set { this.m_PrinterCount = value; }
        }

        /// <summary>
        /// Gets or sets the PrinterList
        /// </summary>
        public ArrayList PrinterList
        {
            get { return this.m_PrinterList; }
            set { this.m_PrinterList = value; }
        }


        /// <summary>
        /// Gets or sets the ProgramstartByUnlock
        /// </summary>
        public string ProgramstartByUnlock
        {
            get { return this.m_ProgramstartByUnlock; }
            set { this.m_ProgramstartByUnlock = value; }
        }

        /// <summary>
        /// Gets or sets the ProgramstartByLock
        /// </summary>
        public string ProgramstartByLock
        {
            get { return this.m_ProgramstartByBlock; }
            set { this.m_ProgramstartByBlock = value; }
        }

        /// <summary>
        /// Gets or sets the ProgramstartByPause
        /// </summary>
        public string ProgramstartByPause
        {
            get { return this.m_ProgramstartByBreak; }
            set { this.m_ProgramstartByBreak = value; }
        }
        /// <summary>
        /// Gets or sets the ProgramstartByMaintenance
        /// </summary>
        public string ProgramstartByMaintenance
        {
            get { return this.m_ProgramstartByService; }
            set { this.m_ProgramstartByService = value; }
        }
        /// <summary>
        /// Gets or sets the IsParamsByProgramstartUnlock
        /// </summary>
        public bool IsParamsByProgramstartUnlock
        {
            get { return this.m_IsParamsByProgramstartFreeing; }
            set { this.m_IsParamsByProgramstartFreeing = value; }
        }
        /// <summary>
        /// Gets or sets the IsParamsByProgramstartLock
        /// </summary>
        public bool IsParamsByProgramstartLock
        {
            get { return this.m_IsParamsByProgramstartBlock; }
            set { this.m_IsParamsByProgramstartBlock = value; }
        }
        /// <summary>
        /// Gets or sets the IsParamsByProgramstartPause
        /// </summary>
        public bool IsParamsByProgramstartPause
        {
            get { return this.m_IsParamsByProgramstartBreak; }
            set { this.m_IsParamsByProgramstartBreak = value; }
        }
        /// <summary>
        /// Gets or sets the IsParamsByProgramstartMaintenance
        /// </summary>
        public bool IsParamsByProgramstartMaintenance
        {
            get { return this.m_IsParamsByProgramstartService; }
            set { this.m_IsParamsByProgramstartService = value; }
        }


        /// <summary>
        /// Gets or sets the IsWaitForProgramEndUnlock
        /// </summary>
        public bool IsWaitForProgramEndUnlock
        {
            get { return this.m_IsWaitForProgramEndFreeing; }
            set { this.m_IsWaitForProgramEndFreeing = value; }
        }

        /// <summary>
        /// Gets or sets the IsWaitForProgramEndLock
        /// </summary>
        public bool IsWaitForProgramEndLock
        {
            get { return this.m_IsWaitForProgramEndBlock; }
            set { this.m_IsWaitForProgramEndBlock = value; }
        }

        /// <summary>
        /// Gets or sets the IsWaitForProgramEndPause
        /// </summary>
        public bool IsWaitForProgramEndPause
        {
            get { return this.m_IsWaitForProgramEndBreak; }
            set { this.m_IsWaitForProgramEndBreak = value; }
        }

        /// <summary>
        /// Gets or sets the IsWaitForProgramEndMaintenance
        /// </summary>
        public bool IsWaitForProgramEndMaintenance
        {
            get { return this.m_IsWaitForProgramEndService; }
            set { this.m_IsWaitForProgramEndService = value; }
        }


        /// <summary>
        /// Gets or sets the IsStartProgramByFreeingWithSystemPrivileges
        /// </summary>
        public bool IsStartProgramByFreeingWithSystemPrivileges
        {
            get { return this.m_IsStartProgramByFreeingWithSystemPrivileges; }
            set { this.m_IsStartProgramByFreeingWithSystemPrivileges = value; }
        }

        /// <summary>
        /// Gets or sets the IsStartProgramByBlockWithSystemPrivileges
        /// </summary>
        public bool IsStartProgramByBlockWithSystemPrivileges
        {
            get { return this.m_IsStartProgramByBlockWithSystemPrivileges; }
            set { this.m_IsStartProgramByBlockWithSystemPrivileges = value; }
        }

        /// <summary>
        /// Gets or sets the IsStartProgramByBreakWithSystemPrivileges
        /// </summary>
        public bool IsStartProgramByBreakWithSystemPrivileges
        {
            get { return this.m_IsStartProgramByBreakWithSystemPrivileges; }
            set { this.m_IsStartProgramByBreakWithSystemPrivileges = value; }
        }

        /// <summary>
        /// Gets or sets the IsStartProgramByServiceWithSystemPrivileges
        /// </summary>
        public bool IsStartProgramByServiceWithSystemPrivileges
        {
            get { return this.m_IsStartProgramByServiceWithSystemPrivileges; }
            set { this.m_IsStartProgramByServiceWithSystemPrivileges = value; }
        }

        /// <summary>
        /// Gets or sets the IsPCShutdown
        /// </summary>
        public bool IsPCShutdown
        {
            get { return this.m_IsPCShutdown; }
            set { this.m_IsPCShutdown = value; }
        }

        /// <summary>
        /// Gets or sets the IsPCnewStart
        /// </summary>
        public bool IsPCnewStart
        {
            get { return this.m_IsPCnewStart; }
            set { this.m_IsPCnewStart = value; }
        }

        /// <summary>
        /// Gets or sets the SecForPCShutdown
        /// </summary>
        public int SecForPCShutdown
        {
            get { return this.m_SecForPCShutdown; }
            set { this.m_SecForPCShutdown = value; }
        }

        /// <summary>
        /// Gets or sets the SoundFileNameCreditOrOpeningTimeEndWarning
        /// </summary>
        public string SoundFileNameCreditOrOpeningTimeEndWarning
        {
            get { return this.m_SoundFileWarning; }
            set { this.m_SoundFileWarning = value; }
        }

        /// <summary>
        /// Gets or sets the SoundFileLastMinuteWarning
        /// </summary>
        public string SoundFileLastMinuteWarning
        {
            get { return this.m_SoundFileLastMin; }
            set { this.m_SoundFileLastMin = value; }
        }

        /// <summary>
        /// Gets or sets the IsWarningOverMerlin
        /// </summary>
        public bool IsWarningOverMerlin
        {
            get { return this.m_IsWarningOverMerlin; }
            set { this.m_IsWarningOverMerlin = value; }
        }

		/// <summary>
		/// Gets or sets the SelectedlanguageID
		/// </summary>
		public string SelectedlanguageID
		{
			get { return this.m_SelectedlanguageID; }
			set { this.m_SelectedlanguageID = value; }
		}

		/// <summary>
		/// Gets or sets the IsThinClient
		/// </summary>
		public bool IsThinClient
		{
			get { return this.m_IsThinClient; }
			set { this.m_IsThinClient = value; }
		
		}

		/// <summary>
		/// Gets or sets the ConfigForUserName
		/// </summary>
		public string ConfigForUserName
		{
			get { return this.m_ConfigForUserName; }
			set { this.m_ConfigForUserName = value; }
		}
		
		/// <summary>
		/// Gets or sets the DoNotStartClientForCurrentUser
		/// </summary>
		public bool DoNotStartClientForCurrentUser
		{
			get 
			{ 
				if (!this.ConfigLoadedForSpecialUser)
					return false;
				return this.m_DoNotStartClientForCurrentUser; 
			}
			set 
			{ 
				this.m_DoNotStartClientForCurrentUser = value; 
			}
		}

		/// <summary>
		/// Gets or sets the ConfigLoadedForSpecialUser
		/// </summary>
		public bool ConfigLoadedForSpecialUser
		{
			get { return this.m_ConfigLoadedForSpecialUser; }
			set { this.m_ConfigLoadedForSpecialUser = value; }
		}

		/// <summary>
		/// Gets or sets the microphone for VoIP
		/// </summary>
		public string VoIPSoundDeviceMic
		{
			get { return this.m_VoIPSoundDeviceMic; }
			set { this.m_VoIPSoundDeviceMic = value; }
		}

		/// <summary>
		/// Gets or sets the Speaker for VoIP
		/// </summary>
		public string VoIPSoundDeviceSpeakers
		{
			get { return this.m_VoIPSoundDeviceSpeakers; }
			set { this.m_VoIPSoundDeviceSpeakers = value; }
		}

		/// <summary>
		/// Gets or sets the StartWindowsExplorerAfterStartup
		/// </summary>
		public bool StartWindowsExplorerAfterStartup
		{
			get { return this.m_StartWindowsExplorerAfterStartup; }
			set { this.m_StartWindowsExplorerAfterStartup = value; }
		}

		/// <summary>
		/// Gets or sets the StandardUserForExit
		/// </summary>
		public string StandardUserForExit
		{
			get { return this.m_StandardUserForExit; }
			set { this.m_StandardUserForExit = value; }
		}

		/// <summary>
		/// Gets or sets the CoinChannelForShutdown
		/// </summary>
		public string CoinChannelForShutdown
		{
			get { return this.m_CoinChannelForShutdown; }
			set { this.m_CoinChannelForShutdown = value; }
		}

		/// <summary>
		/// FingerprintActivated
		/// </summary>
		public bool FingerprintActivated
		{
			get;
			set;
		}

        #endregion
    }
}
