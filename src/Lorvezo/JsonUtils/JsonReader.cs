using System.IO;
using UnityEngine;

namespace Lorvezo.JsonUtils
{
	/// <summary>
	/// Reads JSON files through JsonUtility, so private [SerializeField] fields are filled and
	/// OnAfterDeserialize runs.
	/// </summary>
	public static class JsonReader
	{
		public static T ReadJson<T>(string path)
		{
			return JsonUtility.FromJson<T>(File.ReadAllText(path));
		}
	}
}
