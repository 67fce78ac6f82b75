/*
 * Describes one log entry: its kind, a display brush and the message text.
 */
using System.Windows.Media;

namespace RalraLin.Models
{
    public enum LogTypes
    {
        Message,
        Success,
        Warning,
        Error
    }
    public class Logger
    {
        public LogTypes Type { get; set; }
        public SolidColorBrush BrushColor { get; set; }
        public string message { get; set; }
        public override string ToString()
        {
            // Produces text such as "Warning|text": the type name and the message, joined by a
            // bar.
            return this.Type.ToString() + "|" + this.message;
        }
    }
}
