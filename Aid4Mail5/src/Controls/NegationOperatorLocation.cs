/*
 * Where a negation sits relative to a search operator; None is 0.
 */
namespace Aid4Mail5.Controls
{
    public enum NegationOperatorLocation
    {
        None = 0,
        BeforeSearchOperator,
        AfterSearchOperator,
    }
}
