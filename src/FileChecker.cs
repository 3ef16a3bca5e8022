/*
 * Prints to the console whatever text was appended to one file since the previous Check call,
 * keeping the byte offset already read in LastSize.
 */
using System;
using System.IO;

namespace ContFileReadTest
{
    class FileChecker
    {
        #region Attributes
        public string FileName;
        public long LastSize = 0;
        #endregion

        
        public FileChecker(string file)
        {
            FileName = file;
        }

        public void Check()
        {
            if (!File.Exists(FileName))
                return;

            FileInfo f = new FileInfo(FileName);
            // If the file has not grown or was truncated, nothing prints and LastSize stays, so
            // output resumes only past the old length.
            if (f.Length <= LastSize)
                return;

            // ReadWrite sharing lets another process keep the file open for writing.
            using(FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using(StreamReader sr = new StreamReader(fs))
                {
                    sr.BaseStream.Seek(LastSize, SeekOrigin.Begin);
                    Console.Write(sr.ReadToEnd());
                    LastSize = fs.Position;
                }
            }
        }
    }
}
