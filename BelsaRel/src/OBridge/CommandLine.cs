/*
 * Parses the parameter text of an OBridge command into at most one FirstParameter, always clearing
 * SecondParameter.
 */
using System;

namespace BelsaRel.OBridge
{
    public class CommandLine : BridgeApp.CommandLine
    {
        protected override void ParseParameters(string text)
        {
            SecondParameter = null;

            // Blank or whitespace-only text means no parameter.
            if (string.IsNullOrWhiteSpace(text))
            {
                FirstParameter = null;
                return;
            }

            if (Tools.String.IsInDoubleQuotes(text))
            {
                // Stripping the quotes lets a path with spaces be one parameter. Empty quotes
                // count as none.
                text = text.Substring(1, text.Length - 2);
                FirstParameter = (text == "") ? null : text;
            }
            else
            {
                // Split() breaks on any whitespace, so an unquoted C:\My Files\a.pst gives two
                // words and throws.
                var words = text.Split();
                switch (words.Length)
                {
                    case 1:
                        FirstParameter = words[0];
                        break;
                    default:
                        throw new ArgumentException("OBridge command lines can only have 1 parameter");
                }
            }
        }
    }
}
