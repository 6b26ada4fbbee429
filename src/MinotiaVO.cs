using UnityEngine;
using System.IO;
using Minotia.Json;

/// <summary>
/// Saves and loads its own fields as JSON in a file named after its type under the persistent data
/// folder.
/// </summary>
public class MinotiaVO : MinotiaClass {
	
	
	/// <summary>
	/// Save data in the class to a file on disk
	/// </summary>
	public void SaveClassDataToDisk() {
		CheckAndCreateDirectory();
		SaveFile();
	}
	
	/// <summary>
	/// Load data from disk to class variables
	/// </summary>
	public bool LoadClassDataFromDisk() {
		CheckAndCreateDirectory();
		string decodeString = ReadFile();
		
		// Missing or empty file leaves the fields untouched and reports false.
		if(string.IsNullOrEmpty(decodeString)) return false;
		
		JsonSerializer.Decode(this, decodeString);
		return true;
	}
	
	
	////// internal
	
	string SerializedClass() { return JsonSerializer.Encode(this); }
	
	void CheckAndCreateDirectory() {
		if(!Directory.Exists(Application.persistentDataPath+"/Auto")) {
			Directory.CreateDirectory(Application.persistentDataPath+"/Auto");
		}
	}
	
	void SaveFile() {
		// The file name is the type name, so two instances of one type share and overwrite the
		// same file.
		File.WriteAllText(Application.persistentDataPath+"/Auto/"+name, SerializedClass());
	}
	
	string ReadFile() {
		if(File.Exists(Application.persistentDataPath+"/Auto/"+name)) {
			return File.ReadAllText(Application.persistentDataPath+"/Auto/"+name);
		} else {
			return null;
		}
	}
	
}
