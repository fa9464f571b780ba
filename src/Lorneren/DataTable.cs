using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Lorneren
{
    public abstract class DataTable
	{
        public void LoadFile(string tableName, bool useEncrypt = true)
        {
			StringBuilder path = new StringBuilder();
			path.Append (Application.temporaryCachePath);
			path.Append ("/Assets/");
			path.Append (tableName);

			string loadpath = path.ToString ();

			StringBuilder stBuilder = new StringBuilder ();

            if (!File.Exists(loadpath))
            {
				// Load as resource
				TextAsset asset = Resources.Load (tableName, typeof(TextAsset)) as TextAsset;
                if (asset != null)
                {
                    stBuilder.Append("{");
                    stBuilder.Append(string.Format("\"{0}\" : {1}", tableName, JSONObject.TsvToJson(asset.text)));
                    stBuilder.Append("}");
                }
            }
            else
            {
                FileStream fs = File.OpenRead(loadpath);
                string text;
                using (StreamReader reader = new StreamReader(fs, Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }
                string result = string.Empty;
                if (useEncrypt)
                {
                    byte[] dec = null;
					if (Aes.Decrypt (System.Convert.FromBase64String (text), Aes.Type.Simple, out dec)) {
						result = Encoding.UTF8.GetString(dec);
					}
				}
				else
				{
					result = text;
				}
				stBuilder.Append (result);
            }

			JSONObject root = new JSONObject(stBuilder.ToString());

			List<JSONObject> dataList = root.GetJSONList (tableName);
			if (dataList != null) {
				InsertData (dataList);
			}
        }

		public void LoadLocalFile(string tableName, bool useEncrypt = true)
		{
			StringBuilder path = new StringBuilder();
			path.Append (Application.temporaryCachePath);
			path.Append ("/Assets/");
			path.Append (tableName);
			string loadpath = path.ToString ();
			StringBuilder stBuilder = new StringBuilder ();
			TextAsset asset = Resources.Load (tableName, typeof(TextAsset)) as TextAsset;
			if (asset != null)
			{
				stBuilder.Append("{");
				stBuilder.Append(string.Format("\"{0}\" : {1}", tableName, JSONObject.TsvToJson(asset.text)));
				stBuilder.Append("}");
			}
			JSONObject root = new JSONObject(stBuilder.ToString());
			List<JSONObject> dataList = root.GetJSONList (tableName);
			if (dataList != null) {
				InsertData (dataList);
			}
		}

		public void LoadText(string text) {
			StringBuilder stBuilder = new StringBuilder ();
			string tableName = "EAAnimals";
            if (text != null)
            {
                stBuilder.Append("{");
                stBuilder.Append(string.Format("\"{0}\" : {1}", tableName, JSONObject.TsvToJson(text)));
                stBuilder.Append("}");
            }
			JSONObject root = new JSONObject(stBuilder.ToString());
			List<JSONObject> dataList = root.GetJSONList (tableName);
            if (dataList != null)
            {
				InsertData (dataList);
			}
		}

		public abstract void InsertData(List<JSONObject> datas); 
	}
}
