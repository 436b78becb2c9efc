
/*
 * Converts between four size and format option enums and short text labels, with one pair of
 * static switch-based methods per enum. Each enum-to-string method has a fallback label and each
 * string-to-enum method has a fallback value, so unknown input never throws. String matches are
 * exact and case-sensitive, apart from the spelling variants listed in the cases. A null string
 * matches no case and takes the default branch.
 */
namespace Aid4Mail5.ViewModel
{
    public static class EnumsHelpers
    {
        /// <summary>
        /// Produces the label for a search size cap. _32M has no case of its own, so it falls to
        /// default and yields "32M", as does any other unlisted value.
        /// </summary>
        public static string ConvertMaxSearchSizeToString(MaxSearchSize maxSearchSize)
        {
            string strMaxSearchSize;
            switch (maxSearchSize)
            {
                case MaxSearchSize._64K:
                    strMaxSearchSize = "64K";
                    break;
                case MaxSearchSize._1M:
                    strMaxSearchSize = "1M";
                    break;
                case MaxSearchSize._10M:
                    strMaxSearchSize = "10M";
                    break;
                case MaxSearchSize._64M:
                    strMaxSearchSize = "64M";
                    break;
                case MaxSearchSize.NoLimit:
                    strMaxSearchSize = "No Limit";
                    break;
                default:
                    strMaxSearchSize = "32M";
                    break;
            }
            return strMaxSearchSize;
        }

        /// <summary>
        /// Each label that ConvertMaxSearchSizeToString emits parses back to the same member, and
        /// both "No limit" and "No Limit" are accepted. Any other text becomes _32M, including
        /// null, empty or a lowercase variant such as "64k". For example, "128M" becomes _32M.
        /// </summary>
        public static MaxSearchSize ConvertStringToMaxSearchSize(string strMaxSearchSize)
        {
            MaxSearchSize maxSearchSize;
            switch (strMaxSearchSize)
            {
                case "64K":
                    maxSearchSize = MaxSearchSize._64K;
                    break;
                case "1M":
                    maxSearchSize = MaxSearchSize._1M;
                    break;
                case "10M":
                    maxSearchSize = MaxSearchSize._10M;
                    break;
                case "64M":
                    maxSearchSize = MaxSearchSize._64M;
                    break;
                case "No limit":
                case "No Limit":
                    maxSearchSize = MaxSearchSize.NoLimit;
                    break;
                default:
                    maxSearchSize = MaxSearchSize._32M;
                    break;
            }
            return maxSearchSize;
        }

        /// <summary>
        /// The _0K case emits "0" rather than "0K", and the parser below accepts both spellings.
        /// _32K and any unlisted value fall to default and are written as "32K".
        /// </summary>
        public static string ConvertMinImageSizeToString(MinImageSize minImageSize)
        {
            string strminImageSize;
            switch (minImageSize)
            {
                case MinImageSize._0K:
                    strminImageSize = "0";
                    break;
                case MinImageSize._2K:
                    strminImageSize = "2K";
                    break;
                case MinImageSize._4K:
                    strminImageSize = "4K";
                    break;
                case MinImageSize._8K:
                    strminImageSize = "8K";
                    break;
                case MinImageSize._64K:
                    strminImageSize = "64K";
                    break;
                case MinImageSize._128K:
                    strminImageSize = "128K";
                    break;
                case MinImageSize._256K:
                    strminImageSize = "256K";
                    break;
                case MinImageSize.NoLimit:
                    strminImageSize = "No Limit";
                    break;
                default:
                    strminImageSize = "32K";
                    break;
            }
            return strminImageSize;
        }

        /// <summary>
        /// Lookup is exact and case-sensitive. Unrecognised text, including null, becomes _32K.
        /// </summary>
        public static MinImageSize ConvertStringToMinImageSize(string strMinImageSize)
        {
            MinImageSize minImageSize;
            switch (strMinImageSize)
            {
            	// "0" is what ConvertMinImageSizeToString writes for _0K, and "0K" is accepted as
            	// well.
            	case "0":
            	case "0K":
                    minImageSize = MinImageSize._0K;
                    break;
                case "2K":
                    minImageSize = MinImageSize._2K;
                    break;
                case "4K":
                    minImageSize = MinImageSize._4K;
                    break;
                case "8K":
                    minImageSize = MinImageSize._8K;
                    break;
                case "64K":
                    minImageSize = MinImageSize._64K;
                    break;
                case "128K":
                    minImageSize = MinImageSize._128K;
                    break;
                case "256K":
                    minImageSize = MinImageSize._256K;
                    break;
                case "No limit":
                case "No Limit":
                    minImageSize = MinImageSize._0K;
                    break;
                default:
                    minImageSize = MinImageSize._32K;
                    break;
            }
            return minImageSize;
        }

        /// <summary>
        /// Only PDF_A and PDF_X get their own labels. Full and any other value are written as
        /// "Full".
        /// </summary>
        public static string ConvertPdfFileStandardToString(PdfFileStandard pdfFileStandard)
        {
            string convertedPdfFileStandard;
            switch (pdfFileStandard)
            {
                case PdfFileStandard.PDF_A:
                    convertedPdfFileStandard = "PDF/A";
                    break;
                case PdfFileStandard.PDF_X:
                    convertedPdfFileStandard = "PDF/X";
                    break;
                default:
                    convertedPdfFileStandard = "Full";
                    break;
            }
            return convertedPdfFileStandard;
        }

        /// <summary>
        /// The two slash labels are matched case-sensitively. Anything else, such as "pdf/a", null
        /// or empty, becomes Full.
        /// </summary>
        public static PdfFileStandard ConvertStringToPdfFileStandard(string strPdfFileStandard)
        {
            PdfFileStandard convertedPdfFileStandard;
            switch (strPdfFileStandard)
            {
                case "PDF/A":
                    convertedPdfFileStandard = PdfFileStandard.PDF_A;
                    break;
                case "PDF/X":
                    convertedPdfFileStandard = PdfFileStandard.PDF_X;
                    break;
                default:
                    convertedPdfFileStandard = PdfFileStandard.Full;
                    break;
            }
            return convertedPdfFileStandard;
        }

        /// <summary>
        /// Labels use M for the 250M and 500M steps and G from 1G upward, and BasedOnRegistry is
        /// written as "Registry". NoLimit shares the default branch, so it and any unlisted value
        /// both produce "No Limit".
        /// </summary>
        public static string ConvertLimitPstFileSizeToString(LimitPstFileSize limitPstFileSize)
        {
            string strLimitPstFileSize;
            switch (limitPstFileSize)
            {
                case LimitPstFileSize._250M:
                    strLimitPstFileSize = "250M";
                    break;
                case LimitPstFileSize._500M:
                    strLimitPstFileSize = "500M";
                    break;
                case LimitPstFileSize._1G:
                    strLimitPstFileSize = "1G";
                    break;
                case LimitPstFileSize._2G:
                    strLimitPstFileSize = "2G";
                    break;
                case LimitPstFileSize._5G:
                    strLimitPstFileSize = "5G";
                    break;
                case LimitPstFileSize._10G:
                    strLimitPstFileSize = "10G";
                    break;
                case LimitPstFileSize._20G:
                    strLimitPstFileSize = "20G";
                    break;
                case LimitPstFileSize._50G:
                    strLimitPstFileSize = "50G";
                    break;
                case LimitPstFileSize._100G:
                    strLimitPstFileSize = "100G";
                    break;
                case LimitPstFileSize._250G:
                    strLimitPstFileSize = "250G";
                    break;
                case LimitPstFileSize._500G:
                    strLimitPstFileSize = "500G";
                    break;
                case LimitPstFileSize.BasedOnRegistry:
                    strLimitPstFileSize = "Registry";
                    break;
                case LimitPstFileSize.NoLimit:
                default:
                    strLimitPstFileSize = "No Limit";
                    break;
            }
            return strLimitPstFileSize;
        }

        /// <summary>
        /// Each label from ConvertLimitPstFileSizeToString parses back to its member. Unknown text,
        /// including null and empty, falls back to NoLimit, the same result as the explicit "No
        /// Limit" cases. For example, "2GB" yields NoLimit rather than _2G.
        /// </summary>
        public static LimitPstFileSize ConvertStringToLimitPstFileSize(string strLimitPstFileSize)
        {
            LimitPstFileSize limitPstFileSize;
            switch (strLimitPstFileSize)
            {
                case "250M":
                    limitPstFileSize = LimitPstFileSize._250M;
                    break;
                case "500M":
                    limitPstFileSize = LimitPstFileSize._500M;
                    break;
                case "1G":
                    limitPstFileSize = LimitPstFileSize._1G;
                    break;
                case "2G":
                    limitPstFileSize = LimitPstFileSize._2G;
                    break;
                case "5G":
                    limitPstFileSize = LimitPstFileSize._5G;
                    break;
                case "10G":
                    limitPstFileSize = LimitPstFileSize._10G;
                    break;
                case "20G":
                    limitPstFileSize = LimitPstFileSize._20G;
                    break;
                case "50G":
                    limitPstFileSize = LimitPstFileSize._50G;
                    break;
                case "100G":
                    limitPstFileSize = LimitPstFileSize._100G;
                    break;
                case "250G":
                    limitPstFileSize = LimitPstFileSize._250G;
                    break;
                case "500G":
                    limitPstFileSize = LimitPstFileSize._500G;
                    break;
                // Both capitalisations of the registry label map to BasedOnRegistry.
                case "registry":
                case "Registry":
                    limitPstFileSize = LimitPstFileSize.BasedOnRegistry;
                    break;
                case "No limit":
                case "No Limit":
                    limitPstFileSize = LimitPstFileSize.NoLimit;
                    break;
                default:
                    limitPstFileSize = LimitPstFileSize.NoLimit;
                    break;
            }
            return limitPstFileSize;
        }
    }
}
