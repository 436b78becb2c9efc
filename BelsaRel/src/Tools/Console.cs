using System.IO;

namespace BelsaRel.Tools
{
    /// <summary>
    /// Raw byte access to standard input and output, alongside System.Console's text lines.
    /// </summary>
    public static class Console
    {
        private static Stream _input;
        private static Stream _output;

        /// <summary>
        /// Reads exactly the given number of bytes straight from standard input, past the text
        /// reader, so the client must wait for READY before it sends them.
        /// </summary>
        public static byte[] ReadBytes(int byteCount)
        {
            if (_input == null) _input = System.Console.OpenStandardInput();
            byte[] bytes = new byte[byteCount];
            _input.ReadExactly(bytes, 0, byteCount);
            return bytes;
        }
        /// <summary>
        /// Writes every byte of the stream, whatever its position, with no line end.
        /// </summary>
        public static void WriteStream(MemoryStream stream)
        {
            if (_output == null) _output = System.Console.OpenStandardOutput();
            System.Console.Out.Flush();
            stream.WriteTo(_output);
            _output.Flush();
        }
    }
}
