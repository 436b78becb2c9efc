/*
 * Holds the counters of a processing run as bindable properties and turns them into display text.
 * Each setter stores its value and raises change notifications for itself and for some of the
 * derived strings it feeds. Those strings include grouped counts, "x of y items" text, sizes
 * scaled by powers of 1000, and brushes that mark failures. Progress_PropertyChanged refreshes the
 * derived strings that setters do not raise themselves; the constructor attaches it to this
 * object's own PropertyChanged event. Clear resets every value through its setter so that bound
 * views redraw, and a palette contrast change re-raises the two brush properties.
 */
using System;
using System.Linq;
using System.ComponentModel;
using MVVM;
using System.Windows.Media;
using Aid4Mail5.Tools;

namespace Aid4Mail5.ViewModel
{
   public class Progress : Base_VM
   {
      private MainWindow_VM _mainWindow_VM;
      public ProgressData ProgressData;

      #region member

      private int _totalItems;
      private long _sourceSize;
      private int _percentProcessed;
      private long _bytesProcessed;
      private String _itemName;
      private double _itemsPerSecond;

      private int _itemsProcessed;
      private int _itemsCompleted;
      private int _itemsSkipped;
      private int _itemsFailed;
      private String _folderName;
      private long _folderSize;
      private int _folderItems;
      private int _folderProcessed;
      private int _folderPercent;
      private long _folderBytesProcessed;
      private int _foldersProcessed;
      private int _foldersCompleted;
      private int _foldersFailed;
      private int _foldersSkipped;
      private int _foldersSkippedFilter;
      private int _foldersSkippedIncremental;
      private int _foldersSkippedInvalid;
      private int _foldersSkippedUnprocessed;
      private int _itemsSkippedFilter;
      private int _itemsSkippedIncremental;
      private int _itemsSkippedInvalid;
      private int _itemsSkippedUnprocessed;
      private int _skippedUnprocessed;

      private int _errorSource;
      private int _errorTarget;
      private int _errorOther;

      /// <summary>
      /// Elapsed run time in whole seconds; ElapsedTimeToString turns it into a TimeSpan with
      /// TimeSpan.FromSeconds.
      /// </summary>
      private int _elapsedTime;
      /// <summary>
      /// Kept as ready-made text, so any formatting of the remaining time happens before it is
      /// assigned.
      /// </summary>
      private String _secondsRemaining;
      private double _bytesPerSecond;
      private String _mailStoreName;
      #endregion

      /// <summary>
      /// The order of steps matters: the relay handler is attached before Clear runs, so the
      /// notifications Clear raises also refresh the derived strings.
      /// </summary>
      public Progress(MainWindow_VM mainWindow_VM)
      {
         _mainWindow_VM = mainWindow_VM;
         // When the palette contrast changes, the failure brushes must be fetched again even
         // though no counter changed.
         Palette.Instance.ContrastModified += Progress_ContrastModified;
         // Listens to its own notifications so that a change to a raw value such as ItemsProcessed
         // or FolderProcessed also raises the formatted strings built from it.
         this.PropertyChanged += Progress_PropertyChanged;
         // Starts every counter at zero and every text at an empty string rather than null.
         Clear();
      }

      /// <summary>
      /// Re-raising the brush properties makes bindings call their getters again, which pick
      /// FgError or FgText from the palette as it now stands.
      /// </summary>
      private void Progress_ContrastModified(object sender, EventArgs e)
      {
         NotifyPropertyChanged("ItemsFailedColor");
         NotifyPropertyChanged("FoldersFailedColor");
      }

      /// <summary>
      /// Raises FrmtItemsSoFar as well, because that text adds an "of N" part only while TotalItems
      /// is nonzero.
      /// </summary>
      public int TotalItems { get { return _totalItems; } set { _totalItems = value; NotifyPropertyChanged("TotalItems"); NotifyPropertyChanged("FrmtItemsSoFar"); } }
      public long SourceSize { get { return _sourceSize; } set { _sourceSize = value; NotifyPropertyChanged("SourceSize"); } }
      public int PercentProcessed { get { return _percentProcessed; } set { _percentProcessed = value; NotifyPropertyChanged("PercentProcessed"); } }
      public long BytesProcessed { get { return _bytesProcessed; } set { _bytesProcessed = value; NotifyPropertyChanged("BytesProcessed"); } }

      /// <summary>
      /// The setter raises only the raw value and its grouped form; FrmtItemsSoFar and BytesSoFar
      /// are raised through the ItemsProcessed case in Progress_PropertyChanged.
      /// </summary>
      public int ItemsProcessed { get { return _itemsProcessed; } set { _itemsProcessed = value; NotifyPropertyChanged("ItemsProcessed"); NotifyPropertyChanged("FrmtItemsProcessed"); } }
      /// <summary>
      /// "{0:#,##0}" groups thousands with the current culture's separator and always shows at
      /// least one digit, so 1234567 becomes "1,234,567" under en-US and 0 becomes "0".
      /// </summary>
      public String FrmtItemsProcessed { get { return String.Format("{0:#,##0}", _itemsProcessed); } }
      public int ItemsCompleted { get { return _itemsCompleted; } set { _itemsCompleted = value; NotifyPropertyChanged("ItemsCompleted"); NotifyPropertyChanged("FrmtItemsCompleted"); } }
      public String FrmtItemsCompleted { get { return String.Format("{0:#,##0}", _itemsCompleted); } }
      public int ItemsSkipped { get { return _itemsSkipped; } set { _itemsSkipped = value; NotifyPropertyChanged("ItemsSkipped"); NotifyPropertyChanged("FrmtItemsSkipped"); } }
      public String FrmtItemsSkipped { get { return String.Format("{0:#,##0}", _itemsSkipped); } }
      public int ItemsSkippedIncremental { get { return _itemsSkippedIncremental; } set { _itemsSkippedIncremental = value; NotifyPropertyChanged("ItemsSkippedIncremental"); NotifyPropertyChanged("FrmtItemsSkippedIncremental"); } }
      public String FrmtItemsSkippedIncremental { get { return String.Format("{0:#,##0}", _itemsSkippedIncremental); } }
      public int ItemsSkippedInvalid { get { return _itemsSkippedInvalid; } set { _itemsSkippedInvalid = value; NotifyPropertyChanged("ItemsSkippedInvalid"); NotifyPropertyChanged("FrmtItemsSkippedInvalid"); } }
      public String FrmtItemsSkippedInvalid { get { return String.Format("{0:#,##0}", _itemsSkippedInvalid); } }
      public int ItemsSkippedUnprocessed { get { return _itemsSkippedUnprocessed; } set { _itemsSkippedUnprocessed = value; NotifyPropertyChanged("ItemsSkippedUnprocessed"); NotifyPropertyChanged("FrmtItemsSkippedUnprocessed"); } }
      public String FrmtItemsSkippedUnprocessed { get { return String.Format("{0:#,##0}", _itemsSkippedUnprocessed); } }
      /// <summary>
      /// Also raises ItemsFailedColor, because the brush flips once the count moves between zero
      /// and nonzero.
      /// </summary>
      public int ItemsFailed { get { return _itemsFailed; } set { _itemsFailed = value; NotifyPropertyChanged("ItemsFailed"); NotifyPropertyChanged("ItemsFailedColor"); NotifyPropertyChanged("FrmtItemsFailed"); } }
      /// <summary>
      /// Any failure count above zero gives the error brush; zero or a negative value gives the
      /// normal text brush.
      /// </summary>
      public SolidColorBrush ItemsFailedColor { get { return _itemsFailed > 0 ? Palette.Instance.FgError : Palette.Instance.FgText; } }
      public String FrmtItemsFailed { get { return String.Format("{0:#,##0}", _itemsFailed); } }

      public int FoldersProcessed { get { return _foldersProcessed; } set { _foldersProcessed = value; NotifyPropertyChanged("FoldersProcessed"); NotifyPropertyChanged("FrmtFoldersProcessed"); } }
      public String FrmtFoldersProcessed { get { return String.Format("{0:#,##0}", _foldersProcessed); } }
      public int FoldersCompleted { get { return _foldersCompleted; } set { _foldersCompleted = value; NotifyPropertyChanged("FoldersCompleted"); NotifyPropertyChanged("FrmtFoldersCompleted"); } }
      public String FrmtFoldersCompleted { get { return String.Format("{0:#,##0}", _foldersCompleted); } }
      public int FoldersSkipped { get { return _foldersSkipped; } set { _foldersSkipped = value; NotifyPropertyChanged("FoldersSkipped"); NotifyPropertyChanged("FrmtFoldersSkipped"); } }
      public String FrmtFoldersSkipped { get { return String.Format("{0:#,##0}", _foldersSkipped); } }
      /// <summary>
      /// Follows the same pattern as ItemsFailed: the setter raises the brush so the folder failure
      /// count changes colour as soon as it leaves zero.
      /// </summary>
      public int FoldersFailed { get { return _foldersFailed; } set { _foldersFailed = value; NotifyPropertyChanged("FoldersFailed"); NotifyPropertyChanged("FoldersFailedColor"); NotifyPropertyChanged("FrmtFoldersFailed"); } }
      public SolidColorBrush FoldersFailedColor { get { return _foldersFailed > 0 ? Palette.Instance.FgError : Palette.Instance.FgText; } }
      public String FrmtFoldersFailed { get { return String.Format("{0:#,##0}", _foldersFailed); } }
      public int FoldersSkippedFilter { get { return _foldersSkippedFilter; } set { _foldersSkippedFilter = value; NotifyPropertyChanged("FoldersSkippedFilter"); NotifyPropertyChanged("FrmtFoldersSkippedFilter"); } }
      public String FrmtFoldersSkippedFilter { get { return String.Format("{0:#,##0}", _foldersSkippedFilter); } }
      public int FoldersSkippedIncremental { get { return _foldersSkippedIncremental; } set { _foldersSkippedIncremental = value; NotifyPropertyChanged("FoldersSkippedIncremental"); NotifyPropertyChanged("FrmtFoldersSkippedIncremental"); } }
      public String FrmtFoldersSkippedIncremental { get { return String.Format("{0:#,##0}", _foldersSkippedIncremental); } }
      public int FoldersSkippedInvalid { get { return _foldersSkippedInvalid; } set { _foldersSkippedInvalid = value; NotifyPropertyChanged("FoldersSkippedInvalid"); NotifyPropertyChanged("FrmtFoldersSkippedInvalid"); } }
      public String FrmtFoldersSkippedInvalid { get { return String.Format("{0:#,##0}", _foldersSkippedInvalid); } }
      public int FoldersSkippedUnprocessed { get { return _foldersSkippedUnprocessed; } set { _foldersSkippedUnprocessed = value; NotifyPropertyChanged("FoldersSkippedUnprocessed"); NotifyPropertyChanged("FrmtFoldersSkippedUnprocessed"); } }
      public String FrmtFoldersSkippedUnprocessed { get { return String.Format("{0:#,##0}", _foldersSkippedUnprocessed); } }
      public int ItemsSkippedFilter { get { return _itemsSkippedFilter; } set { _itemsSkippedFilter = value; NotifyPropertyChanged("ItemsSkippedFilter"); NotifyPropertyChanged("FrmtItemsSkippedFilter"); } }
      public String FrmtItemsSkippedFilter { get { return String.Format("{0:#,##0}", _itemsSkippedFilter); } }
      public int SkippedUnprocessed { get { return _skippedUnprocessed; } set { _skippedUnprocessed = value; NotifyPropertyChanged("SkippedUnprocessed"); NotifyPropertyChanged("FrmtSkippedUnprocessed"); } }
      public String FrmtSkippedUnprocessed { get { return String.Format("{0:#,##0}", _skippedUnprocessed); } }

      public int ErrorSource { get { return _errorSource; } set { _errorSource = value; NotifyPropertyChanged("ErrorSource"); NotifyPropertyChanged("FrmtErrorSource"); } }
      public String FrmtErrorSource { get { return String.Format("{0:#,##0}", _errorSource); } }
      public int ErrorTarget { get { return _errorTarget; } set { _errorTarget = value; NotifyPropertyChanged("ErrorTarget"); NotifyPropertyChanged("FrmtErrorTarget"); } }
      public String FrmtErrorTarget { get { return String.Format("{0:#,##0}", _errorTarget); } }
      public int ErrorOther { get { return _errorOther; } set { _errorOther = value; NotifyPropertyChanged("ErrorOther"); NotifyPropertyChanged("FrmtErrorOther"); } }
      public String FrmtErrorOther { get { return String.Format("{0:#,##0}", _errorOther); } }

      /// <summary>
      /// Example: ItemsProcessed 1500 and TotalItems 20000 give "1,500 of 20,000 items"; while
      /// TotalItems is 0 the result is only "1,500 items".
      /// </summary>
      public String FrmtItemsSoFar
      {
         get
         {
            String s = String.Format("{0:#,##0}", ItemsProcessed);
            if (TotalItems != 0)
            {
               s += " of " + String.Format("{0:#,##0}", TotalItems);
            }
            s += " items";
            return s;
         }
      }

      /// <summary>
      /// Builds the same text as FrmtFolderItemsProcessed but without digit grouping, so 1500 of
      /// 20000 gives "1500 of 20000 items".
      /// </summary>
      public String FolderItemsProcessed
      {
         get
         {
            String s = "";
            s = FolderProcessed.ToString();
            if (FolderItems != 0)
            {
               s += " of " + FolderItems.ToString();
            }
            s += " items";
            return s;
         }
      }

      /// <summary>
      /// Uses grouped digits: FolderProcessed 1500 and FolderItems 20000 give "1,500 of 20,000
      /// items", and a FolderItems of 0 drops the "of" part.
      /// </summary>
      public String FrmtFolderItemsProcessed
      {
         get
         {
            String s = String.Format("{0:#,##0}", FolderProcessed);
            if (FolderItems != 0)
            {
               s += " of " + String.Format("{0:#,##0}", FolderItems);
            }
            s += " items";
            return s;
         }
      }

      /// <summary>
      /// Raised both by the FolderBytesProcessed setter and by the FolderProcessed case of the
      /// relay handler; the FolderSize setter does not raise it.
      /// </summary>
      public String FrmtFolderBytesProcessed
      {
         get
         {
            return FormatSizeSubset(FolderBytesProcessed, FolderSize);
         }
      }

      /// <summary>
      /// The setter raises only the formatted text, since bindings show ElapsedTimeToString rather
      /// than the raw number of seconds.
      /// </summary>
      public int ElapsedTime { get { return _elapsedTime; } set { _elapsedTime = value; NotifyPropertyChanged("ElapsedTimeToString"); } }
      public String ElapsedTimeToString { get { return Helpers.ConvertTimeSpanToString(TimeSpan.FromSeconds(_elapsedTime)); } }
      public String SecondsRemaining { get { return _secondsRemaining; } set { _secondsRemaining = value; NotifyPropertyChanged("SecondsRemaining"); } }
      /// <summary>
      /// The setter raises only ItemsPerSecond; the relay handler then raises both rate strings.
      /// </summary>
      public double ItemsPerSecond { get { return _itemsPerSecond; } set { _itemsPerSecond = value; NotifyPropertyChanged("ItemsPerSecond"); } }
      public String ItemsPerSecondToString
      {
         get
         {
            // If rounding to two decimals leaves the value unchanged, it is shown with no
            // decimals: 40.0 gives "40 items/s", while 12.345678 gives "12.35 items/s".
            var roundedval = Math.Round(_itemsPerSecond, 2);
            return roundedval == _itemsPerSecond ?
               Math.Round(_itemsPerSecond).ToString("N0") + " items/s" :
               roundedval.ToString("N2") + " items/s";
         }
      }
      /// <summary>
      /// BytesPerSecondToString is raised here directly and again by the relay handler's
      /// BytesPerSecond case.
      /// </summary>
      public double BytesPerSecond { get { return _bytesPerSecond; } set { _bytesPerSecond = value; NotifyPropertyChanged("BytesPerSecond"); NotifyPropertyChanged("BytesPerSecondToString"); } }
      public String BytesPerSecondToString
      {
         get
         {
            // Scales the rate by the unit picked for the rate itself. For example, 1,234,567 gives
            // unit index 2, then 1.234567, shown as "1.23" plus the unit name and "/s". A rate of
            // 850 stays in bytes and is shown as "850 bytes/s".
            SizeUnit sizeUnit = GetSizeUnit(_bytesPerSecond);
            var sizeUnitIndex = (int)sizeUnit;
            var size = (_bytesPerSecond / Math.Pow(1000, sizeUnitIndex));
            string formatString = sizeUnit == SizeUnit.Byte ? "N0" : "N2";
            String unit = sizeUnit == SizeUnit.Byte ? "bytes" : sizeUnit.ToString();
            return Math.Round(size, 2).ToString(formatString) + " " + unit + "/s";
         }

      }

      /// <summary>
      /// Shows processed bytes against the source size in one shared unit; it is raised from the
      /// ItemsProcessed relay, not from the BytesProcessed or SourceSize setters.
      /// </summary>
      public String BytesSoFar
      {
         get
         {
            return FormatSizeSubset(BytesProcessed, SourceSize);
         }
      }

      /// <summary>
      /// Widens to double and uses the double overload.
      /// </summary>
      private SizeUnit GetSizeUnit(int sizeInBytes)
      {
         return GetSizeUnit((double)sizeInBytes);
      }
      /// <summary>
      /// Treats each SizeUnit's integer value as a power of 1000 and returns the largest power not
      /// above the size, capped at the enum's last value.
      /// </summary>
      private SizeUnit GetSizeUnit(double sizeInBytes)
      {
         int sizeUnitIndex = 0;
         // The last value returned by Enum.GetValues sets the cap, so sizes beyond the biggest
         // unit still use that unit instead of a value outside the enum.
         int lastIndex = Enum.GetValues(typeof(SizeUnit)).Cast<int>().Last();
         // Example: 2,500,000 passes at i = 0, 1 and 2 (1, 1000, 1,000,000) and stops at
         // 1,000,000,000, giving index 2 when the cap allows it. A size below 1, including 0 or a
         // negative value, never enters the loop and keeps index 0.
         for (int i = 0; i <= lastIndex && sizeInBytes >= Math.Pow(1000, i); i++)
         {
            sizeUnitIndex = i;
         }

         return (SizeUnit)sizeUnitIndex;
      }

      /// <summary>
      /// Formats "subset of total" with both numbers scaled to the unit chosen from the total. For
      /// example, 750,000 of 2,500,000 gives index 2, shown as "0.75 of 2.50" plus the unit name.
      /// </summary>
      private String FormatSizeSubset(long subsetBytes, long totalBytes)
      {
         // The unit is chosen from the total, not from the subset, so both figures share one unit
         // and can be compared directly even while the subset is still small.
         SizeUnit sizeUnit = GetSizeUnit(totalBytes);
         var sizeUnitIndex = (int)sizeUnit;
         double subset = subsetBytes / Math.Pow(1000, sizeUnitIndex);
         double total = totalBytes / Math.Pow(1000, sizeUnitIndex);
         // At the byte level, values are shown as whole numbers with the word "bytes"; 512 of 900
         // gives "512 of 900 bytes", and 0 of 0 gives "0 of 0 bytes".
         string formatString = sizeUnit == SizeUnit.Byte ? "N0" : "N2";
         String unit = sizeUnit == SizeUnit.Byte ? "bytes" : sizeUnit.ToString();
         return Math.Round(subset, 2).ToString(formatString) + " of " + Math.Round(total, 2).ToString(formatString) + " " + unit;
      }

      public String MailStoreName { get { return _mailStoreName; } set { _mailStoreName = value; NotifyPropertyChanged("MailStoreName"); } }
      public String FolderName { get { return _folderName; } set { _folderName = value; NotifyPropertyChanged("FolderName"); } }
      public long FolderSize { get { return _folderSize; } set { _folderSize = value; NotifyPropertyChanged("FolderSize"); } }
      public int FolderItems { get { return _folderItems; } set { _folderItems = value; NotifyPropertyChanged("FolderItems"); } }
      public int FolderProcessed { get { return _folderProcessed; } set { _folderProcessed = value; NotifyPropertyChanged("FolderProcessed"); } }
      public int FolderPercent { get { return _folderPercent; } set { _folderPercent = value; NotifyPropertyChanged("FolderPercent"); } }
      public long FolderBytesProcessed { get { return _folderBytesProcessed; } set { _folderBytesProcessed = value; NotifyPropertyChanged("FolderBytesProcessed"); NotifyPropertyChanged("FrmtFolderBytesProcessed"); } }
      public String ItemName { get { return _itemName; } set { _itemName = value; NotifyPropertyChanged("ItemName"); } }

      /// <summary>
      /// Goes through the property setters rather than the fields, so every reset raises its
      /// notifications and bound views show the zeroed state.
      /// </summary>
      public void Clear()
      {
         TotalItems = 0;
         SourceSize = 0;
         PercentProcessed = 0;
         BytesProcessed = 0;

         ItemsProcessed = 0;
         ItemsCompleted = 0;
         ItemsSkipped = 0;
         ItemsFailed = 0;
         ItemsSkippedIncremental = 0;
         ItemsSkippedFilter = 0;
         ItemsSkippedInvalid = 0;
         ItemsSkippedUnprocessed = 0;
         FoldersProcessed = 0;
         FoldersCompleted = 0;
         FoldersSkipped = 0;
         FoldersFailed = 0;
         FoldersSkippedFilter = 0;
         FoldersSkippedIncremental = 0;
         FoldersSkippedInvalid = 0;
         FoldersSkippedUnprocessed = 0;
         SkippedUnprocessed = 0;
         ErrorSource = 0;
         ErrorTarget = 0;
         ErrorOther = 0;

         ElapsedTime = 0;
         // Empty strings rather than null, so string bindings get a defined value after a reset.
         SecondsRemaining = "";
         ItemsPerSecond = 0;
         BytesPerSecond = 0;

         MailStoreName = "";
         FolderName = "";
         FolderSize = 0;
         FolderItems = 0;
         FolderProcessed = 0;
         FolderPercent = 0;
         FolderBytesProcessed = 0;
         ItemName = "";
      }

      private void SubscribeToSessionEvents()
      {
         var session = _mainWindow_VM.SelectedSession;
         if (session != null)
         {
            session.Progress.PropertyChanged -= Progress_PropertyChanged;
            session.Progress.PropertyChanged += Progress_PropertyChanged;
         }
      }

      /// <summary>
      /// Raises the derived strings whose source setters do not raise them. Names not listed here
      /// need no extra notification.
      /// </summary>
      private void Progress_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         switch (e.PropertyName)
         {
            // BytesSoFar is refreshed here as well, so byte progress text follows item progress
            // updates.
            case "ItemsProcessed":
               NotifyPropertyChanged("BytesSoFar");
               NotifyPropertyChanged("FrmtItemsSoFar");
               break;
            case "FolderProcessed":
               NotifyPropertyChanged("FolderItemsProcessed");
               NotifyPropertyChanged("FrmtFolderItemsProcessed");
               NotifyPropertyChanged("FrmtFolderBytesProcessed");
               break;
            // Both rate strings are refreshed whichever rate changed.
            case "ItemsPerSecond":
            case "BytesPerSecond":
               NotifyPropertyChanged("ItemsPerSecondToString");
               NotifyPropertyChanged("BytesPerSecondToString");
               break;
            default: break;
         }
      }
   }
}
