// Stand-in for the map program (GisMap) that loads the plug-in: its log, its link to the meeting
// client program, and its text helpers. Only the members the plug-in uses.
using System;
using System.Globalization;
using System.Xml;

namespace DORTATEC
{
    /// <summary>
    /// The error log, written to standard error.
    /// </summary>
    public static class ErrorsAccess
    {
        public static void Write(Exception ex)
        {
            Console.Error.WriteLine(ex);
        }

        public static void WriteStr(string strMessage)
        {
            Console.Error.WriteLine(strMessage);
        }
    }

    /// <summary>
    /// Hands messages to the meeting client program; here each goes to standard output, one line each.
    /// </summary>
    public static class PublicMessage
    {
        public static void CallClientMain(XmlNode xmlNodeMessage)
        {
            Console.WriteLine(xmlNodeMessage.OuterXml);
        }
    }

    public static class CommonTools
    {
        public static bool IsNum(string strText)
        {
            double dValue;
            return double.TryParse(strText, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue);
        }
    }
}
