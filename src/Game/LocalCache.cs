using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Api;

namespace Game
{
	/// <summary>
	/// Settings and one-time flags kept on the device.
	/// </summary>
	public class MLocalCache
	{
		// 언어
		public string selectNation;

		// 사운드 (0: 끔, 1: 켬)
		public float bgmVolume = 1f;
		public float seVolume = 1f;

		// 로그인
		public LoginType loginType = LoginType.NONE;
		public bool autoLogin;

		// 약관 동의
		public bool agreedTerms;
		public string agreedTermsVersion;

		// 완료한 튜토리얼 타입
		public List<string> doneTutorials = new List<string>();

		// 한 번만 보여주는 안내, SCRIPT_ID 순서
		public bool[] doneLists = new bool[LocalCache.DONE_LIST_COUNT];

		// 마지막으로 본 퀘스트 월드
		public long questWorldCreated;

		// 새로 얻은 표시를 확인한 캐릭터 코드
		public List<string> noticedGetCharacters = new List<string>();
	}

	/// <summary>
	/// Keeps m in a file under the persistent data path. load reads the file when there is one,
	/// save writes it, backup copies it aside, delete removes it (and the copy when asked), and
	/// reset puts every value back to its default in memory.
	/// </summary>
	public class LocalCache
	{
		public const int DONE_LIST_COUNT = 10;

		const string FILE_NAME = "localCache.json";
		const string BACKUP_FILE_NAME = "localCache.backup.json";

		private static LocalCache _instance;

		public static LocalCache instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new LocalCache();
					_instance.load();
				}
				return _instance;
			}
		}

		public MLocalCache m = new MLocalCache();

		static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

		static string _path
		{
			get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
		}

		static string _backupPath
		{
			get { return Path.Combine(Application.persistentDataPath, BACKUP_FILE_NAME); }
		}

		/// <summary>
		/// With no file yet, the values in memory stay as they are.
		/// </summary>
		public void load()
		{
			if (!File.Exists(_path))
			{
				return;
			}

			MLocalCache loaded = JsonSerializer.Deserialize<MLocalCache>(File.ReadAllText(_path), _options);
			if (loaded != null)
			{
				m = loaded;
			}
		}

		public void save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(_path, JsonSerializer.Serialize(m, _options));
		}

		public void backup()
		{
			if (!File.Exists(_path))
			{
				return;
			}
			File.Copy(_path, _backupPath, true);
		}

		public void delete(bool deleteBackup)
		{
			if (File.Exists(_path))
			{
				File.Delete(_path);
			}
			if (deleteBackup && File.Exists(_backupPath))
			{
				File.Delete(_backupPath);
			}
		}

		public void reset()
		{
			m = new MLocalCache();
		}

		public void SetNoticedGetCharacter(string code)
		{
			if (m.noticedGetCharacters.Contains(code))
			{
				return;
			}
			m.noticedGetCharacters.Add(code);
			save();
		}

		public bool IsNoticedGetCharacter(string code)
		{
			return m.noticedGetCharacters.Contains(code);
		}

		/// <summary>
		/// Whether an owned character still waits to be seen in the character shop.
		/// </summary>
		public bool IsExistGetCharacter()
		{
			STUserCharacter[] own = Player.instance.ownCharacters;
			if (own == null)
			{
				return false;
			}

			for (int i = 0; i < own.Length; ++i)
			{
				if (own[i] != null && !IsNoticedGetCharacter(own[i].character.ToString()))
				{
					return true;
				}
			}
			return false;
		}
	}
}
