/*
 * Run states numbered 0 to 4 in declared order; None is the default.
 */
namespace Aid4Mail5.ViewModel
{
    public enum ConsoleStatus
    {
        None,
        Running,
        Finished,
        Finalized,
        Failed
    }
}
