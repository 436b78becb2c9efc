/*
 * Holds log lines for display as progress or error entries. Each entry carries fixed text that is
 * set once in its constructor.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Aid4Mail5.ViewModel
{
    public class LogCollection : ObservableCollection<LogLine>
    {
        /// <summary>
        /// This override keeps its own handler list. NotifyCollectionChanged raises it with a
        /// single Reset, which tells bound views to re-read the whole collection at once. It does
        /// nothing when no handler is attached.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;
        public void NotifyCollectionChanged()
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }

    public abstract class LogLine
    {
        public LogLine(string text)
        {
            Text = text;
        }
        
        public string Text
        {
            get { return _text; }
            private set
            {
                if (_text != value)
                {
                    _text = value;
                }
            }
        }

        private string _text;
    }

    public class ProgressLogLine : LogLine 
    {
        public ProgressLogLine(string text) : base(text) { }
    }

    public class ErrorLogLine : LogLine
    {
        public ErrorLogLine(string text)  : base(text) { }
    }
}
