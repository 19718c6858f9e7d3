using System;

namespace GalviTro.CommonDllForDotNet.ObjectManager.Communication
{
    /// <summary>
    /// An answer of the client service, raised by ObjMngCommunication.Action.
    /// PrinterFeaturesReceived: Data1 = base64 serialised List of price records, Data2/Data3 = old black/white and colour counts.
    /// CreditChecked: Data1 = "OK" or "NOCREDIT". PrintPrice: Data1 = price, Data2 = "True"/"False" (printer prints colour).
    /// </summary>
    public class ActionEventArgs : EventArgs
    {
        public enum ActionTypeEnum
        {
            PrinterFeaturesReceived,
            CreditChecked,
            PrintPrice
        }

        public ActionEventArgs(ActionTypeEnum actionType, string data1, string data2, string data3)
        {
            ActionType = actionType;
            Data1 = data1;
            Data2 = data2;
            Data3 = data3;
        }

        public ActionTypeEnum ActionType { get; private set; }

        public string Data1 { get; private set; }

        public string Data2 { get; private set; }

        public string Data3 { get; private set; }
    }
}

namespace GalviTro.AppSeitenWerk.PrintManagement
{
    // named by the using lines of PSPreviewWindow and Tools; nothing they use lives in it
}
