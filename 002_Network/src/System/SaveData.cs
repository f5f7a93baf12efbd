/*
 * Holds string-keyed values in memory and persists them as JSON. save encrypts the JSON with
 * Misc.encryptAes under a device-derived HMAC-SHA256 key and writes it to a per-environment
 * sflocaldata file under persistentDataPath. It then mirrors the JSON string into PlayerPrefs.
 * load reverses this, and when the file cannot be read or decrypted it rebuilds the file from the
 * PlayerPrefs copy. One shared instance is reached through the static instance property.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Tools;
using UnityEngine;
using Network;

namespace System
{
	public class SaveData
	{
		public const string viewUnLockPrefix = "UNLOCK_VIEW_";
		public const string viewUnlockStoryStagePrefix = "UNLOCK_VIEW_STORY_STAGE_";
		// 暗号化データ固定
		private const string CRYPT_DATA_FIXED = "f7745ac9b0d3f93b09c5";
		private const string SAVE_LOAD_KEY = "d7b8bc0c051969ea9482";
		Dictionary<string, object> mData = new Dictionary<string, object>();
		
		public SaveData()
		{
		
		}
		
		//---
		//- static
		//---

		//インスタンス
		static SaveData mInstance = null;
	
		/***
		* インスタンス取得.
		* 
		* @return SaveData のインスタンス
		*/
		public static SaveData instance
		{
			get
			{
				if (mInstance != null) {
					return mInstance;
				}
				
				SaveData instance = new SaveData ();
				System.SaveData.initialize (instance);
				// initialize stores the new object because mInstance was null, so the freshly
				// created instance is the one returned.
				return mInstance;
			}
		}
	
		/***
		* インスタンスが未設定時にインスタンスを設定する
		* 
		* @param [in] instance : SaveData のインスタンス
		*/
		public static void initialize(SaveData instance)
		{
			if (mInstance == null) {
				mInstance = instance;
			}
		}
		public static void destroy (SaveData instance)
		{
			// Compares references, so only the registered instance clears the slot; passing any
			// other SaveData does nothing.
			if( (object)instance == (object)mInstance ) {
				mInstance = null;
			}
		}
		
		
		byte[] cryptKey()
		{
			// The key depends on the device identifier, so a file copied from another device fails
			// to decrypt and load falls back to PlayerPrefs.
			return Misc.hmacSha256(Misc.stringToByte(SystemInfo.deviceUniqueIdentifier), Misc.stringToByte("YOUR_HMAC_SECRET"));
		}
		
		byte[] cryptKeyFixed()
		{
			return Misc.hmacSha256(Misc.stringToByte(CRYPT_DATA_FIXED), Misc.stringToByte("YOUR_HMAC_SECRET"));
		}		

		public bool isExist(string key)
		{
			return mData.ContainsKey(key);
		}
		
		public object read(string key)
		{
			// Throws KeyNotFoundException for an absent key, so check isExist first.
			return mData[key];
		}
		
		public void write(string key, object value)
		{
			if (mData.ContainsKey(key)) {
				mData[key]= value;
			}
			else {
				mData.Add(key,value);
			}
		}
		
		public bool load()
		{
			try
			{
				// The file name ends with the environment number; for example, environment 2 reads
				// sflocaldata2.
				byte[] crypted = File.ReadAllBytes(Application.persistentDataPath+"/sflocaldata"+NetworkCommon.getEnv());
				byte[] decrypted = Misc.decryptAes(crypted, cryptKey());

				// If the decoded JSON is not a Dictionary<string, object>, the as cast leaves
				// mData null.
				mData = Misc.decodeJson(Misc.byteToString(decrypted)) as Dictionary<string, object>;
				
				Debug.Log("load from : " + Application.persistentDataPath);
				
				return true;
			}
			catch (System.Exception e)
			{
				Debug.Log(e.Message);
				
				// ファイルからの取得に失敗した場合は
				// PlayerPrefsから取得してみる
				string json = LoadPlayerPrefs();
				if (json != string.Empty)
				{
					// Re-encrypts the PlayerPrefs JSON and writes the file, so the next load can
					// read it directly.
					byte[] crypted = Misc.encryptAes(Misc.stringToByte(json), cryptKey());
					// PlayerPrefで取得した値が取れていたらファイルに保存
					File.WriteAllBytes(Application.persistentDataPath+"/sflocaldata"+NetworkCommon.getEnv(), crypted);
					
					mData = Misc.decodeJson(json) as Dictionary<string, object>;
					return true;
				}
				
				return false;
			}
		}
		
		public bool save()
		{
			try
			{
				if (!Directory.Exists(Application.persistentDataPath))
				{
					Directory.CreateDirectory(Application.persistentDataPath);
				}
				
				string json = Misc.encodeJson(mData);
				byte[] crypted = Misc.encryptAes(Misc.stringToByte(json), cryptKey());

				File.WriteAllBytes(Application.persistentDataPath+"/sflocaldata"+NetworkCommon.getEnv(), crypted);
				
				Debug.Log("save to : " + Application.persistentDataPath);

				// PlayerPrefs is updated only after the file write succeeds. A failed write
				// returns false and keeps the old PlayerPrefs copy.
				SavePlayerPrefs(json);

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private string LoadPlayerPrefs()
		{
			string json = PlayerPrefs.GetString(GetEnvironment(), string.Empty);
			return json;
		} 
		private void SavePlayerPrefs(string json)
		{
			PlayerPrefs.SetString(GetEnvironment(), json);
			PlayerPrefs.Save();
		}

		private string GetEnvironment()
		{
			// Environment 4 uses the bare key, and any other value appends its number; for
			// example, environment 2 uses SAVE_LOAD_KEY followed by 2.
			return (NetworkCommon.getEnv() == 4) ? SAVE_LOAD_KEY : SAVE_LOAD_KEY + NetworkCommon.getEnv();
		}

		public void delete()
		{
			// Only the file is removed. The PlayerPrefs copy and mData remain, so the next load
			// restores the file from PlayerPrefs.
			string path = Application.persistentDataPath + "/sflocaldata" + NetworkCommon.getEnv();
			if (File.Exists(path))
			{
				File.Delete(path);
			}
		}
	}
}
