namespace BelsaRel.BridgeApp
{
    /// <summary>
    /// OK, Ready, Bad and Yes are written as upper-case keywords; Ready uses the "+ " form.
    /// </summary>
    public enum Response
    {
        No,
        OK,
        Ready,
        Bad,
        Yes
    }
}
