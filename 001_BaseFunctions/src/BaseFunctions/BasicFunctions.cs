using System;
using System.Net.Mail;
using System.Windows.Forms;
using System.Security.Cryptography;
using Solvovex.Software.InteropServices;
using Solvovex.Software;
using Microsoft.Win32;
using System.Security.Principal;
using System.Management; // === für WMI auf lokalem System === //
using System.Net.NetworkInformation;
using HelperClasses;

namespace BaseFunctions
{
    #region public enum

    /// <summary>
    /// Unterstützte Sprachen
    /// </summary>
    [Flags()]
    public enum LanguageEnum
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Czech
        /// </summary>
        Czech = 1,

        /// <summary>
        /// German
        /// </summary>
        German = 2,

        /// <summary>
        /// Englisch
        /// </summary>
        Englisch = 4,

        /// <summary>
        /// Spanish
        /// </summary>
        Spanish = 8,

        /// <summary>
        /// French
        /// </summary>
        French = 16,

        /// <summary>
        /// Italian
        /// </summary>
        Italian = 32,

        /// <summary>
        /// Dutch
        /// </summary>
        Dutch = 64,

        /// <summary>
        /// Norwegian
        /// </summary>
        Norwegian = 128,

        /// <summary>
        /// Polish
        /// </summary>
        Polish = 256,

        /// <summary>
        /// Portuguese	
        /// </summary>
        Portuguese = 512,

        /// <summary>
        /// Turkish
        /// </summary>
        Turkish = 1024,

        /// <summary>
        /// Greek
        /// </summary>
        Greek = 2048,

        /// <summary>
        /// English
        /// </summary>
        English = Englisch,

        /// <summary>
        /// Swedish
        /// </summary>
        Swedish = 4096,

        /// <summary>
        /// Afghans
        /// </summary>
        Afghans = 8192,

        /// <summary>
        /// Croatian
        /// </summary>
        Croatian = 16384
    }

    /// <summary>
    /// Ausgabeformate einer Produktversion
    /// </summary>
    public enum ProductVersionFormat
    {
        /// <summary>
        /// Main version
        /// </summary>
        MainVersion = 1,

        /// <summary>
        /// Minor version
        /// </summary>
        MinorVersion = 2,

        /// <summary>
        /// Build number
        /// </summary>
        BuildNumber = 3,

        /// <summary>
        /// Part number
        /// </summary>
        PartNumber = 4,

        /// <summary>
        /// Main.Minor
        /// </summary>
        MainMinor = 5,

        /// <summary>
        /// Main.Minor.Build
        /// </summary>
        MainMinorBuild = 6,

        /// <summary>
        /// Main.Minor.Build.Part
        /// </summary>
        MainMinorBuildPart = 7
    }

    #endregion
}
