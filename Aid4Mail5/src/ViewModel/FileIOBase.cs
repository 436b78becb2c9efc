/*
 * Base for writers that collect plain text lines in memory for the file path given to the
 * constructor.
 */
using System.Collections.Generic;

namespace Aid4Mail5.ViewModel
{
	public abstract class FileIOBase : IOBase
	{
		public List<string> Lines = new List<string>();

		protected FileIOBase(string filePath) : base()
		{
			_filePath = filePath;

			Lines = new List<string>();
		}
	}
}
