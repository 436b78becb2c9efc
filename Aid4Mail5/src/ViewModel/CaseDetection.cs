/*
 * Case detection choice; Auto is 0, so default(CaseDetection) is Auto.
 */
namespace Aid4Mail5.ViewModel
{
    public enum CaseDetection
    {
        Auto = 0,
        Ignore = 1
    }
}
