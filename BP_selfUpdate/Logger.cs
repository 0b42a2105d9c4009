/*
 * Appends exception messages and stack traces to a log file that is deleted when the class is
 * first used, so the file holds only entries from this run.
 */
using System;
using System.IO;

namespace BP_selfUpdate {
    internal static class Logger {
        public static readonly string fileName;

        static Logger() {
            Logger.fileName = "BP_selfUpdate.log";
            if(File.Exists(Logger.fileName)) {
            File.Delete(Logger.fileName);
        }
        }

        public static void Write(Exception ex) {
            using(StreamWriter file = new StreamWriter(Logger.fileName, true)) {
                file.WriteLine(ex.Message);
                file.WriteLine(ex.StackTrace);
            }

            // The recursion walks the inner-exception chain, outermost exception first.
            if (ex.InnerException != null) {
                Logger.Write(ex.InnerException);
            }
        } //~Write(Exception ex)
    }
} //~namespace BP_selfUpdate
