// Namespaces named only in using directives (CLXPSPreview.cs, CLPrinterPreview.cs); nothing in them is used.
namespace LocalDB.SQLExtensions { }
namespace BaseFunctions.RegistryFunctions { }
namespace BaseFunctions.CommunicationDataClasses { }
namespace FileConverter { }
