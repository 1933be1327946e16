/*
 * Writes debug messages under the category DravaRo through Debug.WriteLine, which only runs in
 * builds defining DEBUG.
 */
using System;
using System.Diagnostics;

namespace DravaRo
{
    public static class SerialPortDebug
    {
        public static void w(String msg)
        {
            Debug.WriteLine(msg, "DravaRo");
        }

        public static void w(String tag, String msg)
        {
            Debug.WriteLine(tag + ": " + msg, "DravaRo");
        }

        public static void w(String tag, Exception e)
        {
            // The exception's ToString adds its type, message and stack trace.
            Debug.WriteLine(tag + ": " + e, "DravaRo");
        }
    }
}
