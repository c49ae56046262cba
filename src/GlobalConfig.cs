using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using GooglePlayGames;
using GARRONIX;

/// <summary>
/// 게임 환경설정, 각종 정보저장
/// </summary>
public class GlobalConfig : SimpleEventDispatcher {
	private static GlobalConfig instance;

	// region --- constants
	public static bool ConfigEnabled = true;

	/// <summary>
    /// 슬롯, 슬로또 코인을 획득한다.
    /// </summary>
	public static string BuyCoinEventName = "buyCoinEvent_globalConfig";

	/// <summary>
    /// 슬롯, 슬로또 코인을 사용한다.
    /// </summary>
	public static string PayCoinEventName = "payCoinEvent_globalConfig"; // 코인사용이벤트

	/// <summary>
    /// 슬롯, 슬로또 코인을 리워드로 획득한다.
    /// </summary>
	public static string RewardCoinEventName = "rewardCoinEvent_globalConfig";

	/// <summary>
    /// 구글 서비스 로그인 성공
    /// </summary>
	public static string SignInSuccessEventName = "s_signInSuccess";

	/// <summary>
    /// 구글 서비스 로그인 실패
    /// </summary>
	public static string SignInFailEventName = "s_signInFail";

	/// <summary>
    /// 코인 보유 저장 키
    /// </summary>
	public static string HaveCoinPrefKey = "havePrice";

	/// <summary>
    /// 튜토리얼 진행 완료여부
    /// </summary>
	public static string TutorialPrefKey = "doneTutorial_20";

    public static string ServerBaseUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:9";
    
	public int CoinCount {
		get {
			return haveCoin;
		}
	}

	public bool TutorialDone {
		get {
			return doneTutorial;
		}
		set {
			MessageBox.GetInstance ().ShowMessage ("change b_doneTutorial  doneTutorial :" + this.TutorialDone);
		}
	}

	public string PrimaryScoreKey = "PLACEHOLDER_LEADERBOARD_ID_1";
	public string SecondaryScoreKey = "PLACEHOLDER_LEADERBOARD_ID_2";

	public string ScoreCacheFileName = "saveCacheFailScore";

	// member variable
	public ScoreManager ConfigData;
	private int haveCoin;

	public string PlayerIpAddress;

	public string AppVersion;
	public string AppPackage;
	private bool doneTutorial;

	// 암호화
	private MD5 md5;
	private TripleDES tripleDes;
	private Byte[] cryptoKey;

	/// <summary>
    /// 싱글톤으로 생성자 호출 제어
    /// </summary>
	private GlobalConfig() {
		this.PlayerIpAddress = Network.player.ipAddress;

		// 암호화초기화
		this.md5 = MD5.Create();
		// The TripleDES key is the 16-byte MD5 digest of this passphrase, so every stored pref
		// depends on it; changing the passphrase makes all existing values fail to decrypt.
		this.cryptoKey = this.md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes("PLACEHOLDER_SECRET_PASSPHRASE"));
		this.tripleDes = new TripleDESCryptoServiceProvider();

		// load local data
		this.doneTutorial = this.GetPlayerPrefs(GlobalConfig.TutorialPrefKey, string.Empty) == "complete";
	}

	public static GlobalConfig GetInstance() {
		if (instance == null) {
			instance = new GlobalConfig();
		}
		return instance;
	}

	/// <summary>
	/// 코인을 소멸시킨다.
	/// </summary>
	public void PayCoin(int coin) {
		// With too few coins the balance, prefs and listeners are left untouched.
		if (this.haveCoin < coin) {
			MessageBox.GetInstance().ShowMessage("GlobalConfig>PayCoin Exception coin has not enought !");
			return;
		}

		this.haveCoin -= coin;
        // Saved before dispatching so listeners and the stored prefs see the same total.
        this.SetPlayerPrefs(GlobalConfig.HaveCoinPrefKey, this.haveCoin);

		this.DispatchEvent (new PayCoinEvent(GlobalConfig.PayCoinEventName, coin, this.haveCoin));
	}

	/// <summary>
	/// 코인을 획득한다.
	/// </summary>
	public void BuyCoin(int coin) {
		this.haveCoin += coin;
        this.SetPlayerPrefs(GlobalConfig.HaveCoinPrefKey, this.haveCoin);

		this.DispatchEvent (new BuyCoinEvent(GlobalConfig.BuyCoinEventName, coin, this.haveCoin));
	}

	/// <summary>
	/// 코인을 무료로 획득한다.
	/// 씬게임에서는 코인을 지급하지 않고 이벤트만 발생시킨다.
	/// </summary>
	public void RewardCoin(int coin, bool force = false) {
		// In the tutorial the balance changes only with force, but the event still fires with the
		// unchanged total.
		if (!MainPanelScript.Instance.IsTutorial || force) {
			this.haveCoin += coin;
            this.SetPlayerPrefs(GlobalConfig.HaveCoinPrefKey, this.haveCoin);
		}

		this.DispatchEvent (new RewardCoinEvent(GlobalConfig.RewardCoinEventName, coin, haveCoin));
	}
    
	/// <summary>
	/// 튜토리얼 완료
	/// </summary>
	public void DoneTutorial() {
		this.doneTutorial = true;
		this.SetPlayerPrefs(GlobalConfig.TutorialPrefKey, "complete");
	}

	/// <summary>
	/// 코인 저장 초기화
	/// </summary>
	public void InitHaveCoin(int defaultCoin) {
		// defaultCoin applies only when the key was never saved, so a saved balance of 0 stays 0.
		this.haveCoin = this.GetPlayerPrefs(GlobalConfig.HaveCoinPrefKey, defaultCoin);
	}

	/// <summary>
	/// 로컬 데이터
	/// </summary>
	public void ClearCache() {
        // Playerprefs 모두 제거
        PlayerPrefs.DeleteAll();

		// 캐시 메모리 모두 제거
		var dicInfo = new DirectoryInfo(Application.persistentDataPath);
		// Deletes every file directly in persistentDataPath, then the files in each subfolder; a
		// subfolder named "Unity" is kept, together with its nested folders.
		foreach(FileInfo tmpFile in dicInfo.GetFiles())
		{
			tmpFile.Delete();
		}
		
		foreach(DirectoryInfo tmpDir in dicInfo.GetDirectories())
		{
			foreach(FileInfo tmpFile in tmpDir.GetFiles())
				tmpFile.Delete();
			
			//폴더는 보존하고 싶으므로 이런식으로 처리
			if(!tmpDir.Name.Equals("Unity"))
				tmpDir.Delete(true);
		}

		MessageBox.GetInstance().ShowMessage("Clear All Cache ! ");
	}
    
	/// <summary>
	/// 튜토리얼만 플레어 프렙스 초기화
	/// </summary>
	public void ClearTutorialCache() {
		this.SetPlayerPrefs(GlobalConfig.TutorialPrefKey, string.Empty);
		this.doneTutorial = false;
	}

	// region --- public
    
	/// <summary>
	/// 구글 로그인 성공시 호출
	/// </summary>
	/// <param name="loginName">
	/// A <see cref="string"/>
	/// </param>
	public void OnSignInSuccessed(string loginName) {
		Debug.Log ("GlobalConfig>OnSignInSuccessed s_loginName :" + loginName);

		PlayerSettings.GetInstance().LoginGoogle (loginName);
		IntroScript.Instance.LoginGoogle(loginName);
		UITopPanel.Instance.LoginGoogle(loginName);
		
		// load achievement
		AchievementModule.Instance.LoadAchievementData ();
		
		// load ranking info
		string s_path = string.Format ("{0}/{1}", Application.persistentDataPath, this.ScoreCacheFileName);
		Dictionary<string, long> d_rankingInfo = new Dictionary<string, long> ();
		
		try {
			if (File.Exists (s_path)) {
				using (FileStream s = new FileStream(s_path, FileMode.Open)) {
					d_rankingInfo = ReadScoreCache(s);
					string s_guestOrLoginName = PlayerSettings.GetInstance().UserName;
					if (d_rankingInfo.ContainsKey(s_guestOrLoginName)) {
						// The cached best score is resent with cacheOnFailure false, so a failed
						// resend does not write the cache again; the cache file itself is not
						// removed here.
						this.ReportScore (d_rankingInfo[s_guestOrLoginName], UITopPanel.Instance.LeaderboardId, 0, false);
					}
				}
			}
		} catch (Exception e) {
			// Any read error, e.g. a truncated cache file, is only shown; the sign-in event below
			// still fires.
			MessageBox.GetInstance().ShowMessage("GlobalConfig>OnSignInSuccessed Exception : " + e.ToString());
		}
		
		this.DispatchEvent(new GameEvent(SignInSuccessEventName));
	}
	
	/// <summary>
	/// 구글 로그인 실패시 호출
	/// </summary>
	public void OnSignInFailed() {
		this.DispatchEvent(new GameEvent(SignInFailEventName));
	}

	public void ReportScore(long score, string leaderboardId, int retryCount = 0, bool cacheOnFailure = true) {
        VSManager.Instance.Authenticdate((authenticated) => {
            // When not authenticated nothing is reported and nothing is cached.
            if (authenticated) {
				((PlayGamesPlatform)Social.Active).ReportScore(score, leaderboardId, (success) => {
                	if (!success) {
            			retryCount = retryCount + 1;
						// Three attempts in all: retryCount 1 and 2 retry, 3 gives up.
						if(retryCount > 2) {
							//3회 이상 시도하면 포기하고, 스코어 보고용 캐시에 저장한다. 각 Social Id별로 보고할 점수를 저장한다.
							if (cacheOnFailure) {
								saveCacheFailScoreData(score);
							}
						} else {
							this.ReportScore(score, leaderboardId, retryCount, cacheOnFailure); //Retry
						}
					}
				});	
			}            
        });
	}

    /// <summary>
    /// 로컬캐시Report할 score
    /// </summary>
    /// <param name="score">보고에 실패한 socialId에 해당하는 로그인 시점의 score</param>
	private void saveCacheFailScoreData(long score) {
		string s_path = string.Format ("{0}/{1}", Application.persistentDataPath, this.ScoreCacheFileName);
		Dictionary<string, long> d_rankingInfo = new Dictionary<string, long> ();
		
		try {
			// ranking data 읽어들인다.
			if (File.Exists (s_path)) {
				using (FileStream s = new FileStream(s_path, FileMode.Open)) {
					d_rankingInfo = ReadScoreCache(s);
				}
			}
			
			{
				// 저장할 key값 
				string s_guestOrLoginName = PlayerSettings.GetInstance().UserName;
				if (d_rankingInfo.ContainsKey(s_guestOrLoginName))
				{
					// 더 작은 점수가 저장되어 있으면 갱신
					long i_prevScore = d_rankingInfo[s_guestOrLoginName];
					// Only the highest score per user name is kept.
					if (score > i_prevScore) {
						d_rankingInfo[s_guestOrLoginName] = score;
					}
				} else {
					d_rankingInfo.Add(s_guestOrLoginName, score);
				}
								
				// 저장
				using (FileStream s = new FileStream(s_path, FileMode.Create)) {
					WriteScoreCache(s, d_rankingInfo);
				}
			}
		} catch (Exception e) {
			MessageBox.GetInstance().ShowMessage("GlobalConfig>saveCacheFailScoreData Exception : " + e.ToString());
		}
	}

	/// <summary>
	/// Layout: an Int32 count, then count pairs of a length-prefixed UTF-8 string and an Int64; it
	/// must match WriteScoreCache. A repeated name keeps the later score.
	/// </summary>
	private static Dictionary<string, long> ReadScoreCache(Stream stream) {
		Dictionary<string, long> scores = new Dictionary<string, long>();
		BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++) {
			string name = reader.ReadString();
			scores[name] = reader.ReadInt64();
		}
		return scores;
	}

	private static void WriteScoreCache(Stream stream, Dictionary<string, long> scores) {
		BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
		writer.Write(scores.Count);
		foreach (KeyValuePair<string, long> pair in scores) {
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
		// The writer is flushed but not disposed, so the caller's using closes the stream.
		writer.Flush();
	}

	public string LocalIPAddress() {
		string s_result = string.Empty;
		return s_result;
	}

	/// <summary>
	/// C#의 오버라이딩 기능 제한적이므로 아래의 SetPlayerPrefs와 GetPlayerPrefs API 에서는 가급적 인자 시그니처를 같게 한다.
	/// </summary>
	
	public void SetPlayerPrefs(string key, int value) {
        // Ints are stored as decimal text so the int overload of GetPlayerPrefs can parse them
        // back with Convert.ToInt32.
        string strValue = Convert.ToString(value);
        this.SetPlayerPrefs(key, strValue);
	}
	
	public void SetPlayerPrefs(string key, string value) {
		// The stored pref name is the MD5 of the logical key read back as a UTF-8 string; the Get,
		// Has and GetEncryptKeyString paths derive it the same way, and all of them must match or
		// saved values are not found.
		byte[] keyHash = this.md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
		string hashedKey = System.Text.Encoding.UTF8.GetString(keyHash);
		
		byte[] valueBytes = System.Text.Encoding.UTF8.GetBytes(value);
		
		// convert  encrypt
		this.tripleDes.Key = this.cryptoKey;
		// ECB uses no IV, so the same key and plaintext always give the same ciphertext and
		// nothing besides the key is needed to decrypt on a later run.
		this.tripleDes.Mode = CipherMode.ECB;
		ICryptoTransform transform = this.tripleDes.CreateEncryptor();
		// The cipher pads to its 8-byte block, e.g. "100" (3 bytes) becomes 8 bytes, stored as 12
		// Base64 characters.
		Byte[] resultBytes = transform.TransformFinalBlock(valueBytes, 0, valueBytes.Length);
		string encoded = Convert.ToBase64String(resultBytes);
		
		// prefs save !
		PlayerPrefs.SetString(hashedKey, encoded);
	}
	
	/// <summary>
	/// A missing key returns defaultValue without writing it.
	/// </summary>
	public int GetPlayerPrefs(string key, int defaultValue) {	
		byte[] keyHash = this.md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
		string hashedKey = System.Text.Encoding.UTF8.GetString(keyHash);
	
		// load
		if (!PlayerPrefs.HasKey(hashedKey)) {
			return defaultValue;
		}
		
		string value = PlayerPrefs.GetString(hashedKey);
									
		// convert decrypt
		byte[] valueBytes = System.Convert.FromBase64String(value);
		
		// Key and mode are set again before every transform because one TripleDES instance is
		// shared by encrypt and decrypt.
		this.tripleDes.Key = this.cryptoKey;
		this.tripleDes.Mode = CipherMode.ECB;
		ICryptoTransform transform = this.tripleDes.CreateDecryptor();
		Byte[] resultBytes = transform.TransformFinalBlock(valueBytes, 0, valueBytes.Length);

		string decoded = System.Text.Encoding.UTF8.GetString(resultBytes);
		
		// Throws if the decrypted text is not an integer, e.g. a value saved through the string
		// overload.
		return Convert.ToInt32(decoded);
	}
	
	public string GetPlayerPrefs(string key, string defaultValue) {
		byte[] keyHash = this.md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
		string hashedKey = System.Text.Encoding.UTF8.GetString(keyHash);
		
		// load
		if (!PlayerPrefs.HasKey(hashedKey)) {
			return defaultValue;			
		}
		
		string value = PlayerPrefs.GetString(hashedKey);
		
		// convert decrypt
		byte[] valueBytes = System.Convert.FromBase64String(value);
		
		this.tripleDes.Key = this.cryptoKey;
		this.tripleDes.Mode = CipherMode.ECB;
		ICryptoTransform transform = this.tripleDes.CreateDecryptor();
		Byte[] resultBytes = transform.TransformFinalBlock(valueBytes, 0, valueBytes.Length);
		
		string s_value = System.Text.Encoding.UTF8.GetString(resultBytes);
		
		return s_value;
	}
	
	public bool HashKeyPlayerPrefs(string key) {
		byte[] keyHash = this.md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
		string hashedKey = System.Text.Encoding.UTF8.GetString(keyHash);
		return PlayerPrefs.HasKey(hashedKey);
	}
	
	/// <summary>
	/// 이름 string MD5 + base64 암호화
	/// </summary>
	public string GetEncryptNameString(string name) {
		byte[] keyHash = this.md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(name));
		// Base64 of the 16-byte digest, always 24 characters ending in "==", and it can contain
		// '/' and '+'.
		return Convert.ToBase64String(keyHash);
	}
	
	/// <summary>
	/// 키 string MD5 만 (이게 키가 된다.)
	/// </summary>
	public string GetEncryptKeyString(string key) {
		byte[] keyHash = this.md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
		return System.Text.Encoding.UTF8.GetString(keyHash);
	}
	
	/// <summary>
	/// 암호화된 이름 string을 파일 이름으로 쓸 수 있는 문자열로 조작
	/// </summary>
	public string GetEncryptFileNameString(string name) {
		return FileHelper.StripFileName(this.GetEncryptNameString(name));
	}

	#region callback function
    public void OnCompleteConfDataHandler() {
        this.ConfigData = new ScoreManager();
    }
	#endregion
}
