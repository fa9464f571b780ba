/*
 * Records the name, URL, version and type of each downloadable table and asset bundle in a JSON
 * file, VersionInfo, under temporaryCachePath/Assets, the same folder LangPack.LoadFile reads
 * downloaded tables from. Import accepts either the format Save writes, a "VersionInfo" array, or
 * separate "entityVersions" and "assetVersions" lists. CheckPatch imports the server's data and
 * overwrites the stored file with it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.IO;
using AssetType = AssetManager.AssetType;
namespace Lorneren
{
	public class PatchInfo
	{
		public AssetType patchType;
		public string name;
		public string url;
		public string version;
	}
	public class VersionInfo
	{
		public Dictionary<string, PatchInfo> patchInfos = new Dictionary<string, PatchInfo>();

		/// <summary>
		/// Reading this property creates the Assets folder if it is missing, so Save can always
		/// open the file path.
		/// </summary>
		public string fullPath
		{
			get
			{
				var versionPath = new StringBuilder();
				versionPath.Append (Application.temporaryCachePath);
				versionPath.Append ("/Assets/");
				if (!Directory.Exists(versionPath.ToString()))
				{
					Directory.CreateDirectory (versionPath.ToString ());
				}
				versionPath.Append ("VersionInfo");
				return versionPath.ToString ();
			}
		}

		/// <summary>
		/// A missing file clears patchInfos instead of leaving earlier entries in place.
		/// </summary>
		public void Load()
		{
			if (File.Exists (fullPath)) 
			{
				FileInfo fi = new FileInfo (fullPath);
				if (fi != null) 
				{
					if(fi.Exists)
					{
						string text = File.ReadAllText (fi.FullName);
						Debug.Log ("text : " + text);
						Import(new JSONObject(text)); 
					}
				}
			}
			else
			{
				patchInfos.Clear ();
			}
		}

		/// <summary>
		/// Writes {"VersionInfo":[{"patchType":..,"name":..,"url":..,"version":..},..]}, the exact
		/// shape Import's first branch reads back. The old file is deleted and then recreated.
		/// </summary>
		public void Save()
		{
			var stringBuilder = new StringBuilder();

            stringBuilder.Append("{\"VersionInfo\":[");
			var first = true;
            foreach (var p in patchInfos.Values)
            {
				if (first) 
				{
					stringBuilder.Append("{");
					first = false;
				}
				else 
				{
					stringBuilder.Append(",{");
				}

				stringBuilder.Append("\"patchType\":\""); stringBuilder.Append(p.patchType.ToString()); stringBuilder.Append("\",");
				stringBuilder.Append("\"name\":\""); stringBuilder.Append(p.name); stringBuilder.Append("\",");
				stringBuilder.Append("\"url\":\""); stringBuilder.Append(p.url); stringBuilder.Append("\",");
				stringBuilder.Append("\"version\":\""); stringBuilder.Append(p.version); stringBuilder.Append("\"}");
            }
			stringBuilder.Append("]}");

			if (File.Exists(fullPath)) 
			{
				File.Delete (fullPath);
			}
			FileStream fs = File.Open(fullPath, FileMode.Create); 
			StreamWriter sw = new StreamWriter(fs);
			sw.Write(stringBuilder.ToString());
			sw.Close();
			fs.Close();
		}

		public PatchInfo ConvertPatchInfo(AssetType assetType, JSONObject data)
		{
			var p = new PatchInfo();
			p.patchType = assetType;
			p.name = data.GetString("name");
			p.url = data.GetString("url");
			p.version = data.GetString("version");
			return p;
		}

		/// <summary>
		/// Entries from "entityVersions" are typed Table and those from "assetVersions"
		/// AssetBundle. In the saved format, each entry carries its own patchType, which is parsed
		/// back into an AssetType.
		/// </summary>
		public void Import(JSONObject data)
		{
			patchInfos.Clear ();

			if (data.Get ("VersionInfo") != null) 
			{
				var jsonList = data.GetJSONList("VersionInfo");
				if (jsonList != null)
				{
					for (var i = 0; i < jsonList.Count; ++i)
					{
						var p = ConvertPatchInfo(Util.Parse<AssetType>(jsonList[i].GetString("patchType")), jsonList[i]);
						// Names are dictionary keys, so a repeated name throws from
						// Dictionary.Add, even across the two server lists.
						patchInfos.Add(p.name, p);
						Debug.Log(p.name);
					}
				}
			} 
			else 
			{
				var entityVersionList 	= data.GetJSONList("entityVersions");
				var assetVersionList    = data.GetJSONList("assetVersions");
				
				if (entityVersionList != null)
				{
					for (var i = 0; i < entityVersionList.Count; ++i)
					{
						var p = ConvertPatchInfo(AssetType.Table, entityVersionList[i]);
						patchInfos.Add(p.name, p);
					}
				}

				if (assetVersionList != null)
				{
					for (var i = 0; i < assetVersionList.Count; ++i)
					{
						var p = ConvertPatchInfo(AssetType.AssetBundle, assetVersionList[i]);
						patchInfos.Add(p.name, p);
					}
				}
			}
		}
	}
	public class PatchManager
	{
		/// <summary>
		/// updateVersion is rebuilt from the server data and saved, which replaces the stored
		/// VersionInfo file entirely.
		/// </summary>
		public static void CheckPatch(JSONObject data)
		{
			var currentVersion = new VersionInfo();
			var updateVersion = new VersionInfo();

			currentVersion.Load();
			updateVersion.Import(data);
			updateVersion.Save();
		}
	}
}
