using System;
using EldaTor;

// The native EldaTor component reports a touch as an int; a caller turns it into TOUCH_TYPES and back.
// Arguments: raw values as the component would report them (default: 0 to 5).
class Program
{
    static void Main(string[] args)
    {
        string[] raw = args.Length > 0 ? args : new[] { "0", "1", "2", "3", "4", "5" };
        foreach (string r in raw)
        {
            int value = int.Parse(r);
            Console.WriteLine(value + " -> " + (Enum.IsDefined(typeof(TOUCH_TYPES), value) ? ((TOUCH_TYPES)value).ToString() : "not a touch type"));
        }
        Console.WriteLine("value passed for TOUCH_TYPE_UP: " + (int)TOUCH_TYPES.TOUCH_TYPE_UP);
        Console.WriteLine("parsed \"TOUCH_TYPE_DOWN\": " + (int)(TOUCH_TYPES)Enum.Parse(typeof(TOUCH_TYPES), "TOUCH_TYPE_DOWN"));
    }
}
