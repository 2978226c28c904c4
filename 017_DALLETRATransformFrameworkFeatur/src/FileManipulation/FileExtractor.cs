/*
 * Builds a file path and emits the data read from that file when Open fires. The path comes either
 * from separate Directory and FileName inputs, which are joined with Path.Combine, or from a whole
 * path given on FilePath. Subclasses decide how the file is read through GetFileData.
 * FileContentExtractor returns the whole file as text. Path updates and the read both run under
 * SyncLock, so a read never sees a half-updated path. IO and path exceptions are turned into
 * localized errors that name the path.
 */
using System;
using System.IO;
using System.Security;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.FileManipulation
{
  [FeatureCategory(typeof(TextResources), "Category_FileManipulation"), FeatureConnectorDescription("Open",
    typeof(TextResources), "FCD_FileExtractor_Open"), FeatureConnectorDescription("Directory", typeof(TextResources),
    "FCD_FileExtractor_Directory"), FeatureConnectorDescription("FileName", typeof(TextResources),
    "FCD_FileExtractor_FileName"), FeatureConnectorDescription("Out", typeof(TextResources),
    "FCD_FileExtractor_Out"), FeatureConnectorDescription("FilePath", typeof(TextResources),
    "FCD_FileExtractor_FilePath")]
  [System.Serializable]
  public abstract class FileExtractor<T> : BusyCoordinator
  {
    protected abstract T GetFileData(string path);

    [NonSerialized]
    private ISocket m_outSocket;

    /// <summary>
    /// Directory and file name are non-serialized and reset to empty, while FilePath is serialized.
    /// A restored instance therefore keeps its last full path but forgets the parts it was built
    /// from.
    /// </summary>
    [NonSerialized]
    private string m_directory;

    [NonSerialized]
    private string m_fileName;

    private string m_filePath;

    protected FileExtractor()
      : base()
    {
    }

    protected FileExtractor(string name)
      : base(name)
    {
    }

    protected override void InitialiseNonSerialisedState()
    {
      base.InitialiseNonSerialisedState();
      // Empty rather than null, so setting only one part still combines: Path.Combine("", "a.txt")
      // yields "a.txt".
      m_directory = m_fileName = string.Empty;
    }

    protected override void AddDefaultPlugs()
    {
      base.AddDefaultPlugs();
      this.AddPlug<string>("Directory", SetDirectory);
      this.AddPlug<string>("FileName", SetFileName);
      this.AddPlug<string>("FilePath", SetFilePath);
      this.AddPlug("Open", OpenFile);
    }

    protected override void AddDefaultSockets()
    {
      base.AddDefaultSockets();
      this.AddSocket<T>("Out");
    }

    protected ISocket OutSocket
    {
      get
      {
        if (m_outSocket == null)
        {
          m_outSocket = GetSocketByName("Out");
        }

        return m_outSocket;
      }
    }

    protected virtual void SetDirectory(string value)
    {
      bool success;
      lock (SyncLock)
      {
        // CreateFilePath updates FilePath as a side effect. The stored directory changes only on
        // success, so the next FileName combines with the last valid directory. For example,
        // "C:\data" then "a.txt" gives "C:\data\a.txt".
        success = CreateFilePath(value, m_fileName);
        if (success)
          m_directory = value;
      }

      // The error is raised after the lock is released, so other threads are not held while it is
      // reported.
      if (!success)
        Throw(string.Format(TextResources.ErrMsg_InvalidDirectory, value), true);
    }

    protected virtual void SetFileName(string value)
    {
      bool success;
      lock (SyncLock)
      {
        success = CreateFilePath(m_directory, value);
        if (success)
          m_fileName = value;
      }

      if (!success)
        Throw(string.Format(TextResources.ErrMsg_InvalidFileName, value), true);
    }

    /// <summary>
    /// ArgumentException, including the ArgumentNullException raised for a null part, yields false
    /// and leaves FilePath unchanged.
    /// </summary>
    private bool CreateFilePath(string dir, string fileName)
    {
      try
      {
        FilePath = Path.Combine(dir, fileName);
        return true;
      }
      catch (ArgumentException)
      {
        return false;
      }
    }

    /// <summary>
    /// Overwrites the full path without touching the stored parts. A later Directory or FileName
    /// input recombines those parts and replaces this path.
    /// </summary>
    protected virtual void SetFilePath(string path)
    {
      lock (SyncLock)
      {
        FilePath = path;
      }
    }

    protected virtual void OpenFile()
    {
      // Captured once so every error message names the exact path that was tried.
      string path = FilePath;
      T data = default(T);
      try
      {
        lock (SyncLock)
        {
          data = GetFileData(path);
        }
      }
      catch (ArgumentException)
      {
        Throw(TextResources.ErrMsg_PathNotSet, true);
      }
      catch (PathTooLongException)
      {
        Throw(string.Format(TextResources.ErrMsg_PathTooLong, path), true);
      }
      catch (DirectoryNotFoundException)
      {
        // A missing directory is reported with the same message as a missing file.
        Throw(string.Format(TextResources.ErrMsg_FileNotFound, path), true);
      }
      catch (FileNotFoundException)
      {
        Throw(string.Format(TextResources.ErrMsg_FileNotFound, path), true);
      }
      catch (NotSupportedException)
      {
        Throw(string.Format(TextResources.ErrMsg_PathInvalid, path), true);
      }
      catch (IOException)
      {
        Throw(string.Format(TextResources.ErrMsg_FailedToOpenFile, path), true);
      }
      catch (SecurityException)
      {
        Throw(string.Format(TextResources.ErrMsg_FailedToOpenFile, path), true);
      }
      catch (UnauthorizedAccessException)
      {
        Throw(string.Format(TextResources.ErrMsg_FailedToOpenFile, path), true);
      }

      TriggerSocket(OutSocket, data);
    }

    [LocalizedDescription(typeof(TextResources), "LD_FileExtractor_FilePath")]
    public string FilePath
    {
      get { return m_filePath; }
      set { m_filePath = value; }
    }
  }


  [Feature(ResourceType = typeof(TextResources), DescriptionKey = "Description_FileContentExtractor",
    TemplateNameKey = "Template_FileContentExtractor", UserFacing = true), Serializable]
  public class FileContentExtractor : FileExtractor<string>
  {
    #region Constructors

    public FileContentExtractor()
      : base()
    {
    }

    public FileContentExtractor(string name)
      : base(name)
    {
    }

    #endregion

    /// <summary>
    /// File.ReadAllText reads the whole file into memory and detects the encoding from a byte order
    /// mark, defaulting to UTF-8.
    /// </summary>
    protected override string GetFileData(string path)
    {
      return File.ReadAllText(path);
    }

  }
}
