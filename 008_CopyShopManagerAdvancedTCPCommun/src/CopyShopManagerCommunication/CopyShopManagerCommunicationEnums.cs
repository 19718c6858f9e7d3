using System.Linq;

namespace CopyShopManagerCommunication
{
  public class CopyShopManagerCommunicationEnums
  {
    /*
     * Important: add comment with start parameter 'ServerToClient' or 'ClientToServer' (or 'NotUsed')! Every enum value should 'match' with one of these makers.
     */


    /// <summary>
    /// Commands sent from the shop manager to the monitor
    /// 
    /// If you add a new enum value, please use this command description as first comment before its value. 
    /// Start with 'ServerToClient' or 'ClientToServer' or 'NotUsed' to indicate direction or usage..
    /// Separate with '|' the operator().
    /// 
    ///  NOTE: Please keep comment 'short'!
    /// </summary>
    public enum CommandCSMToMonitor
    {
      /// <summary>
      /// undefined command, should never be used
      /// 
      /// unkown
      /// </summary>
      Undefined = 0,

      /// <summary>
      /// 
      /// ServerToClient | CSM | SendDevicesData
      /// </summary>
      DevicesData,

      /// <summary>
      /// 
      /// ServerToClient | CSM | MonitorRemoveDevice
      /// </summary>
      RemoveDevice,


      /// <summary>
      /// 
      /// ServerToClient | CSM | MonitorCSMMaxMonitorCountReached
      /// </summary>
      MaxMonitorCountReached

    }//End CommandCSMToMonitor
  }
}
