/*
 * Moves a directory in two steps. A path arriving on the Source plug is stored, and a path
 * arriving on the MoveTo plug moves the stored directory to that path. The plugs and the Moved
 * socket are registered in the AddDefault overrides, each after the base registrations. Move
 * failures are caught by exception type and passed to Throw with a resource message, after which
 * the destination path is sent out on the Moved socket. Source must therefore reach the feature
 * before MoveTo.
 */
using System;
using System.IO;
using System.Security;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.FileManipulation
{
   /// <summary>
   /// % 
   /// Description_DirectoryMover 
   /// %
   /// </summary>
   [Feature(ResourceType = typeof(TextResources),
   UserFacing = true,
   TemplateNameKey = "Template_DirectoryMover",
   DescriptionKey = "Description_DirectoryMover")]

   [FeatureCategoryAttribute(typeof(TextResources),
   "Category_FileManipulation")]

   [FeatureConnectorDescriptionAttribute("Source", typeof(TextResources),
       "FCD_DirectoryMover_Source")]
   [FeatureConnectorDescriptionAttribute("MoveTo", typeof(TextResources),
       "FCD_DirectoryMover_MoveTo")]
   [FeatureConnectorDescriptionAttribute("Moved", typeof(TextResources),
       "FCD_DirectoryMover_Moved")]

   [Serializable()]
   public class DirectoryMover : BusyCoordinator
   {

      /// <summary>
      /// Not serialized, so it is null after deserialization, and MovedSocket looks it up again by
      /// name on first use.
      /// </summary>
      [NonSerialized()]
      private ISocket m_movedSocket = null;
      /// <summary>
      /// Set only by SetSource and kept across serialization; MoveTo reads whatever it holds, which
      /// is null if no Source has arrived.
      /// </summary>
      private string m_sourceDirectoryName;

      public DirectoryMover()
         : base()
      {
      }

      public DirectoryMover(string name)
         : base(name)
      {
      }

      protected override void AddDefaultPlugs()
      {
         base.AddDefaultPlugs();
         AddPlug<string>("Source", SetSource);
         AddPlug<string>("MoveTo", MoveTo);
      }

      protected override void AddDefaultSockets()
      {
         base.AddDefaultSockets();
         AddSocket<string>("Moved");
      }

      protected ISocket MovedSocket
      {
         get
         {
            if (m_movedSocket == null)
            {
               m_movedSocket = GetSocketByName("Moved");
            }
            return m_movedSocket;
         }
      }

      protected virtual void SetSource(string sourceDirectoryName)
      {
         m_sourceDirectoryName = sourceDirectoryName;
      }

      protected virtual void MoveTo(string destDirName)
      {
         // Read once into a local so that the move and every error message use the same source
         // value.
         string sourceDirName = m_sourceDirectoryName;
         try
         {
            DirectoryInfo di = new DirectoryInfo(sourceDirName);
            // A missing source is reported here with the not-found message before Directory.Move
            // is attempted.
            if (!di.Exists)
            {
               Throw(String.Format(TextResources.ErrMsg_DirectoryNotFound, sourceDirName), true);
            }
            System.IO.Directory.Move(sourceDirName, destDirName);
         }
         catch (ArgumentException)
         {
            // A null path lands here because ArgumentNullException derives from ArgumentException.
            // For example, with no Source set, new DirectoryInfo(null) throws and is reported as a
            // path not set.
            Throw(TextResources.ErrMsg_EitherPathNotSet, true);
         }
         catch (PathTooLongException)
         {
            Throw(String.Format(TextResources.ErrMsg_EitherPathTooLong, sourceDirName, destDirName), true);
         }
         catch (DirectoryNotFoundException)
         {
            Throw(String.Format(TextResources.ErrMsg_DirectoryNotFound, sourceDirName), true);
         }
         catch (IOException)
         {
            // PathTooLongException and DirectoryNotFoundException derive from IOException, so
            // their catches must come first; any other IO failure is reported as an existing
            // target or a cross-volume move.
            Throw(String.Format(TextResources.ErrMsg_TargetDirExistsOrOnOtherVolume, destDirName), true);
         }
         catch (SecurityException)
         {
            Throw(TextResources.ErrMsg_InsufficientPermission, true);
         }
         catch (UnauthorizedAccessException)
         {
            Throw(TextResources.ErrMsg_InsufficientPermission, true);
         }

         TriggerSocket<string>(
             MovedSocket,
             destDirName);

      }


   }
}
