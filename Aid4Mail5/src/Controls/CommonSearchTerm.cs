using System;

namespace Aid4Mail5.Controls
{
    /// <summary>
    /// These terms are the most commonly used search filters that require the application to construct the search tag.
    /// They can be used when a filter has to be customized and needs to be reset to the common search filter. 
    /// </summary>
    public enum CommonSearchTerm
    {
        /// <summary>
        /// Type of separator used to group logically related search terms. This is only used when .Separators field is false. e.g. I want to skip Junk and Trash etc, so put them in a separator group  
        /// </summary>
        Separator_1,

        /// <summary>
        /// Type of separator used to group logically non-related search terms. This is only used when .Separators field is false.Use this when you want to create e.g. two distinct "groups" of filter tags (I want to skip Junk and Trash etc but I want to also entirely skip Invalid sent dates) 
        /// </summary>
        Separator_2,

        /// <summary>
        /// filter to stop duplicates from being extracted (Journal Envelopes duplicate)
        /// </summary>
        SkipDuplicates,

        /// <summary>
        /// filter to stop extraction of unpurged mail i.e. part of current search filter
        /// </summary>
        SkipUnpurged,

        /// <summary>
        /// filter to stop extraction of Spam and Trash folder mail items i.e. part of current search filter
        /// </summary>
        SkipSpamTrash,
        /// <summary>
        /// filter to stop extraction of mail with invalid sent dates i.e. part of current search filter
        /// </summary>
        SkipInvalidSentdates,

        /// <summary>
        /// filter to stop extraction of mail not flagged as personal i.e. part of current search filter
        /// </summary>
        SkipPersonalMail,

        /// <summary>
        /// filter to only include unpurged mail items
        /// </summary>
        IncludeOnlyUnpurgedMail,

        /// <summary>
        /// filter to only extract mail with invalid sent dates
        /// </summary>
        IncludeOnlyInvalidSentDates,

        /// <summary>
        /// filter to only extract mail flagged as personal
        /// </summary>
        IncludeOnlyPersonalMail,

        /// <summary>
        /// filter to extract mail from last year only
        /// </summary>
        IncludeLastYear,

        /// <summary>
        /// filter to extract mail from last month only
        /// </summary>
        IncludeLastMonth,

        /// <summary>
        /// filter to extract mail from last day only
        /// </summary>
        IncludeLastDay,        
    }
}
