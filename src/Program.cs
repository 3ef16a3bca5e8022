using System;
using System.IO;
using System.Threading;

namespace ContFileReadTest
{
    class Program
    {
        static void Main(string[] args)
        {
            // Get file to check
            string file = "";
            if (args.Length < 1)
            {    
                // "Logs" resolves against the working directory, not the executable's folder; a
                // missing folder counts as one with no log files.
                DirectoryInfo d = new DirectoryInfo("Logs");
                FileInfo newestFile = null;
                foreach (var f in d.Exists ? d.GetFiles("*.log") : new FileInfo[0])
                {
                    // Keeps the latest write time seen, so on a tie the file listed first stays.
                    if (newestFile == null || newestFile.LastWriteTime < f.LastWriteTime)
                        newestFile = f;
                }

                // With no log files the tool exits without printing anything.
                if (newestFile == null)
                    return;
                file = newestFile.FullName;
            }
            else
                file = args[0];

            // Setup
            FileChecker fileChecker = new FileChecker(file);
            Console.Title = file;

            // Run checks
            while (true)
            {
                fileChecker.Check();
                // Polls once a second with no exit condition; the tool runs until the process is
                // killed.
                Thread.Sleep(1000);
            }
        }
    }
}
