namespace BaseFunctions.ConvertFunctions
{
    /// <summary>
    /// The conversions of CLConvertFunctions called as extension methods on string
    /// (PrinterCalculationStruct.GetDataFromString).
    /// </summary>
    public static class CLConvertExtensions
    {
        public static bool ConvertObjectToBool(this string value)
        {
            return CLConvertFunctions.ConvertObjectToBool(value);
        }

        public static int ConvertStringToInt(this string value)
        {
            return CLConvertFunctions.ConvertStringToInt(value);
        }
    }
}
