using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Logger
{
    /// <summary>
    /// Appends one line per call to Log.txt beside the executable: the time, the logger's name,
    /// the class, the method or text, and the exception's message or the string.
    /// </summary>
    public class ExceptionLogger
    {
        private string _string_name = null;
        private string _string_logFile = null;

        public ExceptionLogger(string name)
        {
            _string_name = name;
            _string_logFile = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Log.txt";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogError(string className, string method, Exception ex)
        {
            LogError(className, method, ex.Message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogError(string className, string text, string message)
        {
            File.AppendAllText(_string_logFile, DateTime.Now.ToString() + " | " + _string_name + " |" + className + "|" + text + "| " + message + Environment.NewLine);
        }
    }
}
