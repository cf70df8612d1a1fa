/*
 * Keeps one shared log instance that appends text lines to a file chosen by the first GetDebugLog
 * call; later calls get the same instance whatever name they pass. A single static lock serializes
 * creation, writes and closing.
 */
using System.IO;

namespace Utilities
{
  public class DebugLog
  {
    private static System.Object m_locker = new System.Object();
    private static DebugLog m_debugLogCache = null;
    private StreamWriter m_outputFile = null;
    private bool m_enabledFlag = false;

    public static DebugLog GetDebugLog(string fileName="")
    {
      lock (DebugLog.m_locker)
      {
        if (DebugLog.m_debugLogCache == null)
        {
          DebugLog.m_debugLogCache = new DebugLog(fileName);
        }
      }
      return DebugLog.m_debugLogCache;
    }

    private DebugLog(string fileName)
    {
      lock (DebugLog.m_locker)
      {
        this.Enabled = false;
        // An empty name opens no file, so the log stays disabled and writeLine drops every line.
        if (fileName != "")
        {
          this.m_outputFile = new StreamWriter(fileName);
          // Flushes after every write, so lines reach the file without waiting for close.
          this.m_outputFile.AutoFlush = true;
          this.Enabled = true;
        }
      }
    }

    public void writeLine(string text)
    {
      lock (DebugLog.m_locker)
      {
        if (this.Enabled && this.m_outputFile != null)
        {
          this.m_outputFile.WriteLine(text);
        }
      }
    }

    public void close()
    {
      lock (DebugLog.m_locker)
      {
        if (this.m_outputFile != null)
        {
          this.m_outputFile.Close();
        }
      }
    }

    private bool Enabled
    {
      get { return this.m_enabledFlag; }
      set { this.m_enabledFlag = value; }
    }

  }
}
