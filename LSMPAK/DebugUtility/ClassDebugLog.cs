/*
 * Appends text to a file through a StreamWriter, with a public IsActive flag that decides whether
 * Write and WriteLine reach the file or are silently dropped. Open sets the flag; Dispose clears
 * it, then flushes and releases the writer, and the finalizer goes through Close to the same
 * Dispose.
 */
using System.IO;

namespace DebugUtility
{
    using System.Extensions;
    using System.Diagnostics.Extensions;
    public class ClassDebugLog
    {
        StreamWriter SW;
        public bool IsActive;

        public ClassDebugLog()
        {
            SW = null;
            IsActive = false;
        }

        public ClassDebugLog(string Path)
        {
            SW = null;
            IsActive = false;
            Open(Path);
        }

        ~ClassDebugLog()
        {
            Close();
        }

        public void Open(string Path)
        {
            // The true argument appends to an existing file instead of overwriting it.
            SW = new StreamWriter(Path, true);
            IsActive = true;
        }

        public void Close()
        {
            Dispose();
        }

        public void Dispose()
        {
            // Dispose nulls the writer at its end, so a second Close or Dispose returns here.
            if(SW == null)
            {
                return;
            }

            IsActive = false;
            SW.Flush();
            SW.Dispose();
            SW = null;
        }

        public void Write(string value)
        {
            if( !IsActive )
            {
                return;
            }

            SW.Write(value);
        }

        public void WriteLine(string value)
        {
            if (!IsActive)
            {
                return;
            }

            SW.WriteLine(value);
        }

    }
}
