/*
 * Exception that carries an integer exit code along with an optional message, both passed at
 * construction.
 */
using System;

namespace Aid4Mail5.Tools
{
	public class ExceptionEx : Exception
	{
		public int ExitCode { get; set; }

		public ExceptionEx(int exitCode) : base()
		{
			ExitCode = exitCode;
		}

		public ExceptionEx(string paramName, int exitCode) : base(paramName)
		{
			ExitCode = exitCode;
		}
	}
}
