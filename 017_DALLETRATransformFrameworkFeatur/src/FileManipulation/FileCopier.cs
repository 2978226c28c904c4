/*
 * Copies a file from a stored source path to the destination given on "CopyTo", then sends the
 * destination path on "Copied". The "Source" plug and the SourceFileName property write the same
 * field, so the source can come from a connection or from configuration, and it persists across
 * copies. Exceptions from File.Copy are turned into localized messages passed to Throw.
 */
using System;
using System.IO;

using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.FileManipulation
{
  [FeatureAttribute(
      ResourceType = typeof(TextResources),
      UserFacing = true,
      TemplateNameKey = "Template_FileCopier",
      DescriptionKey = "Description_FileCopier")]
  [FeatureCategoryAttribute(typeof(TextResources), "Category_FileManipulation")]
  [FeatureConnectorDescription("Source", typeof(TextResources), "FCD_FileCopier_Source")]
  [FeatureConnectorDescription("CopyTo", typeof(TextResources), "FCD_FileCopier_CopyTo")]
  [FeatureConnectorDescription("Copied", typeof(TextResources), "FCD_FileCopier_Copied")]
  [Serializable]
  public class FileCopier
    : BusyCoordinator
  {
    [NonSerialized]
    private ISocket m_copiedSocket;


    /// <summary>
    /// Carries no NonSerialized attribute, unlike the cached socket, so it is serialized with the
    /// feature.
    /// </summary>
    private string m_sourceFileName;


    public FileCopier()
    { }


    public FileCopier(string name)
      : base(name)
    { }


    protected override void AddDefaultPlugs()
    {
      base.AddDefaultPlugs();

      AddPlug<string>("Source", SetSource);
      AddPlug<string>("CopyTo", CopyTo);
    }

    protected override void AddDefaultSockets()
    {
      base.AddDefaultSockets();

      AddSocket<string>("Copied");
    }


    protected ISocket CopiedSocket
    {
      get
      {
        if (m_copiedSocket == null)
        {
          m_copiedSocket = GetSocketByName("Copied");
        }
        return m_copiedSocket;
      }
    }


    protected virtual void SetSource(string sourceFileName)
    {
      SourceFileName = sourceFileName;
    }

    protected virtual void CopyTo(string destFileName)
    {
      string srcFileName = SourceFileName;
      try
      {
        // This File.Copy overload does not overwrite, so an existing destination file raises
        // IOException.
        File.Copy(srcFileName, destFileName);
      }
      catch (ArgumentException)
      {
        Throw(TextResources.ErrMsg_EitherPathNotSet, true);
      }
      catch (PathTooLongException)
      {
        Throw(String.Format(
          TextResources.ErrMsg_EitherPathTooLong, srcFileName, destFileName), 
          true);
      }
      catch (DirectoryNotFoundException)
      {
        Throw(String.Format(
          TextResources.ErrMsg_EitherPathInvalid, srcFileName, destFileName), 
          true);
      }
      catch (FileNotFoundException)
      {
        Throw(String.Format(TextResources.ErrMsg_FileNotFound, srcFileName), 
          true);
      }
      catch (NotSupportedException)
      {
        Throw(String.Format(
          TextResources.ErrMsg_EitherPathInvalid, srcFileName, destFileName), 
          true);
      }
      catch (IOException)
      {
        Throw(String.Format(
          TextResources.ErrMsg_FileExistsAtDestination, destFileName), true);
      }
      catch (UnauthorizedAccessException)
      {
        Throw(TextResources.ErrMsg_InsufficientPermission, true);
      }

      TriggerSocket(CopiedSocket, destFileName);
    }


    [LocalizedCategory(typeof(TextResources), "Category_Operation")]
    [LocalizedDescription(typeof(TextResources), "LD_FileCopier_SourceFileName")]
    public string SourceFileName
    {
      get
      {
        return m_sourceFileName;
      }
      set
      {
        m_sourceFileName = value;
      }
    }
  }
}
