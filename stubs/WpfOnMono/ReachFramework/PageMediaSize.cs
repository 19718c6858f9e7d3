// Stand-in for the page-size types of ReachFramework.dll (Windows print schema; Mono has none) with the
// members PrintBill's PostScript analysis uses. The enum values are those the program was compiled with.
namespace System.Printing
{
    public enum PageMediaSizeName
    {
        Unknown = 0,
        ISOA3 = 5,
        ISOA4 = 8,
    }

    public sealed class PageMediaSize
    {
        public PageMediaSize(PageMediaSizeName mediaSizeName)
        {
            PageMediaSizeName = mediaSizeName;
        }

        public PageMediaSizeName? PageMediaSizeName { get; private set; }
    }
}
