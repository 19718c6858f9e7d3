// Part of the client-service stand-in: PrintBill's requests (see ObjMngCommunication in 016_PrintBill).
// The price records of the billed printers are the printbillprice lines of service.txt, each in the string form
// of CLProfessionalPrinterCalculationPrice:
//   ID<PPCSEP>printer<PPCSEP>feature prices<PPCSEP>FromPage<PPCSEP>b/w<PPCSEP>colour<PPCSEP>b/w A3<PPCSEP>colour A3<PPCSEP>always b/w
// A job is priced by the printer's record with the highest FromPage not above its page count; a record with
// "always b/w" bills colour pages as b/w and tells PrintBill that the printer prints no colour. The credit check
// books the price from the stand-in's credit and adds the pages to the counts sent with the printer features.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using AdvancedTCPCommunication;

namespace ClientService
{
    internal static class PrintBillRequests
    {
        public static List<string> PriceRecords = new List<string>();
        private static int sPrintedBW;
        private static int sPrintedColor;

        /// <summary>The answer to one of PrintBill's requests.</summary>
        public static string Handle(string[] data, ref decimal credit)
        {
            bool supportsColor;
            switch (data[0])
            {
                case "REQUESTPROFESSIONALPRINTERFEATURES":
                    return Join("RESPONSEPROFESSIONALPRINTERFEATURES", CommonTCPFunctions.SerializeObject(PriceRecords),
                        sPrintedBW.ToString(), sPrintedColor.ToString());
                case "REQUESTPROFESSIONALPRINTPRICE":
                    decimal price = GetPrice(data[1], int.Parse(data[2]), int.Parse(data[3]), data[4], out supportsColor);
                    return Join("RESPONSEPROFESSIONALPRINTPRICE", price.ToString(CultureInfo.InvariantCulture), supportsColor.ToString());
                case "REQUESTPROFESSIONALCHECKCREDIT":
                    int colour = int.Parse(data[2]), mono = int.Parse(data[3]);
                    decimal amount = GetPrice(data[1], colour, mono, data[4], out supportsColor);
                    if (amount > credit)
                        return Join("RESPONSEPROFESSIONALCHECKCREDIT", "NOCREDIT");
                    credit -= amount;
                    sPrintedBW += mono;
                    sPrintedColor += colour;
                    return Join("RESPONSEPROFESSIONALCHECKCREDIT", "OK");
            }
            return null;
        }

        private static string Join(params string[] fields)
        {
            return string.Join(ServerCommunication.cTXTSep, fields);
        }

        private static decimal GetPrice(string printer, int colour, int mono, string pageSize, out bool supportsColor)
        {
            string[] record = null;
            foreach (string line in PriceRecords)
            {
                string[] fields = Regex.Split(line, "<PPCSEP>");
                if (fields[1] == printer && int.Parse(fields[3]) <= colour + mono && (record == null || int.Parse(fields[3]) > int.Parse(record[3])))
                    record = fields;
            }
            supportsColor = record == null || !bool.Parse(record[8]);
            if (record == null)
                return 0;
            if (!supportsColor)
            {
                mono += colour;
                colour = 0;
            }
            bool a3 = pageSize == "ISOA3";
            return colour * ToDecimal(record[a3 ? 7 : 5]) + mono * ToDecimal(record[a3 ? 6 : 4]);
        }

        private static decimal ToDecimal(string value)
        {
            return decimal.Parse(value.Replace(",", "."), CultureInfo.InvariantCulture);
        }
    }
}
