using System;

namespace Solvovex.Software
{
    /// <summary>
    /// Represents a enumeration with all recently released .NET Framework versions.
    /// </summary>
    public enum FrameworkVersion
    {
        /// <summary>
        /// The Framework has not been detected. This can be because the Framework is not installed
        /// or because it was not checked for.
        /// </summary>
        NotDetected = 0,
        /// <summary>
        /// The .NET Framework 1.0 has been detected. Version: 1.0.X.(PP)PP.
        /// </summary>
        Fx10 = 1, // WCF
        /// <summary>
        /// The .NET Framework 1.1 has been detected. Version: 1.1.X.(PP)PPP.
        /// </summary>
        Fx11 = 2, // WCF
        /// <summary>
        /// The .NET Framework 2.0 has been detected. Version: 2.0.X.PPPPP.
        /// </summary>
        Fx20 = 3, // WCF
        /// <summary>
        /// The .NET Framework 3.0 has been detected. Version: 3.0.X.PPPPP.
        /// </summary>
        Fx30 = 4, // WCF, WPF, WF, CardSpace
        /// <summary>
        /// The .NET Framework 3.5 has been detected. Version: 3.5.X.PPPPP.
        /// </summary>
        Fx35 = 5, // WCF, WPF, WF, CardSpace
        /// <summary>
        /// The .NET Framework 4.5 has been detected. Version: 4.5.X.PPPPP.
        /// </summary>
        Fx45 = 6, // WCF, WPF, WF, CardSpace
        /// <summary>
        /// The .NET Framework 4.5.1 has been detected. Version: 4.5.1.PPPPP.
        /// </summary>
        Fx451 = 7, // WCF, WPF, WF, CardSpace
        /// <summary>
        /// The .NET Framework 4.5.2 has been detected. Version: 4.5.2.PPPPP.
        /// </summary>
        Fx452 = 8, // WCF, WPF, WF, CardSpace
        /// <summary>
        /// The .NET Framework 4.6 has been detected. Version: 4.6.X.PPPPP.
        /// </summary>
        Fx46 = 9,
    }
}
