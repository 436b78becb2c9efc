/*
 * Boolean operators for search terms; None is 0, then AND through NOT take 1 to 4.
 */
namespace Aid4Mail5.Controls
{
    public enum BooleanOperator
    {
        None = 0,
        AND,
        OR,
        XOR,
        NOT,        
    }
}
