using System;
using System.Runtime.Serialization.Json;
 
namespace Aid4Mail5.Singletons
{
    /// <summary>
    /// Singleton class whereby a single instance can be obtained through the Get method. 
    /// This makes it possible to save and load the splitter settings across all controls of the app. 
    /// </summary>
    public sealed class MementoSplitterState
    {
        #region Singleton

        /// <summary>
        /// Every caller gets the same instance, so a width set by one control is seen by all
        /// others.
        /// </summary>
        public static MementoSplitterState Get()
        {
            // Lazy<T> in its default mode builds the instance only once, even when several threads
            // call Get together.
            return lazy.Value;
        } //Get

        /// <summary>
        /// Thread safe singleton, which forces lazy initialization. The object creation 
        /// is forced to the first access of the Value property of the lazy local variable.
        /// The public method, Get, will be the only way to dereference.
        /// </summary>
        private static readonly Lazy<MementoSplitterState> lazy =
            new Lazy<MementoSplitterState>(() => new MementoSplitterState());

        private MementoSplitterState()
        {
            // Widths start from the same values Reset restores.
            Reset();
        } //constructor

        #endregion Singleton

        /// <summary>
        /// Sessions box width
        /// </summary>
        public string SessionsWidth { get; set; }

        /// <summary>
        /// Settings box width
        /// </summary>
        public string SettingsWidth { get; set; }

        /// <summary>
        /// Resets the singleton to its default values
        /// </summary>
        public void Reset()
        {
            // Changing the shared instance puts both widths back for every reader.
            SessionsWidth = App.DefaultSessionsWidth;
            SettingsWidth = App.DefaultSettingsWidth;
        } //Reset
    } //class
} //namespace
