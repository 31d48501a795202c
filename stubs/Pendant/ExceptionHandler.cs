// Stand-in for the pendant's application framework: logs handled exceptions and rethrows SDK failures.
using System;
using System.Runtime.ExceptionServices;

namespace DRAVEVIO.Robotics.Tps.Resources
{
    public static class ExceptionHandler
    {
        /// <summary>Logs the exception; never throws.</summary>
        public static void HandleException(object source, string method, Exception ex)
        {
            Console.Error.WriteLine("{0}.{1}: {2}", SourceName(source), method, ex == null ? "" : ex.Message);
        }

        /// <summary>Throws the exception again with its type kept; a non-GeneralException is wrapped in a GeneralException.</summary>
        public static void ReThrowException(object source, string method, Exception ex)
        {
            if (ex is GeneralException)
            {
                ExceptionDispatchInfo.Capture(ex).Throw();
            }
            throw new GeneralException(ex.Message, ex);
        }

        /// <summary>Throws a GeneralException that carries the original exception.</summary>
        public static void GenerateException(object source, string method, Exception ex)
        {
            throw new GeneralException(ex.Message, ex);
        }

        internal static string SourceName(object source)
        {
            return source as string ?? (source == null ? "" : source.GetType().Name);
        }
    }
}
