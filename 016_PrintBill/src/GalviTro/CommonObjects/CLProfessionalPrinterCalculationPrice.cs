/*
 * Holds a per-printer price set and converts it to and from a delimited string. ToSerializedString
 * writes nine fields in a fixed order, joined by "<PPCSEP>". The third field is the feature price
 * list, in which each FeaturePrice is serialized with its own "<PPCFPSEP>" separator and followed
 * by "<.-.>". FromSerializedString splits on the same markers and fills the fields by position.
 * Numbers are written with the invariant culture and read back through zero-defaulting converters.
 * A missing or unparsable numeric field therefore becomes zero instead of failing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace GalviTro.CommonObjects
{
    [Serializable]
    public class CLProfessionalPrinterCalculationPrice
    {
        #region Variables
        /// <summary>
        /// Distinct from the FeaturePrice separator, so the nested list field survives the outer
        /// split intact.
        /// </summary>
        private static string Separator = "<PPCSEP>";
        private static string ObjectSeparator = "<.-.>";
        #endregion

        #region Constructors
        public CLProfessionalPrinterCalculationPrice()
        {

        }
        #endregion

        #region Properties
        public int ID { get; set; }
        public string PrinterName { get; set; }
        public List<FeaturePrice> FeaturePrices { get; set; }
        public int FromPage { get; set; }
        public decimal PriceBlackWhite { get; set; }
        public decimal PriceColor { get; set; }
        public decimal PriceBlackWhiteA3 { get; set; }
        public decimal PriceColorA3 { get; set; }
        public bool UseAlwayBlackWhite { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// The field order here must match the indices read in FromSerializedString: ID, name,
        /// features, FromPage, the four prices, then the flag.
        /// </summary>
        public string ToSerializedString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ID.ToString());
            sb.Append(Separator);
            sb.Append(PrinterName);
            sb.Append(Separator);
            sb.Append(ToSerializedFeaturePricesString(FeaturePrices));
            sb.Append(Separator);
            sb.Append(FromPage);
            sb.Append(Separator);
            sb.Append(ConvertDecimalToString(PriceBlackWhite));
            sb.Append(Separator);
            sb.Append(ConvertDecimalToString(PriceColor));
            sb.Append(Separator);
            sb.Append(ConvertDecimalToString(PriceBlackWhiteA3));
            sb.Append(Separator);
            sb.Append(ConvertDecimalToString(PriceColorA3));
            sb.Append(Separator);
            // Writes "True" or "False", which Convert.ToBoolean reads back.
            sb.Append(UseAlwayBlackWhite.ToString());
            return sb.ToString();
        }
        public static CLProfessionalPrinterCalculationPrice FromSerializedString(string serialized)
        {
            if(string.IsNullOrEmpty(serialized))
            {
                return null;
            }
            // Regex.Split treats the separator as a pattern. This one contains no metacharacters,
            // so it matches literally.
            string[] data = System.Text.RegularExpressions.Regex.Split(serialized, Separator);
            CLProfessionalPrinterCalculationPrice rtnObj = new CLProfessionalPrinterCalculationPrice();
            // Each field is read only if enough parts exist, so a shorter string leaves the later
            // properties at their defaults.
            if (data.Length >= 1)
                rtnObj.ID = ConvertStringToInt(data[0]);
            if (data.Length >= 2)
                rtnObj.PrinterName = data[1];
            if (data.Length >= 3)
                rtnObj.FeaturePrices = FromSerializedFeaturePriceString(data[2]);
            if (data.Length >= 4)
                rtnObj.FromPage = ConvertStringToInt(data[3]);
            if (data.Length >= 5)
                rtnObj.PriceBlackWhite = ConvertStringToDecimal(data[4]);
            if (data.Length >= 6)
                rtnObj.PriceColor = ConvertStringToDecimal(data[5]);
            if (data.Length >= 7)
                rtnObj.PriceBlackWhiteA3 = ConvertStringToDecimal(data[6]);
            if (data.Length >= 8)
                rtnObj.PriceColorA3 = ConvertStringToDecimal(data[7]);
            // Not guarded like the numeric fields: text other than a case-insensitive "true" or
            // "false" makes Convert.ToBoolean throw.
            if (data.Length >= 9)
                rtnObj.UseAlwayBlackWhite = Convert.ToBoolean(data[8]);

            return rtnObj;
        }

        private static List<FeaturePrice> FromSerializedFeaturePriceString(string serialized)
        {
            if (string.IsNullOrEmpty(serialized))
            {
                return new List<FeaturePrice>();
            }
            // In a regex the dots in "<.-.>" match any single character.
            string[] data = System.Text.RegularExpressions.Regex.Split(serialized, ObjectSeparator);
            List<FeaturePrice> rtnObj = new List<FeaturePrice>();
            foreach(string featurePrice in data)
            {
                // The trailing separator leaves an empty final part.
                // FeaturePrice.FromSerializedString returns null for it, so it is skipped. For
                // example, "A<PPCFPSEP>1.5<.-.>" yields one feature, A, priced at 1.5.
                FeaturePrice feature = FeaturePrice.FromSerializedString(featurePrice);
                if(feature != null)
                    rtnObj.Add(feature);
            }
            return rtnObj;
        }
        private string ToSerializedFeaturePricesString(List<FeaturePrice> featurePrices)
        {
            // A null list serializes as empty text, which reads back as an empty list rather than
            // null.
            if (featurePrices == null)
            {
                return "";
            }
            StringBuilder rtnObj = new StringBuilder();
            
            foreach(FeaturePrice price in featurePrices)
            {
                rtnObj.Append(price.ToSerializedString());
                rtnObj.Append(ObjectSeparator);
            }

            return rtnObj.ToString();
        }


        public static string ConvertDecimalToString(decimal value)
        {
            try
            {
                // The invariant culture always writes a dot as the decimal mark, which
                // ConvertStringToDecimal accepts.
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return "0";
            }
        }
        public static int ConvertStringToInt(string value)
        {
            try
            {
                if (value == null || value == "")
                {
                    return 0;
                }
                // Any format or overflow failure is caught and reported as 0.
                return Convert.ToInt32(value);
            }
            catch
            {
                return 0;
            }
        }
        public static decimal ConvertStringToDecimal(string value)
        {
            try
            {
                if (value == null || value == "")
                {
                    return decimal.Zero;
                }
                // A comma is turned into a dot before the invariant-culture parse, so "0,25" reads
                // as 0.25.
                value = value.Replace(",", ".");
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return decimal.Zero;
            }
        }

        #endregion

        #region Subclass
        /// <summary>
        /// A single named surcharge that the printer price carries in its FeaturePrices list.
        /// </summary>
        [Serializable]
        public class FeaturePrice
        {
            #region Variables
            private static string Separator = "<PPCFPSEP>";
            private static string ObjectSeparator = "<.-.>";
            #endregion

            #region Constructors
            public FeaturePrice()
            {

            }
            #endregion

            #region Properties
            public string FeatureName { get; set; }
            public decimal AdditionalPrice { get; set; }
            #endregion

            #region Methods
            public string ToSerializedString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(FeatureName);
                sb.Append(Separator);
                // Reuses the outer class's invariant formatting, so prices round-trip through the
                // outer converter.
                sb.Append(CLProfessionalPrinterCalculationPrice.ConvertDecimalToString(AdditionalPrice));
                return sb.ToString();
            }
            public static FeaturePrice FromSerializedString(string serialized)
            {
                if (string.IsNullOrEmpty(serialized))
                {
                    return null;
                }
                string[] data = System.Text.RegularExpressions.Regex.Split(serialized, Separator);
                FeaturePrice rtnObj = new FeaturePrice();
                // A part without a price leaves AdditionalPrice at zero, and an unparsable price
                // also becomes zero.
                if (data.Length >= 1)
                    rtnObj.FeatureName = data[0];
                if (data.Length >= 2)
                    rtnObj.AdditionalPrice = CLProfessionalPrinterCalculationPrice.ConvertStringToDecimal(data[1]);
                return rtnObj;
            }
            #endregion
        }
        #endregion
    }
}
