/*
 * Stores any serializable object in PlayerPrefs as a Base64 string of its BinaryFormatter bytes
 * under a given key, and reads it back the same way. Save returns false only when PlayerPrefs
 * throws PlayerPrefsException on the write. Load returns the type's default value when the key is
 * absent.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

public class FileController {
	public FileController() {
	}



	public static bool Save<T>(string prefKey, T serializableObject) {
		var data = new System.IO.MemoryStream();
		var bf = new BinaryFormatter();
		bf.Serialize(data, serializableObject);
		
		var value = Convert.ToBase64String(data.ToArray());
		try {
            UnityEngine.PlayerPrefs.SetString(prefKey, value);
		} catch (UnityEngine.PlayerPrefsException) {
			return false;
		}
		return true;
	}

	public static T Load<T>(string prefKey) {
        if (!UnityEngine.PlayerPrefs.HasKey(prefKey)) return default(T);
		var bf = new BinaryFormatter();
        var value = UnityEngine.PlayerPrefs.GetString(prefKey);
		var data = new System.IO.MemoryStream(Convert.FromBase64String(value));
		T obj = (T)bf.Deserialize(data);
		return obj;
	}
}
