/*
 * Entry point: creates a Cli, whose constructor installs its Api, and runs it.
 */
namespace BelsaRel.OBridge
{
    class Program
    {
        static void Main(string[] args)
        {
            Cli cli = new Cli();
            cli.Run();
        }
    }
}
