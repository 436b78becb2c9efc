/*
 * Base for INI file handling. It keeps parsed lines as Line records and offers static helpers that
 * wrap a value in double quotes when it starts or ends with a space, tab or quote character, and
 * that strip a matching pair of quotes again.
 */
using System.Collections.Generic;

namespace Aid4Mail5.ViewModel
{
	abstract public class IniFileIOBase : IOBase
	{
		/// <summary>
		/// Also quotes values that start with [ or end with ], so [x] becomes "[x]". Null and empty
		/// values pass through unchanged.
		/// </summary>
		public static string AddQuotesInList(string value)
		{
			if (value?.Length > 0)
			{
				char first = value[0];
				char last = value[value.Length - 1];

				if (first == '[' || first == ' ' || first == '\t' || first == '\'' || first == '"' || last == ']' || last == ' ' || last == '\t' || last == '\'' || last == '"')
					value = "\"" + value + "\"";
			}

			return value;
		}
		public static string AddQuotes(string value)
		{
			if (value?.Length > 0)
			{
				char first = value[0];
				char last = value[value.Length - 1];

				if (first == ' ' || first == '\t' || first == '\'' || first == '"' || last == ' ' || last == '\t' || last == '\'' || last == '"')
					value = "\"" + value + "\"";
			}

			return value;
		}

		/// <summary>
		/// Strips one pair only when both ends are the same kind of quote: 'a' becomes a, while 'a"
		/// and single characters stay as they are.
		/// </summary>
		public static string RemoveQuotes(string value)
		{
			if (value?.Length > 1)
			{
				char first = value[0];
				char last = value[value.Length - 1];

				if (first == '\'' && last == '\'' || first == '"' && last == '"')
					value = value.Substring(1, value.Length - 2);
			}

			return value;
		}

		public struct Line
		{ 
			public LINE_TYPE lineType;
			public string originalLine;
			public string lcFullKey;
			public string key;
			public string value;

			public Line(LINE_TYPE lineType = LINE_TYPE.NONE, string originalLine = "", string lcFullKey = "", string key = "", string value = "")
			{
				this.lineType = lineType;
				this.originalLine = originalLine;

				this.lcFullKey = lcFullKey;
				this.key = key;
				this.value = value;
			}

		}

		public List<Line> Lines = new List<Line>();

		protected IniFileIOBase(string filePath) : base()
		{
			_filePath = filePath;

			Lines = new List<Line>();
		}
	}
}
