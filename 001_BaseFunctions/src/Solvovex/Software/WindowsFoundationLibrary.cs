namespace Solvovex.Software
{
    /// <summary>
    /// Represents an enumeration of the most recently released, basic foundation libraries.
    /// </summary>
    public enum WindowsFoundationLibrary 
    { 
        /// <summary>
        /// The Windows Communication Framework, previously: CIS (Communication Interface Set).
        /// </summary>
        WCF, 
        /// <summary>
        /// The Windows Presentation Framework, previously: Avalon.
        /// </summary>
        WPF, 
        /// <summary>
        /// The Windows Workflow Framework.
        /// </summary>
        WF, 
        /// <summary>
        /// The digital identity toolset CardSpace.
        /// </summary>
        CardSpace 
    }
}
