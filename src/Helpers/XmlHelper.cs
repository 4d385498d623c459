using System.Linq;
using System.Xml;

namespace Common.Data.Helpers;

public static class XmlHelper
{
    /// <summary>
    /// Drops the characters XML cannot hold, such as control characters other than tab, line feed
    /// and carriage return; null stays null.
    /// </summary>
    public static string SanitizeXmlString(string text)
    {
        return text == null ? null : new string(text.Where(c => XmlConvert.IsXmlChar(c) || char.IsSurrogate(c)).ToArray());
    }
}
