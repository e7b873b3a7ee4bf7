/*
 * Keeps an in-memory, bindable list of configuration profiles in step with one JSON file on disk.
 * The constructor fixes the profile type and file name, then loads at once. Loading derives the
 * full path from the profile type (the installed application folder for SYSTEM, the common
 * application data folder for USER) and creates an empty file when none exists. On a JSON error it
 * moves the unreadable file to a .bak copy and starts empty. The query methods read the loaded
 * collection, and most of them throw when it is empty, while saving copies the previous file to
 * .bak before rewriting it.
 */
using RENVAREX.EvveTix.BridgeShared.ConfigSettings;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace RENVAREX.EvveTix.BridgeShared.DorriTor
{
	/// <summary>
	/// Every property setter raises PropertyChanged, so a bound view sees a replaced value. Edits
	/// inside ConfigProfiles are reported by the ObservableCollection itself, not by this class.
	/// </summary>
	public class ConfigProfileManager : INotifyPropertyChanged
	{
		#region Fields and Events
		private static readonly ILog _Logger = LogManager.GetLogger(typeof(ConfigProfileManager).Name);
		private ProfileType _profileType;
		private string _partialFilename = string.Empty;
		private string _fullFilename = string.Empty;
		private bool _isSaved;
		/// <summary>
		/// Starts as an empty collection, so queries made before a successful load see a count of
		/// zero rather than null; loading replaces the whole collection.
		/// </summary>
		private ObservableCollection<ConfigProfileBase> _configProfiles = new ObservableCollection<ConfigProfileBase>();

		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Properties
		public ProfileType ProfileType
		{
			get { return _profileType; }
			set
			{
				_profileType = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Just the Filename.Extension portion of the <see cref="FullFilename"/>.
		/// </summary>
		public string PartialFilename
		{
			get { return _partialFilename; }
			set
			{
				_partialFilename = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// The <see cref="ProfileType"/> determines part of the path selection. It can be the installed application folder or ProgramData.
		/// </summary>
		public string FullFilename
		{
			get { return _fullFilename; }
			set
			{
				_fullFilename = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// This property is used to determine if there are any changes that have not been saved to disk.
		/// </summary>
		public bool IsSaved
		{
			get { return _isSaved; }
			set
			{
				_isSaved = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Observable Collection of specified Configuration Profiles.
		/// </summary>
		public ObservableCollection<ConfigProfileBase> ConfigProfiles
		{
			get { return _configProfiles; }
			set
			{
				_configProfiles = value;
				RaisePropertyChanged();
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor that places configuration file into designated local folder that has the name of the
		/// <paramref name="partialFilename"/> parameter for filename.
		/// </summary>
		/// <param name="profileType">A <see cref="ProfileType"/> category for the profile (enumerated value).</param>
		/// <param name="partialFilename">Executable filename to locate as a destination for the filename.</param>
		public ConfigProfileManager(ProfileType profileType, string partialFilename)
		{
			// ProfileType is stored before the file name is checked. UNKNOWN passes here, but
			// SetFullFilename then throws an ArgumentException that RetrieveAllProfiles does not
			// catch, so construction fails.
			string msg = @"Class " + MethodBase.GetCurrentMethod().ReflectedType?.Name + @" Method " + MethodBase.GetCurrentMethod().Name + @" called.";
			_Logger.Info(msg);
			ProfileType = profileType;

			// Both null and empty names are rejected, each with ArgumentNullException.
			if (string.IsNullOrEmpty(partialFilename))
			{
				throw new ArgumentNullException(nameof(partialFilename));
			}

			PartialFilename = partialFilename;
			// Because loading runs here, constructing a manager can create or rewrite the file on
			// disk as a side effect.
			RetrieveAllProfiles();
		} 
		#endregion
		#region Methods
		/// <summary>
		/// Retrieve all profiles from the configuration file.
		/// </summary>
		public void RetrieveAllProfiles()
		{
			string msg = @"Class " + MethodBase.GetCurrentMethod().ReflectedType?.Name + @" Method " + MethodBase.GetCurrentMethod().Name + @" called.";
			_Logger.Info(msg);

			try
			{
				// The path is recomputed on every call, so any change to ProfileType or
				// PartialFilename since construction takes effect.
				SetFullFilename();  // Set The Full Path Name

				if (!File.Exists(FullFilename))
				{
					// A missing SYSTEM file is skipped here but still created by the else branch
					// below, so both types end up with a file; only USER logs a warning first.
					if (ProfileType == ProfileType.USER)  // User profiles should have a configuration file
					{
						msg = $@"File not found: For {ProfileType} profiles, the file {FullFilename} does not exist.";
						_Logger.Warn(msg);
						
						CreateNewFile();
					}
				}

				// If PartialFilename was set to "" after construction, Path.Combine returns the
				// folder alone, so FullFilename is non-empty but this check still fails, a warning
				// is logged and the collection is left as it was.
				if (IsValidforRetrieval())
				{
					if (File.Exists(FullFilename))
					{
						msg = $@"Retrieving all profiles from {FullFilename}.";
						_Logger.Info(msg);

						// Read File
						using (StreamReader r = File.OpenText(_fullFilename))
						{
							// Ignore lets files with extra members still load. Auto reads the
							// $type entries written by SaveAllProfiles, so derived profiles such
							// as DeviceConfigProfile come back as their own type rather than the
							// base.
							var settings =
							new JsonSerializerSettings
							{
								MissingMemberHandling = MissingMemberHandling.Ignore,
								TypeNameHandling = TypeNameHandling.Auto
							};

							ConfigProfiles = JsonConvert.DeserializeObject<ObservableCollection<ConfigProfileBase>>(r.ReadToEnd(), settings);
							
							// A null result is replaced so that later Count checks never meet a
							// null collection.
							if (ConfigProfiles == null)
							{
								ConfigProfiles = new ObservableCollection<ConfigProfileBase>();
							}
						}
					}
					else
					{
						CreateNewFile();
					}
				}
				else
				{
					msg = $@"Invalid Class Properties: The {this.GetType().Name} properties are not valid for retrieval.";
					_Logger.Warn(msg);
				}
			}
			catch (JsonException ex)
			{
				// Only JSON errors are handled; IO errors and the ArgumentException from
				// SetFullFilename propagate to the caller.
				msg = $@"RetrieveAllProfiles method encountered a Json Deserialization error: {ex.Source + "-" + ex.Message}.";
				_Logger.Error(msg);
				// The unreadable file is deleted after being copied to .bak, so SaveAllProfiles
				// inside CreateNewFile finds no file and does not copy again, and the .bak keeps
				// the unreadable content.
				this.BackupExistingFile(true);

				CreateNewFile();
			}
		}

		/// <summary>
		/// Returns the first enabled DEVICE/USER profile, in collection order, whose FolderPath
		/// matches ignoring case, or null when none does. It throws when nothing is loaded or when
		/// called with any other type pair.
		/// </summary>
		public DeviceConfigProfile FindFirstMatchingProfile(ContentSourceType contentSourceType, ProfileType profileType, string folderPath)
		{
			string msg = @"Class " + MethodBase.GetCurrentMethod().ReflectedType?.Name + @" Method " + MethodBase.GetCurrentMethod().Name + @" called.";
			_Logger.Info(msg);

			if (_configProfiles != null && _configProfiles.Count > 0)
			{
				// Emptiness is tested first, so an empty collection reports the "no loaded"
				// message even when the type pair is also unsupported.
				if (contentSourceType == ContentSourceType.DEVICE && profileType == ProfileType.USER)
				{
					ICollection<DeviceConfigProfile> profiles = this.ListEnabledDeviceProfiles(contentSourceType, profileType);
					msg = $@"Searching {profiles.Count} profiles for folderPath {folderPath}.";
					_Logger.Info(msg);

					foreach (ConfigProfileBase configProfile in profiles)
					{
						if (configProfile is DeviceConfigProfile cp)
						{
							if (cp.FolderPath.Equals(folderPath, StringComparison.InvariantCultureIgnoreCase))
							{
								msg = "Found profile named " + cp.Name + " watching " + folderPath + ".";
								_Logger.Info(msg);
								return cp;
							}
						}
					}

					msg = "Error: No device profiles found for folderPath " + folderPath + ".";
					_Logger.Error(msg);
					return null;
				}

				msg = "This method can only be used to search for Device content source types for User profile types.";
				_Logger.Error(msg);
				throw new Exception(msg);
			}

			msg = "There are currently no loaded Config Profiles to search.";
			_Logger.Error(msg);
			throw new Exception(msg);
		}
		
		/// <summary>
		/// The device profile, enabled or not, whose FolderPath is the given folder (case ignored);
		/// null when none is.
		/// </summary>
		public DeviceConfigProfile FindProfileByFolderPath(string folderPath)
		{
			string msg = @"Class " + MethodBase.GetCurrentMethod().ReflectedType?.Name + @" Method " + MethodBase.GetCurrentMethod().Name + @" called.";
			_Logger.Info(msg);

			if (_configProfiles == null)
			{
				return null;
			}
			// OfType skips non-device profiles. The static string.Equals compares a null
			// FolderPath without throwing, and disabled profiles and every content-source and
			// profile type are included.
			return _configProfiles.OfType<DeviceConfigProfile>().FirstOrDefault(p => string.Equals(p.FolderPath, folderPath, StringComparison.InvariantCultureIgnoreCase));
		}

		public ICollection<DeviceConfigProfile> ListEnabledDeviceProfiles(ContentSourceType contentSourceType, ProfileType profileType)
		{
			string msg = @"Class " + MethodBase.GetCurrentMethod().ReflectedType?.Name + @" Method " + MethodBase.GetCurrentMethod().Name + @" called.";
			_Logger.Info(msg);

			if (_configProfiles != null && _configProfiles.Count > 0)
			{
				// ToList returns a separate list, so later changes to the collection do not show
				// in it. A loaded collection with no matches yields an empty list; only an empty
				// collection throws.
				return _configProfiles.OfType<DeviceConfigProfile>().Where(p => p.ContentSourceType == contentSourceType && p.ProfileType == profileType && p.IsEnabled == true).ToList();
			}
			throw new Exception("There are currently no loaded Config Profiles to search.");
		}
		
		/// <summary>
		/// Unlike its neighbours, this returns null instead of throwing when nothing is loaded, and
		/// it keeps disabled profiles and every derived type.
		/// </summary>
		public ICollection<ConfigProfileBase> ListAllProfilesByTypes(ContentSourceType contentSourceType, ProfileType profileType)
		{
			string msg = @"Class " + MethodBase.GetCurrentMethod().ReflectedType?.Name + @" Method " + MethodBase.GetCurrentMethod().Name + @" called.";
			_Logger.Info(msg);

			if (ConfigProfiles != null && ConfigProfiles.Count > 0)
			{
				return ConfigProfiles.Where(p => p.ContentSourceType == contentSourceType && p.ProfileType == profileType).ToList();
			}
			return null;
		}

		/// <summary>
		/// Works like FindFirstMatchingProfile but includes disabled profiles and returns every
		/// match, giving an empty list when none match.
		/// </summary>
		public ICollection<DeviceConfigProfile> FindAnyRelatedProfiles(ContentSourceType contentSourceType, ProfileType profileType, string folderPath)
		{
			string msg = @"Class " + MethodBase.GetCurrentMethod().ReflectedType?.Name + @" Method " + MethodBase.GetCurrentMethod().Name + @" called.";
			_Logger.Info(msg);

			if (_configProfiles != null && _configProfiles.Count > 0)
			{
				if (contentSourceType == ContentSourceType.DEVICE && profileType == ProfileType.USER)
				{
					// The collection is known to be non-empty here, so ListAllProfilesByTypes
					// returns a list rather than null.
					ICollection<ConfigProfileBase> profiles = this.ListAllProfilesByTypes(contentSourceType, profileType);
					msg = $@"Searching {profiles.Count} profiles for folderPath {folderPath}.";
					_Logger.Info(msg);
					List<DeviceConfigProfile> lstDeviceConfigProfile = new List<DeviceConfigProfile>();

					foreach (ConfigProfileBase configProfile in profiles)
					{
						if (configProfile is DeviceConfigProfile cp)
						{
							if (cp.FolderPath.Equals(folderPath, StringComparison.InvariantCultureIgnoreCase))
							{
								msg = "Found profile named " + cp.Name + " watching " + folderPath + ".";
								_Logger.Info(msg);
								lstDeviceConfigProfile.Add(cp);
							}
						}
					}
					return lstDeviceConfigProfile;
				}

				msg = "This method can only be used to search for Device content source types for User profile types.";
				_Logger.Error(msg);
				throw new Exception(msg);
			}

			msg = "There are currently no loaded Config Profiles to search.";
			_Logger.Error(msg);
			throw new Exception(msg);
		}
		
		/// <summary>
		/// Any type pair other than USER/DEVICE returns an empty list rather than throwing. The
		/// given profile is itself returned when it is in the collection, since its own FolderPath
		/// matches.
		/// </summary>
		public ICollection<ConfigProfileBase> FindSimilarProfiles(ConfigProfileBase similarToProfile)
		{
			string msg = @"Class " + MethodBase.GetCurrentMethod().ReflectedType?.Name + @" Method " + MethodBase.GetCurrentMethod().Name + @" called.";
			_Logger.Info(msg);
			List<ConfigProfileBase> lstConfigProfiles = new List<ConfigProfileBase>();

			if (_configProfiles != null && _configProfiles.Count > 0)
			{
				if (similarToProfile.ProfileType == ProfileType.USER && similarToProfile.ContentSourceType == ContentSourceType.DEVICE)
				{
					ICollection<ConfigProfileBase> profiles = ListAllProfilesByTypes(similarToProfile.ContentSourceType, similarToProfile.ProfileType);
					// A USER/DEVICE profile that is not a DeviceConfigProfile makes this cast
					// throw InvalidCastException.
					DeviceConfigProfile similarDeviceProfile = (DeviceConfigProfile)similarToProfile;
					msg = $@"Searching {profiles.Count} profiles for folderPath {similarDeviceProfile.FolderPath}.";
					_Logger.Info(msg);

					foreach (ConfigProfileBase configProfile in profiles)
					{
						if (configProfile is DeviceConfigProfile cp)
						{
							if (cp.FolderPath.Equals(similarDeviceProfile.FolderPath, StringComparison.InvariantCultureIgnoreCase))
							{
								msg = "Found profile named " + cp.Name + " watching " + similarDeviceProfile.FolderPath + ".";
								_Logger.Info(msg);
								lstConfigProfiles.Add(cp);
							}
						}
					}
				}

				return lstConfigProfiles;
			}

			msg = "There are currently no loaded Config Profiles to search.";
			_Logger.Error(msg);
			throw new Exception(msg);
		}

		/// <summary>
		/// Saves the <see cref="ObservableCollection{T}"/> of <see cref="ConfigProfileBase"/> objects to disk.
		/// </summary>
		public void SaveAllProfiles()
		{
			// When ConfigProfiles is null nothing is written and IsSaved is left unchanged.
			string msg = @"Class " + MethodBase.GetCurrentMethod().ReflectedType?.Name + @" Method " + MethodBase.GetCurrentMethod().Name + @" called.";
			_Logger.Info(msg);

			try
			{
				if (ConfigProfiles != null)
				{
					msg = $@"Saving all profiles into {FullFilename}";
					_Logger.Info(msg);

					if (File.Exists(FullFilename))
					{
						// For example, an existing profiles.json is copied over any older
						// profiles.json.bak and then deleted. If the write below fails, the .bak
						// holds the only copy of the previous data.
						BackupExistingFile(true);
					}

					// Write Json File
					using (StreamWriter w = File.CreateText(FullFilename))
					{
						// Json.NET
						var settings =
						new JsonSerializerSettings
						{
							Formatting = Formatting.Indented,
							TypeNameHandling = TypeNameHandling.Auto
						};
						// Auto adds a $type entry to each element whose runtime type differs from
						// ConfigProfileBase, which the loader needs to rebuild derived profiles.
						w.Write(JsonConvert.SerializeObject(ConfigProfiles, settings));
					}
					// The field is set directly, so no PropertyChanged is raised for IsSaved here.
					_isSaved = true;
				}
			}
			catch (Exception ex)
			{
				string errorMsg = $@"{MethodBase.GetCurrentMethod().ReflectedType?.Name}.{ MethodBase.GetCurrentMethod().Name} exception: {ex.Source + "-" + ex.Message}";
				_Logger.Error(errorMsg);
				// The rethrow keeps the original stack. Through CreateNewFile it can surface from
				// RetrieveAllProfiles and the constructor.
				throw;
			}
		}
		/// <summary>
		/// Property change notification for this class and used when changed properties need to be saved, bound, or acted upon.
		/// </summary>
		/// <param name="caller"></param>
		protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string caller = "")
		{
			// CallerMemberName fills caller with the calling member's name, so each setter reports
			// its own property without passing a string.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(caller));
		}

		#endregion

		#region Helpers
		/// <summary>
		/// The in-memory collection is replaced with an empty one before writing, so any previously
		/// loaded profiles are dropped.
		/// </summary>
		private void CreateNewFile()
		{
			string msg = @"Class " + MethodBase.GetCurrentMethod().ReflectedType?.Name + @" Method " + MethodBase.GetCurrentMethod().Name + @" called.";
			_Logger.Info(msg);

			ConfigProfiles = new ObservableCollection<ConfigProfileBase>();
			SaveAllProfiles();
		}

		private void BackupExistingFile(bool deleteExistingFile)
		{
			string msg = @"Class " + MethodBase.GetCurrentMethod().ReflectedType?.Name + @" Method " + MethodBase.GetCurrentMethod().Name + @" called.";
			_Logger.Info(msg);

			try
			{
				// Overwriting means only the latest prior copy survives repeated saves. Copy
				// throws when FullFilename is absent; SaveAllProfiles checks first, and the JSON
				// catch runs only after the file was opened.
				File.Copy(FullFilename, FullFilename + ".bak", true);
				if (deleteExistingFile)
				{
					File.Delete(FullFilename);
				}

				return;
			}
			catch (Exception ex)
			{
				string errorMsg = $@"{MethodBase.GetCurrentMethod().ReflectedType?.Name}.{ MethodBase.GetCurrentMethod().Name} exception: {ex.Source + "-" + ex.Message}";
				_Logger.Error(errorMsg);
				throw;
			}
		}

		/// <summary>
		/// This method sets the FullFilename for usage, based upon the <see cref="ProfileType"/>:
		/// SYSTEM is in the application directory, and USER is in the ProgramData area.
		/// </summary>
		private void SetFullFilename()
		{
			string msg = @"Class " + MethodBase.GetCurrentMethod().ReflectedType?.Name + @" Method " + MethodBase.GetCurrentMethod().Name + @" called.";
			_Logger.Info(msg);

			// For USER with "devices.json", the path is the common application data folder
			// combined with "devices.json"; setting FullFilename through the property also raises
			// PropertyChanged.
			switch (ProfileType)
			{
				case ProfileType.SYSTEM:
					FullFilename = Path.Combine(ConfigSettingsHelper.GetInstalledAppPath(), PartialFilename);
					break;
				case ProfileType.USER:
					FullFilename = Path.Combine(ConfigSettingsHelper.GetCommonAppDataPath(), PartialFilename);
					break;
				case ProfileType.UNKNOWN:
				default:
					throw new ArgumentException("The ProfileType should be set to System or User.");
			}
		}

		private bool IsValidforRetrieval()
		{
			// All three values must be usable, so an empty PartialFilename blocks loading even
			// when FullFilename already holds a folder path.
			return ProfileType != ProfileType.UNKNOWN
				&& !string.IsNullOrEmpty(PartialFilename)
				&& !string.IsNullOrEmpty(FullFilename);
		}
		#endregion
	}
}
