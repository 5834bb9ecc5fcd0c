/*
 * Appends each message plus a blank line to a UTF-8 log file in a log folder beside the
 * executable, creating the folder when needed; any exception is rethrown to the caller.
 */
using System;
using System.IO;
using System.Text;

namespace ZALVETIA.Update
{
    internal class LogHelper
    {
        public static void Log(string log)
        {
            try
            {
                // The yyyyMMdd stamp gives an eight-digit name, so all calls on one calendar day
                // append to the same file and the next day starts a new one.
                string logFile = string.Format("{0}\\log\\{1}.log", 
                    AppDomain.CurrentDomain.BaseDirectory, DateTime.Now.ToString("yyyyMMdd"));

                FileInfo logInfo = new FileInfo(logFile);
                if (!logInfo.Directory.Exists)
                {
                    logInfo.Directory.Create();
                }

                StringBuilder logBuilder = new StringBuilder();
                logBuilder.AppendLine(log);
                logBuilder.AppendLine();

                using (StreamWriter writer = new StreamWriter(logInfo.FullName, true, Encoding.UTF8))
                {
                    writer.Write(logBuilder);
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }           
        }
    }
}
