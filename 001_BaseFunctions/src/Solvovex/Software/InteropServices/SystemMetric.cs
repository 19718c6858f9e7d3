namespace Solvovex.Software.InteropServices
{
    /// <summary>
    /// Index of a system metric for GetSystemMetrics (user32).
    /// </summary>
    internal enum SystemMetric
    {
        SM_CXSCREEN = 0,
        SM_CYSCREEN = 1
    }
}
