/*
 * Holds one protocol line read from standard input and splits it into an ID, an object word, a
 * command word and up to two parameters. Read replaces the content, which clears every parsed
 * field. Parse then fills ID, Object and Command itself and hands the remaining text to the
 * subclass's ParseParameters. Blank lines and lines starting with // are left unparsed.
 */
namespace BelsaRel.BridgeApp
{
    public abstract class CommandLine
    {
        private string? _content;

        public string? Content
        {
            get
            {
                return this._content;
            }
            // Assigning new content trims it and clears all parsed tokens, so values from the
            // previous line never carry over.
            private set
            {
                this._content = value?.Trim();
                this.IsParsed = false;
                this.ID = null;
                this.Object = null;
                this.Command = null;
                this.FirstParameter = null;
                this.SecondParameter = null;
            }
        }

        public string ID { get; private set; }
        public string Object { get; private set; }
        public string Command { get; private set; }
        public string FirstParameter { get; protected set; }
        public string SecondParameter { get; protected set; }
        /// <summary>
        /// Counts from the first parameter, so a second parameter with no first one still gives 0.
        /// </summary>
        public int ParameterCount
        {
            get
            {
                if (this.FirstParameter == null)
                {
                    return 0;
                }
                if (this.SecondParameter == null)
                {
                    return 1;
                }
                return 2;
            }
        }
        public bool IsReading { get; private set; }
        public bool IsRead { get; private set; }
        public bool IsParsed { get; private set; }
        public bool IsBlank { get { return string.IsNullOrWhiteSpace(this.Content); } }
        public bool IsComment { get { return this.Content?.StartsWith("//") ?? false; } }

        private bool MandatoryTokensSet { get { return (this.Command is not null); } }

        protected abstract void ParseParameters(string text);

        /// <summary>
        /// At end of input Console.ReadLine returns null, which leaves Content null and the line
        /// blank.
        /// </summary>
        public void Read()
        {
            this.Content = null;
            this.IsRead = false;
            this.IsReading = true;
            this.Content = System.Console.ReadLine();
            this.IsReading = false;
            this.IsRead = true;
        }

        /// <summary>
        /// The first three whitespace-separated tokens become ID, Object and Command. Once all
        /// three are set, the rest of the line from the next non-space character is handed to
        /// ParseParameters, which ends the loop.
        /// </summary>
        public void Parse()
        {
            if (!this.IsBlank && !this.IsComment)
            {
                this.IsParsed = false;
                int firstCharIndex = -1;
                // The ParameterCount test ends the loop once parameters are set.
                for (int charIndex = 0; charIndex < this.Content.Length && this.ParameterCount == 0; charIndex++)
                {
                    bool charIsWhiteSpace = char.IsWhiteSpace(this.Content[charIndex]);
                    bool lastChar = (charIndex == this.Content.Length - 1);

                    // A token ends at whitespace or at the line's last character, and at the last
                    // character the length counts that character too. In "A1 app exit", A1 and app
                    // end at spaces, while exit starts at index 7 and ends at the final t, index
                    // 10, giving length 10 - 7 + 1 = 4.
                    if ((charIsWhiteSpace || lastChar) && firstCharIndex >= 0)
                    {
                        int tokenLength = (lastChar) ? charIndex - firstCharIndex + 1 : charIndex - firstCharIndex;
                        string token = this.Content.Substring(firstCharIndex, tokenLength);

                        this.SetMandatoryToken(token);

                        firstCharIndex = -1;
                    }
                    else if (!charIsWhiteSpace && firstCharIndex < 0)
                    {
                        firstCharIndex = charIndex;

                        // The first non-space character after the third token starts the parameter
                        // text, so "A1 file open x y" hands "x y" to ParseParameters.
                        if (this.MandatoryTokensSet)
                        {
                            string parameters = Content.Substring(firstCharIndex);
                            this.ParseParameters(parameters);
                            break;
                        }
                        // A one-character last token ends where it starts.
                        if (lastChar)
                        {
                            this.SetMandatoryToken(this.Content.Substring(firstCharIndex));
                        }
                    }
                }
                // IsParsed is set before the check below, so it is true even when the line is
                // rejected for having fewer than three tokens.
                this.IsParsed = true;

                if (!this.MandatoryTokensSet)
                {
                    throw new System.ArgumentException("Command lines must have an ID, Object and Command");
                }
            }
        }

        /// <summary>
        /// Fills ID, Object and Command in that order, one per call.
        /// </summary>
        private void SetMandatoryToken(string token)
        {
            if (string.IsNullOrWhiteSpace(token))
            {
                throw new System.ArgumentException("The specified token has no value");
            }

            if (this.ID == null)
            {
                this.ID = token;
            }
            else if (this.Object == null)
            {
                this.Object = token;
            }
            else if (this.Command == null)
            {
                this.Command = token;
            }
            else
            {
                throw new System.InvalidOperationException("Mandatory tokens have already been set");
            }
        }
    }
}
