/*
 * Abstract base for a mail file that keeps the path given at construction, rejecting null. It
 * derives the file name from that path on first read and caches it, while subclasses set the open,
 * editable and format state.
 */
using System;
using System.IO;

namespace BelsaRel.Outlook
{
    public abstract class File
    {
        private string _name;
        public string Path { get; private set; }
        public string Name
        {
            get
            {
                // Computing the name once is enough because Path has a private setter and is only
                // assigned in the constructor.
                if (_name == null) _name = System.IO.Path.GetFileName(Path);
                return _name;
            }
        }
        public bool IsOpen { get; protected set; }
        public bool IsEditable { get; protected set; }
        public FileFormat Format { get; protected set; }
        protected File(string filePath)
        {
            if (filePath == null) throw new ArgumentNullException("filePath", "The file path is missing");
            Path = filePath;
        }
        protected abstract void OpenAsReadOnly();
    }   
}
