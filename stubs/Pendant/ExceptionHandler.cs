// Stand-in for the pendant's application framework: logs handled exceptions.
using System;

namespace DRAVEVIO.Robotics.Tps.Resources
{
    public static class ExceptionHandler
    {
        public static void HandleException(object source, string method, Exception ex)
        {
            Console.Error.WriteLine("{0}.{1}: {2}", source as string ?? (source == null ? "" : source.GetType().Name), method, ex.Message);
        }
    }
}
