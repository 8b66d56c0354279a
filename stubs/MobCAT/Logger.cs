// Replacement for MobCAT's Logger: writes to the console.
using System;

namespace Microsoft.MobCAT
{
    public static class Logger
    {
        public static void Info(string message) => Console.WriteLine("[INFO] " + message);

        public static void Error(Exception exception) => Console.WriteLine("[ERROR] " + exception);
    }
}
