/*
 * Entry point that expects exactly one non-null argument, passes it to Scanner.Start, and logs any
 * failure, including a wrong argument count, through the shared logger.
 */
using System;
using System.Runtime.CompilerServices;

namespace Scanner
{
    class Program
    {
        internal static Logger.ExceptionLogger _object_LogFile = null;
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void Main(string[] args)
        {            
            try
            {
                if (args.Length == 1 && args[0] != null)
                {
                    Scanner scanner = new Scanner();
                    scanner.Start(args[0]);
                }
                else
                    throw new Exception("Incorrect arguments " + args.Length);
            }
            catch (Exception ex)
            {
                _object_LogFile.LogError(" Program (NSF_To_PST) ", " Main ", ex);
            }            
        }
        
        /// <summary>
        /// The static constructor runs before Main, so _object_LogFile is ready for every class
        /// that logs through it.
        /// </summary>
        static Program()
        {
            _object_LogFile = new Logger.ExceptionLogger("Program Main()");

        }
    }
}
