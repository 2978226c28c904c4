using System;

namespace DALLETRA.DataAccess
{
  // Static metadata about a config' provider.
  public interface IConfigurationProviderTemplate
  {
    /// <summary>The name of the type of configuration provider ("database", "XML", etc).</summary>
    string Name
    {
      get;
    }

    /// <summary>
    /// This is a general description of what the provider does. Derived
    /// classes perform this member's get() operation.</summary>
    string Description
    {
      get;
    }

    /// <summary>
    /// This is an try to stop providers being null references. Derived
    /// classes perform this member's get() operation. It may be that
    /// the derived class doesn't instantiate a dynamic object, or it
    /// may be that the returned references a disk file. Setup()
    /// should be implemented on instances of this interface class.</summary>
    Type ProviderType
    {
      get;
    }

    /// <summary>
    /// Builds a new provider instance; when ProvidersRequireSetup is true, pass it to Setup before
    /// use.
    /// </summary>
    IConfigurationProvider Create();

    /// <summary>
    /// True when each provider made by Create must go through Setup before it can be used.
    /// </summary>
    bool ProvidersRequireSetup
    {
      get;
    }

    /// <summary>
    /// Where the configuration provider needs to be set up in some
    /// way: eg. its original source file requires an update.</summary>
    /// <returns>True if successful, false otherwise.</returns>
    bool Setup( IConfigurationProvider provider );
  }
}
