/*
 * Declares handler delegates for connect, data-arrival and disconnect events, and a data
 * identifier enum with explicit, non-contiguous values.
 */
namespace AdvancedTCPCommunication
{
    public delegate void ConnectEventHandler(object sender, ConnectEventArgs e);

    public delegate void DataArrivalEventHandler(object sender, DataArrivalEventArgs e);

    public delegate void DisConnectEventHandler(object sender, DisConnectEventArgs e);

    public enum DataIdentifierEnum
    {
        Nothing = 0,
        Data = 2,
        ByteData = 5,
    }
}
