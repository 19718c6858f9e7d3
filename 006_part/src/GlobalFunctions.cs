namespace ClientResources
{
    /// <summary>
    /// The skin's resource functions (ICResources) under the name the print preview uses
    /// (CLXPSPreview: using ICResources = ClientResources.GlobalFunctions).
    /// </summary>
    public class GlobalFunctions : ICResources
    {
    }
}
