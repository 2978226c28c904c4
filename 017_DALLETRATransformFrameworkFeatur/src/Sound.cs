using System;
using System.Media;

using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features {
    /// <summary>
    /// Plays a sound whenever triggered.
    /// </summary>
    [Serializable]
    [FeatureConnectorDescription("Play", typeof(TextResources), "FCD_Sound_Play")]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_Sound", DescriptionKey = "Description_Sound")]
    public class Sound : ConnectorHost {
        /// <summary>
        /// Initialises new instance.
        /// </summary>
        public Sound() {
        }

        /// <summary>
        /// Initialises new instance with given name.
        /// </summary>
        /// <param name="name">the name for the new instance, or <c>null</c> to assign the default name</param>
        public Sound(string name)
            : base(name) {
        }

        /// <summary>
        /// The Play plug takes no data, so any trigger plays the sound.
        /// </summary>
        protected override void AddDefaultPlugs() {
            base.AddDefaultPlugs();
            AddPlug("Play", Play);
        }

        /// <summary>
        /// Plays a sound.
        /// </summary>
        protected virtual void Play() {
            // Plays the standard system beep; no data is used, and repeated triggers each start a
            // new play.
            SystemSounds.Beep.Play();
        }
    }
}
