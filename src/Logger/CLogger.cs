namespace SELDAREX_Logger
{
    using System;

    public static class CLogger
    {
        /// <summary>
        /// Writes the exception to standard error.
        /// </summary>
        /// <param name="ex">The exception.</param>
        public static void Error(Exception ex)
        {
            Console.Error.WriteLine(ex);
        }
    }
}
