/*
 * Turns any string into a double-quoted JavaScript string literal.
 */
using System.Globalization;
using System.Text;

namespace MachineSpeed.Core;

// Every string that reaches the page goes through here. The apparatus's
// names are player-typed, and the timer runs on every update, so one stray
// quote would rebuild the whole page's script on each of those.
public static class JsText
{
    const char LineSeparator = '\u2028'; // JSON lets these through raw, JavaScript does not.
    const char ParagraphSeparator = '\u2029';

    // A string for the page to read back, so a quote or a backslash in a
    // name can't close the string early.
    public static string Literal(string text)
    {
        var sb = new StringBuilder((text?.Length ?? 0) + 2).Append('"');
        // Null is written as the empty literal "".
        var input = text ?? "";
        for (int i = 0; i < input.Length; i++)
        {
            char c = input[i];
            if (c == '"') { sb.Append("\\\""); continue; }
            if (c == '\\') { sb.Append("\\\\"); continue; }
            if (c >= 0x20 && c != LineSeparator && c != ParagraphSeparator && c != '<')
            { sb.Append(c); continue; }
            sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
        }
        return sb.Append('"').ToString();
    }
}
