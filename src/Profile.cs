/*
 * Holds a player's profile and saves it as a binary file in a profiles folder under the persistent
 * data path. There is one file per profile, named after the profile with spaces turned into
 * underscores. The static activeProfile loads lazily from the name kept in PlayerPrefs and creates
 * and saves a default profile when no file is found. Setting it writes the name back to
 * PlayerPrefs. LoadAll reads every file in the folder.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;

using UnityEngine;

[Serializable]
public class Profile
{
	private static Profile _activeProfile;
	private static string _profilesPath = Application.persistentDataPath +  "/profiles";

	public string name;
	public bool hasHeardIntro;
	public GameState gameState;
	
	public Profile(string name)
	{
		this.name = name;
		this.hasHeardIntro = false;
		gameState = new GameState();
	}

	public static Profile activeProfile
	{
		get
		{
			if (_activeProfile == null)
			{
				var name = PlayerPrefs.GetString("active_profile");
				if (name != null)
				{
					// For example, a stored name "Spelare 2" loads the file "Spelare_2" in the
					// profiles folder.
					_activeProfile = Profile.Load(_profilesPath + "/" + name.Replace(" ", "_"));
                    if (_activeProfile == null)
                    {
                        _activeProfile = CreateDefaultProfile();
                    }
                }
			}
			return _activeProfile;
		}
		set 
		{
			_activeProfile = value;
			// value must not be null, since its name is read here.
			PlayerPrefs.SetString("active_profile", value.name);
			PlayerPrefs.Save();
		}
	}

	public string profileSavePath
	{
		get
		{
			return _profilesPath + "/" + name.Replace(" ", "_");
		}
	}

	public static Profile[] LoadAll()
	{
		if (Directory.Exists(_profilesPath)) {
			var files = Directory.GetFiles(_profilesPath);
			return files.Select(file => {
				// Every file in the folder is deserialized as a Profile, so any other kind of file
				// there makes the load throw.
				return Load(file);
			}).ToArray();
		} else {
			Debug.Log("Directory not found..");
		}
		
		// Returns an empty array, not null, when the folder is missing.
		return new Profile[0];
	}

	public static Profile Load(string path)
	{
		Debug.Log("Loading profile at path " + path);
		if (File.Exists(path))
		{
			Debug.Log(path);
			BinaryFormatter bf = new BinaryFormatter();
			using (FileStream file = File.Open(path, FileMode.Open))
			{
				Profile profile = (Profile)bf.Deserialize(file);
				file.Close();
				Debug.Log("Done.. (" + profile.name + ")");
				return profile;
			}
		}
		
		Debug.Log("File not found..");
		return null;
	}

	private static void CreateDirectoryIfNeeded()
	{
		if (!Directory.Exists(_profilesPath))
		{
			Directory.CreateDirectory(_profilesPath);
		}
	}


	public void Save()
	{
		CreateDirectoryIfNeeded();
		var path = profileSavePath;
		// FileMode.Create replaces an existing file of the same name.
		using (FileStream file = File.Open(path, FileMode.Create))
		{
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(file, this);
			file.Close();
		}
		Debug.Log("Done..");
	}

    private static Profile CreateDefaultProfile()
    {
        // The default is always "Spelare 1". It is saved and then set active, which also stores
        // its name in PlayerPrefs.
        var index = 1;
        var name = "Spelare " + index;
        var profile = new Profile(name);
        profile.Save();
        activeProfile = profile;
        return profile;
    }
}
