/*
 * Runs a hotspot service and holds its settings, which it reads from one semicolon-separated text.
 * FromString parses that text by position into a new ICWLANSettings. Some fields are base64 and
 * hold nested ';' lists of domains, MAC addresses or firewall rules. Firewall rules split further
 * on "<>" and are sorted by SortIndex. SetData swaps the parsed object in as the shared instance
 * under a lock. Main either runs WLANService under the service manager or handles a command word:
 * console start, certificate and registry setup, or registering and removing the filter driver.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading;

namespace RaldeZa {
	/// <summary>
	/// Process-wide settings object. Every property is filled only from the positional fields that
	/// FromString parses, so a field missing from the input keeps its default value.
	/// </summary>
	public class ICWLANSettings {
		#region Public Enums

		/// <summary>
		/// Flag values can be combined, so 3 means UserName | LoginCode are both allowed.
		/// </summary>
		[Flags]
		public enum LoginTypeEnum {
			Undefined = 0,
			UserName = 1,
			LoginCode = 2
		}

		public enum LanguageEnum {
			Undefined = 0,
			German = 1,
			English = 2
		}

		public enum FirewallSettingEnum {
			Undefined = 0,
			AllowAll = 1,
			Restricted = 2,
			FirewallRules = 3
		}

		[Flags]
		public enum AllowedAppsEnum {
			None = 0,
			Surfing = 1,
			EMail = 2,
			WhatsApp = 4
		}

		/// <summary>
		/// All is the OR of the twelve categories from Porno through RingTones, which is 1 + 2 + …
		/// + 2048 = 4095. WhiteList (32768) lies outside All. PCNotAllowed (-1) has every bit set,
		/// so ORing it with any other value gives -1 again.
		/// </summary>
		[Flags]
		public enum WebBlockCategoriesEnum {
			PCNotAllowed = -1,
			DontBlock = 0,
			Porno = 1,
			Violence = 2,
			Drugs = 4,
			Hacking = 8,
			Anonymizer = 16,
			Warez = 32,
			Dialer = 64,
			Gambling = 128,
			OnlineGames = 256,
			Chat = 512,
			InstMessaging = 1024,
			RingTones = 2048,
			WhiteList = 32768,
			All = Porno | Violence | Drugs | Hacking | Anonymizer | Warez | Dialer | Gambling | OnlineGames | Chat | InstMessaging | RingTones
		}
		#endregion

		#region Private Members
		/// <summary>
		/// Created lazily by Instance, and replaced as a whole by SetData, never changed in place.
		/// </summary>
		private static ICWLANSettings s_Instance = null;
		#endregion

		#region Public Properties
		public bool ShowTermsAndConditions { get; set; }
		public string TermsAndConditions { get; set; }
		public string LoginScreenText { get; set; }

		public bool AutoLogout { get; set; }
		public int AutoLogoutMinutes { get; set; }
		public bool AllowPasswordChange { get; set; }
		public LoginTypeEnum AllowedLoginTypes { get; set; }
		public LanguageEnum StandardLanguage { get; set; }
		public FirewallSettingEnum FirewallSetting { get; set; }

		public AllowedAppsEnum FirewallAllowedApps { get; set; }

		public bool AllowLAN { get; set; }

		public bool EnableWebBlock { get; set; }

		public WebBlockCategoriesEnum WebBlockCategories { get; set; }

		public List<CLICWLANFirewallRule> FirewallRules { get; set; }

		public List<DHCP.Library.PhysicalAddress> FreeMACs { get; set; }
		public List<string> FreeDomains { get; set; }
		#endregion

		#region Constructors

		/// <summary>
		/// Guards both the lazy creation in Instance and the swap in SetData, so a reader never
		/// sees a half-assigned reference.
		/// </summary>
		private static object s_instanceLock = new object();


		public static ICWLANSettings Instance {
			get {
				lock (s_instanceLock) {
					if (s_Instance == null) {
						s_Instance = new ICWLANSettings();
					}
					return s_Instance;
				}
			}
		}


		/// <summary>
		/// The text is parsed outside the lock, and only the reference swap is locked. A null or
		/// empty input returns false and keeps the current settings. The call replaces the shared
		/// instance, not the object it is called on, so a reference taken from Instance earlier
		/// keeps the old values.
		/// </summary>
		public bool SetData(string serializedSettings) {
			ICWLANSettings newSettings = ICWLANSettings.FromString(serializedSettings);
			if (newSettings == null) return false;

			lock (s_instanceLock) {
				s_Instance = newSettings;
				return true;
			}
		}

		/// <summary>
		/// Fields are read by position, and each one is guarded by a length check. For example,
		/// "1;;0;30" gives four parts: ShowTermsAndConditions becomes true, AutoLogout false, and
		/// AutoLogoutMinutes comes from "30". Every field from index 4 on keeps its default. A
		/// boolean is true only for the exact text "1".
		/// </summary>
		private static ICWLANSettings FromString(string s) {
			if (string.IsNullOrEmpty(s)) {
				return null;
			}

			// ";" has no special regex meaning, so this is a literal split that keeps empty
			// segments.
			string[] Parts = System.Text.RegularExpressions.Regex.Split(s, ";");
			ICWLANSettings result = new ICWLANSettings();

			if (Parts.Length > 0) result.ShowTermsAndConditions = (Parts[0] == "1");
			if (Parts.Length > 1) result.TermsAndConditions = WebServer.ICWLANHelper.ConvertBase64StringToString(Parts[1]);
			if (Parts.Length > 2) result.AutoLogout = (Parts[2] == "1");
			if (Parts.Length > 3) result.AutoLogoutMinutes = WebServer.ICWLANHelper.ConvertStringToInt(Parts[3]);
			if (Parts.Length > 4) result.AllowPasswordChange = (Parts[4] == "1");
			if (Parts.Length > 5) result.AllowedLoginTypes = (LoginTypeEnum)WebServer.ICWLANHelper.ConvertStringToInt(Parts[5]);
			if (Parts.Length > 6) result.StandardLanguage = (LanguageEnum)WebServer.ICWLANHelper.ConvertStringToInt(Parts[6]);
			if (Parts.Length > 7) result.LoginScreenText = WebServer.ICWLANHelper.ConvertBase64StringToString(Parts[7]);
			if (Parts.Length > 8) result.FirewallSetting = (FirewallSettingEnum)WebServer.ICWLANHelper.ConvertStringToInt(Parts[8]);
			if (Parts.Length > 9) result.FirewallAllowedApps = (AllowedAppsEnum)WebServer.ICWLANHelper.ConvertStringToInt(Parts[9]);
			if (Parts.Length > 10) result.AllowLAN = (Parts[10] == "1");
			// Field 11 decodes to a second ';' list of base64 rules. Sort orders them through
			// CLICWLANFirewallRule.CompareTo, by ascending SortIndex.
			if (Parts.Length > 11) {
				result.FirewallRules = GetFirewallRulesFromString(WebServer.ICWLANHelper.ConvertBase64StringToString(Parts[11]));
				if (result.FirewallRules != null) {
					result.FirewallRules.Sort();
				}
			}

			// If field 12 or 13 is absent, FreeMACs or FreeDomains stays null. If the field is
			// present but empty, the helper returns an empty list instead.
			if (Parts.Length > 12) result.FreeMACs = GetFreeMACsFromString(WebServer.ICWLANHelper.ConvertBase64StringToString(Parts[12]));
			if (Parts.Length > 13) result.FreeDomains = GetFreeDomainsFromString(WebServer.ICWLANHelper.ConvertBase64StringToString(Parts[13]));
			if (Parts.Length > 14) result.EnableWebBlock = (Parts[14] == "1");
			if (Parts.Length > 15) result.WebBlockCategories = (WebBlockCategoriesEnum)WebServer.ICWLANHelper.ConvertStringToInt(Parts[15]);
			return result;
		}

		/// <summary>
		/// Each entry is base64-decoded on its own, and entries that decode to an empty string are
		/// dropped. For a null or empty input the list comes back empty, never null.
		/// </summary>
		private static List<string> GetFreeDomainsFromString(string serializedString) {
			List<string> result = new List<string>();
			if (string.IsNullOrEmpty(serializedString)) {
				return result;
			}
			string[] Parts = System.Text.RegularExpressions.Regex.Split(serializedString, ";");

			foreach (string s in Parts) {
				string dm = WebServer.ICWLANHelper.ConvertBase64StringToString(s);
				if (!string.IsNullOrEmpty(dm)) {
					result.Add(dm);
				}
			}
			return result;
		}

		/// <summary>
		/// Every non-empty decoded entry goes to PhysicalAddress.Parse, in input order. Empty
		/// entries are skipped.
		/// </summary>
		private static List<DHCP.Library.PhysicalAddress> GetFreeMACsFromString(string serializedString) {
			List<DHCP.Library.PhysicalAddress> result = new List<DHCP.Library.PhysicalAddress>();
			if (string.IsNullOrEmpty(serializedString)) {
				return result;
			}
			string[] Parts = System.Text.RegularExpressions.Regex.Split(serializedString, ";");

			foreach (string s in Parts) {
				string m = WebServer.ICWLANHelper.ConvertBase64StringToString(s);
				if (!string.IsNullOrEmpty(m)) {
					result.Add(DHCP.Library.PhysicalAddress.Parse(m));
				}
			}
			return result;
		}

		/// <summary>
		/// An entry whose decoded text is null or empty makes FromSerializedString return null, and
		/// that entry is skipped rather than added.
		/// </summary>
		private static List<CLICWLANFirewallRule> GetFirewallRulesFromString(string serializedString) {
			List<CLICWLANFirewallRule> result = new List<CLICWLANFirewallRule>();
			if (string.IsNullOrEmpty(serializedString)) {
				return result;
			}
			string[] Parts = System.Text.RegularExpressions.Regex.Split(serializedString, ";");

			foreach (string s in Parts) {
				CLICWLANFirewallRule fw = CLICWLANFirewallRule.FromSerializedString(WebServer.ICWLANHelper.ConvertBase64StringToString(s));
				if (fw != null) {
					result.Add(fw);
				}
			}
			return result;
		}
		#endregion
	}

	/// <summary>
	/// One firewall rule, built only by FromSerializedString. Its SortIndex sets its position in
	/// ICWLANSettings.FirewallRules.
	/// </summary>
	[Serializable]
	public class CLICWLANFirewallRule : IComparable {
		#region Public Enums

		public enum ICWLANFirewallRule_DirectionEnum {
			Undefined = 0,
			Incoming = 1,
			Outgoing = 2
		}

		public enum ICWLANFirewallRule_ProtocolTypeEnum {
			Undefined = 0,
			TCP = 1,
			UDP = 2,
			ICMP = 3,
			All = 4
		}

		public enum ICWLANFirewallRule_RangeTypeEnum {
			Undefined = 0,
			Single = 1,
			Range = 2,
			Any = 3
		}

		public enum ICWLANFirewallRule_ActionTypeEnum {
			Undefined = 0,
			Allow=1,
			Block=2,
			Redirect=3
		}
		#endregion

		#region Public Properties
		public int SortIndex { get; set; }
		public string Name { get; set; }
		public ICWLANFirewallRule_DirectionEnum Direction { get; set; }
		public ICWLANFirewallRule_ProtocolTypeEnum Protocol { get; set; }
		public ICWLANFirewallRule_RangeTypeEnum LocalIPRangeType { get; set; }
		public ICWLANFirewallRule_RangeTypeEnum LocalPortRangeType { get; set; }
		public ICWLANFirewallRule_RangeTypeEnum RemoteIPRangeType { get; set; }
		public ICWLANFirewallRule_RangeTypeEnum RemotePortRangeType { get; set; }
		public string LocalIPFrom { get; set; }
		public string LocalIPTo { get; set; }
		public int LocalPortFrom { get; set; }
		public int LocalPortTo { get; set; }
		public string RemoteIPFrom { get; set; }
		public string RemoteIPTo { get; set; }
		public int RemotePortFrom { get; set; }
		public int RemotePortTo { get; set; }
		public ICWLANFirewallRule_ActionTypeEnum ActionType { get; set; }
		public string RedirectToIP { get; set; }
		public int RedirectToPort { get; set; }
		public bool Disabled { get; set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// Fields are read by position after splitting on "&lt;&gt;". Only Name is base64-decoded
		/// here, while the IP and redirect-address texts are stored as given. SortIndex and
		/// Disabled come last, at indexes 18 and 19. So a shorter string leaves them at 0 and
		/// false, and the rule is still enabled.
		/// </summary>
		public static CLICWLANFirewallRule FromSerializedString(string serialized) {
			if (string.IsNullOrEmpty(serialized)) {
				return null;
			}
			// "<>" has no special meaning in a regex, so it splits literally, and fields can hold
			// ';' without breaking the outer list.
			string[] Parts = System.Text.RegularExpressions.Regex.Split(serialized, "<>");
			CLICWLANFirewallRule fwr = new CLICWLANFirewallRule();

			if (Parts.Length > 0) fwr.Name = WebServer.ICWLANHelper.ConvertBase64StringToString(Parts[0]);
			if (Parts.Length > 1) fwr.Direction = (ICWLANFirewallRule_DirectionEnum)WebServer.ICWLANHelper.ConvertStringToInt(Parts[1]);
			if (Parts.Length > 2) fwr.Protocol = (ICWLANFirewallRule_ProtocolTypeEnum)WebServer.ICWLANHelper.ConvertStringToInt(Parts[2]); ;
			if (Parts.Length > 3) fwr.LocalIPRangeType = (ICWLANFirewallRule_RangeTypeEnum)WebServer.ICWLANHelper.ConvertStringToInt(Parts[3]);
			if (Parts.Length > 4) fwr.LocalPortRangeType = (ICWLANFirewallRule_RangeTypeEnum)WebServer.ICWLANHelper.ConvertStringToInt(Parts[4]); ;
			if (Parts.Length > 5) fwr.RemoteIPRangeType = (ICWLANFirewallRule_RangeTypeEnum)WebServer.ICWLANHelper.ConvertStringToInt(Parts[5]);
			if (Parts.Length > 6) fwr.RemotePortRangeType = (ICWLANFirewallRule_RangeTypeEnum)WebServer.ICWLANHelper.ConvertStringToInt(Parts[6]);
			if (Parts.Length > 7) fwr.LocalIPFrom = Parts[7];
			if (Parts.Length > 8) fwr.LocalIPTo = Parts[8];
			if (Parts.Length > 9) fwr.LocalPortFrom = WebServer.ICWLANHelper.ConvertStringToInt(Parts[9]);
			if (Parts.Length > 10) fwr.LocalPortTo = WebServer.ICWLANHelper.ConvertStringToInt(Parts[10]);
			if (Parts.Length > 11) fwr.RemoteIPFrom = Parts[11];
			if (Parts.Length > 12) fwr.RemoteIPTo = Parts[12];
			if (Parts.Length > 13) fwr.RemotePortFrom = WebServer.ICWLANHelper.ConvertStringToInt(Parts[13]);
			if (Parts.Length > 14) fwr.RemotePortTo = WebServer.ICWLANHelper.ConvertStringToInt(Parts[14]);
			if (Parts.Length > 15) fwr.ActionType = (ICWLANFirewallRule_ActionTypeEnum)WebServer.ICWLANHelper.ConvertStringToInt(Parts[15]);
			if (Parts.Length > 16) fwr.RedirectToIP = Parts[16];
			if (Parts.Length > 17) fwr.RedirectToPort = WebServer.ICWLANHelper.ConvertStringToInt(Parts[17]);
			if (Parts.Length > 18) fwr.SortIndex = WebServer.ICWLANHelper.ConvertStringToInt(Parts[18]);
			if (Parts.Length > 19) fwr.Disabled = (Parts[19] == "1");
			return fwr;
		}
		#endregion

		#region IComparable Members

		/// <summary>
		/// Ordering uses SortIndex alone: for 2 against 5 the result is negative. Anything that is
		/// not a rule, including null, counts as smaller, so this rule sorts after it. List.Sort is
		/// not stable, so rules with equal SortIndex can end up in any order.
		/// </summary>
		public int CompareTo(object obj) {
			CLICWLANFirewallRule afwr = obj as CLICWLANFirewallRule;
			if (afwr == null) {
				return 1;
			} else {
				return this.SortIndex.CompareTo(afwr.SortIndex);
			}
		}
		#endregion
	}

	public partial class WLANService : ServiceBase {
		#region Private Members
		/// <summary>
		/// Runs WLANMain startup so that OnStart can return at once.
		/// </summary>
		Thread StartThread;
		#endregion

		#region Constructor
		public WLANService() {
			InitializeComponent();
		}
		#endregion

		#region Service Control Methods
		/// <summary>
		/// The service manager gets control back at once while startup continues on a background
		/// thread. Being a background thread, it does not keep the process alive by itself.
		/// </summary>
		protected override void OnStart(string[] args) {
			StartThread = new Thread(new ThreadStart(StartMain));
			StartThread.IsBackground = true;
			StartThread.Start();
		}

		void StartMain() {
			WLANMain.Instance.Start(null, true);
		}

		/// <summary>
		/// WLANMain is stopped first, and only then is the start thread ended.
		/// </summary>
		protected override void OnStop() {
			WLANMain.Instance.Stop(false);
			StartThread.Abort();
		}
		#endregion
	}

	/// <summary>
	/// Entry point. With no arguments the process runs as a Windows service. Otherwise the first
	/// argument picks one action, compared without regard to case, and an unknown word does
	/// nothing.
	/// </summary>
	static class Program {
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main(string[] args) {
			// The service is stored in WLANMain.MainService before ServiceBase.Run, which blocks
			// until the service stops.
			if (args.Length == 0) {
				WLANMain.MainService = new WLANService();
				ServiceBase.Run(WLANMain.MainService);
			} else {
				// Console mode: after Start, Main blocks on m_WaitForEnd until something sets that
				// event. The event is created only after Start returns.
				if (args[0].ToUpper() == "START") {
					WLANMain.Instance.Start(null, true);
					WLANMain.Instance.m_WaitForEnd = new ManualResetEvent(false);
					WLANMain.Instance.m_WaitForEnd.WaitOne();
				} else if (args[0].ToUpper() == "INIT") {
					// Setup order: install the certificate, remove and then add the SSL permission
					// with 2 s pauses between steps, and finally record the install path.
					Misc.CLCertificate.InstallCert();
					System.Threading.Thread.Sleep(2000);
					Misc.CLCertificate.RemoveAllowSSL();
					System.Threading.Thread.Sleep(2000);
					Misc.CLCertificate.AddAllowSSL();
					SetPath();
				} else if (args[0].ToUpper() == "INITSTANDALONE") {
					Misc.CLCertificate.InstallCert();
					System.Threading.Thread.Sleep(2000);
					Misc.CLCertificate.RemoveAllowSSL();
					System.Threading.Thread.Sleep(2000);
					Misc.CLCertificate.AddAllowSSL();
					SetPathStandalone();
				} else if (args[0].ToUpper() == "UNINSTALL") {
					// The driver is shared between installations, which are counted by name. If
					// the first query fails, the method returns before the SSL permission is
					// removed. The driver is uninstalled only when, after "ICWLAN" has been
					// removed, the counter reports that no installation is left.
					bool installed = false;
					if (!InstallDriverHelper.CLNetworkFilterDriverInstallCounter.isDriverInstalled(out installed)) {
						return;
					}
					if (installed) {
						// nur uns aus der liste löschen
						InstallDriverHelper.CLNetworkFilterDriverInstallCounter.RemoveInstallation("ICWLAN");
						// dann nochmal nachschauen
						if (!InstallDriverHelper.CLNetworkFilterDriverInstallCounter.isDriverInstalled(out installed)) {
							return;
						}
						if (!installed) {
							// wenn die liste dann leer ist, deinstallieren
							InstallDriverHelper.CLNetworkFilterDriverInstallCounter.UnInstallDriver();
						}
					}
					Misc.CLCertificate.RemoveAllowSSL();
				} else if (args[0].ToUpper() == "UNINSTALLSTANDALONE") {
					// Same sequence as UNINSTALL, but it removes the "WLANSTANDALONE" entry
					// instead.
					bool installed = false;
					if (!InstallDriverHelper.CLNetworkFilterDriverInstallCounter.isDriverInstalled(out installed)) {
						return;
					}
					if (installed) {
						// nur uns aus der liste löschen
						InstallDriverHelper.CLNetworkFilterDriverInstallCounter.RemoveInstallation("WLANSTANDALONE");
						// dann nochmal nachschauen
						if (!InstallDriverHelper.CLNetworkFilterDriverInstallCounter.isDriverInstalled(out installed)) {
							return;
						}
						if (!installed) {
							// wenn die liste dann leer ist, deinstallieren
							InstallDriverHelper.CLNetworkFilterDriverInstallCounter.UnInstallDriver();
						}
					}
					Misc.CLCertificate.RemoveAllowSSL();
				} else if (args[0].ToUpper() == "INSTALL") {
					// The name is registered before the driver install is requested, so that a
					// later uninstall can count it.
					InstallDriverHelper.CLNetworkFilterDriverInstallCounter.AddInstallation("ICWLAN");
					InstallDriverHelper.CLNetworkFilterDriverInstallCounter.InstallDriver();
				} else if (args[0].ToUpper() == "INSTALLSTANDALONE") {
					InstallDriverHelper.CLNetworkFilterDriverInstallCounter.AddInstallation("WLANSTANDALONE");
					InstallDriverHelper.CLNetworkFilterDriverInstallCounter.InstallDriver();
				}
			}
		}

		/// <summary>
		/// Writes the application path to the LocalMachine registry. If the write fails, it prints
		/// the error to standard error and sets exit code 1. An exception is caught and leaves the
		/// exit code unchanged.
		/// </summary>
		static void SetPath() {
			try {
				Misc.CLRegistry reg = new Misc.CLRegistry();
				string error;
				if (!reg.WriteRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Northwind Vendor\GalviTro WLAN", "Path", CLCommonFunctions.GetAppPath(), out error)) {
					Console.Error.WriteLine("Could not store install path: " + error);
					Environment.ExitCode = 1;
				}
			} catch {

			}
		}

		/// <summary>
		/// Same as SetPath, but it writes to the standalone product's registry key.
		/// </summary>
		static void SetPathStandalone() {
			try {
				Misc.CLRegistry reg = new Misc.CLRegistry();
				string error;
				if (!reg.WriteRegistryKey(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Northwind Vendor\HotSpotManager", "Path", CLCommonFunctions.GetAppPath(), out error)) {
					Console.Error.WriteLine("Could not store install path: " + error);
					Environment.ExitCode = 1;
				}
			} catch {

			}
		}


	}
}
