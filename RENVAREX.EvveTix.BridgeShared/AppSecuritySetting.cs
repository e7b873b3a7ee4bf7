/*
 * Holds one application permission entry: the kind of application, a user description, a location
 * split into path and filename, runtime parameters, and read, write and execute flags. It is a
 * plain data holder, and no member checks or combines the values.
 */
namespace RENVAREX.EvveTix.BridgeShared
{
  public class AppSecuritySetting
  {
    /// <summary>
    /// Unknown is the first member, so a setting made with the parameterless constructor starts as
    /// Unknown, with all three permission flags false and all strings empty.
    /// </summary>
    public enum ApplicationTypes
    {
      Unknown,
      Directory,
      Executable,
      Extension
    }

    private ApplicationTypes _appType;
    public ApplicationTypes ApplicationType
    {
      get
      {
        return _appType;
      }
      set
      {
        _appType = value;
      }
    }

    private string _userDescription = string.Empty;
    public string UserDescription
    {
      get
      {
        return _userDescription;
      }
      set
      {
        _userDescription = value;
      }
    }

    private string _path = string.Empty;
    public string Path
    {
      get
      {
        return _path;
      }
      set
      {
        _path = value;
      }
    }

    private string _filename = string.Empty;
    public string Filename
    {
      get
      {
        return _filename;
      }
      set
      {
        _filename = value;
      }
    }

    private string _runtimeParameters = string.Empty;
    public string RuntimeParameters
    {
      get
      {
        return _runtimeParameters;
      }
      set
      {
        _runtimeParameters = value;
      }
    }

    private bool _canRead;
    public bool CanRead
    {
      get
      {
        return _canRead;
      }
      set
      {
        _canRead = value;
      }
    }

    private bool _canWrite;
    public bool CanWrite
    {
      get
      {
        return _canWrite;
      }
      set
      {
        _canWrite = value;
      }
    }

    private bool _canExecute;
    public bool CanExecute
    {
      get
      {
        return _canExecute;
      }
      set
      {
        _canExecute = value;
      }
    }
    public AppSecuritySetting() { }
    /// <summary>
    /// Copies every argument as given, without checks, so passing null for a string replaces the
    /// empty-string default from the field initializers, and later readers then see null.
    /// </summary>
    public AppSecuritySetting(ApplicationTypes appType, string userDescription, string path, string filename, string runtimeParameters, bool canRead, bool canWrite, bool canExecute)
    {
      _appType = appType;
      _userDescription = userDescription;
      _path = path;
      _filename = filename;
      _runtimeParameters = runtimeParameters;
      _canRead = canRead;
      _canWrite = canWrite;
      _canExecute = canExecute;
    }

  }
}
