/*
 * Deletes a file or a folder tree. When the first attempt throws, it retries with a one-second
 * blocking pause before each further try. The result is true on first-try success, and also when a
 * retry succeeds before the counter reaches maxNoOfRetries.
 */
using System;
using System.IO;

namespace MELVENIX.Sesam.Wind.Helpers.File
{
  public static class TryDelete
  {
    /// <summary>
    /// A null or empty path counts as success. With maxNoOfRetries 0, the catch path always returns
    /// false.
    /// </summary>
    public static bool Folder(string path, int maxNoOfRetries)
    {
      try
      {
        if (string.IsNullOrEmpty(path)) return true;
        if (Directory.Exists(path))
        {
          Directory.Delete(path, true);
        }
        return true;
      }
      catch (Exception e)
      {
        int noOfRetries = 0;
        while (!TryDeleteFolder(path) && noOfRetries < maxNoOfRetries)
        {
          System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
          noOfRetries++;
        }
        return noOfRetries < maxNoOfRetries;
      }
    }

    /// <summary>
    /// A path that does not exist counts as success, because nothing is deleted.
    /// </summary>
    public static bool File(string path, int maxNoOfRetries = 5)
    {
      try
      {
        if (System.IO.File.Exists(path))
        {
          System.IO.File.Delete(path);
        }
        return true;
      }
      catch (Exception e)
      {
        int noOfRetries = 0;
        while (!TryDeleteFile(path) && noOfRetries < maxNoOfRetries)
        {
          System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
          noOfRetries++;
        }
        return noOfRetries < maxNoOfRetries;
      }
    }

    private static bool TryDeleteFolder(string path)
    {
      try
      {
        if (Directory.Exists(path))
        {
          Directory.Delete(path, true);
        }
        return true;
      }
      catch (Exception e)
      {
        return false;
      }
    }
    private static bool TryDeleteFile(string path)
    {
      try
      {
        if (System.IO.File.Exists(path))
        {
          System.IO.File.Delete(path);
        }
        return true;
      }
      catch (Exception e)
      {
        return false;
      }
    }
  }
}
