// Stand-in for the pendant's application framework: debug console and handled-exception tracing (Dcl).
using System;

namespace DRAVEVIO.Robotics.Dcl
{
    public static class DclConsole
    {
        public static void WriteLine(string text)
        {
            Console.Error.WriteLine(text);
        }
    }

    /// <summary>Logging only; these methods never throw.</summary>
    public static class ExceptionHelp
    {
        public static void HandleException(object source, string method, Exception ex)
        {
            Log("handled", source, method, ex, null);
        }

        public static void TraceHandledSystemExceptions(object source, string method, Exception ex)
        {
            Log("traced", source, method, ex, null);
        }

        public static void TraceHandledSystemExceptions(object source, string method, Exception ex, string info)
        {
            Log("traced", source, method, ex, info);
        }

        private static void Log(string kind, object source, string method, Exception ex, string info)
        {
            Console.Error.WriteLine("{0} {1}.{2}: {3}{4}", kind,
                DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler.SourceName(source), method,
                ex == null ? "" : ex.GetType().Name + ": " + ex.Message,
                info == null ? "" : " (" + info + ")");
        }
    }
}
