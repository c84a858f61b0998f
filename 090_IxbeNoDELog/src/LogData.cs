/*
 * Queued record that pairs a target file path with the line of text to append.
 */
namespace IxbeNo.DE.Log
{
    internal class LogData
    {
        internal string FilePath;
        internal string LogContent;
    }
}
