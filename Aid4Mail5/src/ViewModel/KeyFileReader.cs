/*
 * Loads a registration file of key=value lines into a dictionary, then serves typed lookups from
 * it. The constructor requires the file to exist, and ReadFile fills the dictionary. Each Read
 * overload converts the stored string and returns false with a default value when the key is
 * missing or conversion fails, so calling Read before ReadFile finds nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Aid4Mail5.ViewModel
{
    // ******************************************************************
    //  This class reads direly from the registration file.

    // ******************************************************************

    class KeyFileReader : FileIOBase
    {
        /// <summary>
        /// Keys and values exactly as found in the file, untrimmed and case-sensitive; the first
        /// occurrence of a key wins.
        /// </summary>
        private Dictionary<string, string> _dictionary = new Dictionary<string, string>();

        // ******************************************************************
        public KeyFileReader(string filePath) : base(filePath)
        {
            // Construction fails outright when the file is absent, instead of ReadFile returning
            // -1.
            if (!File.Exists(_filePath))
                throw new IOException("KEY file doesn't exist:\n" + _filePath);
        }

        // ******************************************************************
        public int ReadFile()
        {
            var rc = 0;
            Encoding fileEncoding = null;

            // A false return from GetFileEncoding stops the read with -1 before the file is
            // opened.
            if (!GetFileEncoding(ref fileEncoding))
                return -1;

            try
            {
                var commentPos = 0;
                var line = "";
                var key = "";
                var value = "";
                // Replaces the inherited Lines with the raw file lines; a read error here is
                // caught below and gives -1.
                Lines = File.ReadAllLines(_filePath, fileEncoding).ToList();

                for (var i = 0; i < Lines.Count; i++)
                {
                    // Only truly empty lines are skipped before trimming; whitespace-only lines
                    // trim to "" and then fail the '=' test.
                    if (Lines[i] == "") continue;

                    line = Lines[i].Trim();
                    if (line.StartsWith(";")) continue;

                    commentPos = line.IndexOf("=");
                    if (commentPos > 0)
                    {
                        // Neither part is trimmed: "Name = X" stores key "Name " and value " X",
                        // so lookups must use the exact spacing.
                        key = line.Substring(0, commentPos);
                        value = line.Substring(commentPos + 1, line.Length - commentPos - 1);
                        if (!_dictionary.ContainsKey(key))
                            _dictionary.Add(key, value);
                    }
                }
            }
            catch (Exception)
            {
                rc = -1;
            }

            return rc;
        }

        // ******************************************************************
        public bool Read(string key, out string value)
        {
            var retCode = true;

            try
            {
                // A missing key throws KeyNotFoundException, which is turned into "" and false.
                value = _dictionary[key];
            }
            catch (System.Exception)
            {
                value = "";
                retCode = false;
            }

            return retCode;
        }

        // ******************************************************************
        public bool Read(string key, out int value)
        {
            var retCode = true;

            try
            {
                value = int.Parse(_dictionary[key]);
            }
            catch (System.Exception)
            {
                value = 0;
                retCode = false;
            }

            return retCode;
        }

        // ******************************************************************
        public bool Read(string key, out double value)
        {
            var retCode = true;

            try
            {
                // double.Parse uses the current culture, so the decimal separator it expects
                // depends on the machine.
                value = double.Parse(_dictionary[key]);
            }
            catch (System.Exception)
            {
                value = 0;
                retCode = false;
            }

            return retCode;
        }

        // ******************************************************************
        public bool Read(string key, out bool value)
        {
            var retCode = true;

            try
            {
                var lcValue = _dictionary[key].ToLower();
                // Only "yes", "true" or "1", in any case, give true; any other stored text gives
                // false while the method still returns true.
                value = (lcValue == "yes" || lcValue == "true" || lcValue == "1") ? true : false;
            }
            catch (System.Exception)
            {
                value = false;
                retCode = false;
            }

            return retCode;
        }

        // ******************************************************************
        public bool Read(string key, Type enumType, out Enum value)
        {
            var retCode = true;

            try
            {
                var lcValue = _dictionary[key];
                // The name comparison ignores case, and Enum.Parse also accepts a numeric string
                // or a comma-separated list of names.
                value = (Enum) Enum.Parse(enumType, lcValue, true);
            }
            catch (System.Exception)
            {
                value = null;
                retCode = false;
            }

            return retCode;
        }
    }
}
