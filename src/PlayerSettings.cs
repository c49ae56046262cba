/*
 * Keeps the player's game settings, scores and jewel total in memory and persists each change to
 * Unity PlayerPrefs in encrypted form. A single lazily built instance loads its values in the
 * constructor through GetPlayerPrefs, and most property setters write back through SetPlayerPrefs.
 * SetPlayerPrefs hashes the key with MD5 and stores the number Triple DES encrypted and Base64
 * encoded. Score and jewel entries are keyed by the current user name plus an underscore, so
 * LoginGoogle must run after a name change to reload them. Jewel changes are announced to
 * listeners through the inherited event dispatcher.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;


public class PlayerSettings : SimpleEventDispatcher
{
	/// <summary>
	/// Event name sent by the JewelWeight setter on every assignment, including the ones made in
	/// the constructor and in LoginGoogle.
	/// </summary>
	public static string JellyDataChangedEventName = "changeJelatinData";


    private static PlayerSettings _instance;

    MD5 al_md5;
    TripleDES des3;
    /// <summary>
    /// Holds the 16-byte MD5 digest of a fixed phrase and serves as the Triple DES key for every
    /// stored value; the same MD5 instance also hashes each preference key.
    /// </summary>
    byte[] key;

    QuaviZoConfData a_confData = null;


    /** 결재시 전송 변수 */
    private string s_purchaseFlag = "payment";
    /** Size of Block */
    string s_tileSize = "tileSize";
    //** Type of Cube */
    string s_tileType_new = "tileType_new";
    string s_matchCnt = "matchCnt";
    string s_sameBlockLock = "sameBlockLock";
    string s_useLockItem = "useLockItem";
    /** BackGroundSnd active? */
    string s_useBGSnd = "useBGSnd";
    /** Effect Sound active? */
    string s_useEffectSnd = "useEffectSnd";
    /** Alarm active? */
    string s_useAlarm = "useAlarm";
    /** Make Block Pattern */
    string s_makeBlockPattern = "makeBlockPattern";

    /** Best Score Key */
    string s_bestScore = "BestScore";
    /** Best Score Key at Guide training */
    string s_bestScoreAtGuideTrainingMode = "BestScore_trainingMode";
    /** My accumulate jewel weight at Jewel Mode */
    string s_myAccumulJewelWeight = "myAccumulJewelWeight";
    /** read Tutorial Page sequentially */
    string s_readTutorialPageFlag = "readTutorialPageFlag";

    /** Store Select Control Type*/
    string s_selectDragControl = "selectDragControl";

    /** BackGround And SE Volume Level*/
    string s_bgSNDVolumeLabel = "bgSNDVolumeLabel";

 
    /// <summary>
    /// Prefix for the per-user keys; the "anonymous" slot also acts as a device-wide score that
    /// BestScore raises to the highest value reached by any signed-in name.
    /// </summary>
    private string s_loginOwnName = "anonymous";

    /// <summary>
    /// The crypto objects must exist before the first GetPlayerPrefs call below. Values assigned
    /// through properties are written straight back to PlayerPrefs, so defaults are stored on first
    /// run. The purchase, drag control, one-hand and background sound fields are set directly and
    /// skip both the write and the SoundCenter call.
    /// </summary>
    private PlayerSettings()
    {
        al_md5 = System.Security.Cryptography.MD5.Create();
        key = al_md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes("PREFS_KEY_PLACEHOLDER"));
        des3 = new TripleDESCryptoServiceProvider();

        b_isPurchase = GetPlayerPrefs(s_purchaseFlag, 0) == 1;              //  결제 여부

        i_selectDragControl = GetPlayerPrefs(s_selectDragControl, 1);
        // Reads the same key as the line above but with a different default; in both cases
        // one-hand mode is on only when the stored value is 2.
        b_dragDropOneHand = GetPlayerPrefs(s_selectDragControl, 0) == 2;

        TileSize = GetPlayerPrefs(s_tileSize, 5);
        TileTypeNew = GetPlayerPrefs(s_tileType_new, 5);
        MatchCount = GetPlayerPrefs(s_matchCnt, 3);
        UseLockItem = GetPlayerPrefs(s_useLockItem, 1) == 1;
        b_useBGSnd = GetPlayerPrefs(s_useBGSnd, 1) == 1;
        UseEffectSound = GetPlayerPrefs(s_useEffectSnd, 1) == 1;
        UseAlarm = GetPlayerPrefs(s_useAlarm, 1) == 1;
        MakeBlockPattern = GetPlayerPrefs(s_makeBlockPattern, 0) == 1;
        BestScore = GetPlayerPrefs(s_loginOwnName + "_" + s_bestScore, 0);
        BestScoreTraining = GetPlayerPrefs(s_loginOwnName + "_" + s_bestScoreAtGuideTrainingMode, 0);
        // The JewelWeight setter dispatches its change event here, before GetInstance has stored
        // the new instance.
        JewelWeight = GetPlayerPrefs(s_loginOwnName + "_" + s_myAccumulJewelWeight, 0);
        ReadTutorialPageFlag = GetPlayerPrefs(s_readTutorialPageFlag, 0) == 1;        //  튜토리얼 읽음 시퀀스 


        // Volume is stored as an integer percentage: a stored 75 becomes 0.75, and the setter
        // clamps it and writes 75 back.
        BgSoundVolume = System.Convert.ToSingle(GetPlayerPrefs(s_bgSNDVolumeLabel, 100) / 100.0f);
    }

    public QuaviZoConfData ConfData
    {
        get
        {
            return a_confData;
        }

        set
        {
            a_confData = value;
            // SetInit is called on the new value, so assigning null throws a
            // NullReferenceException after the field has already been replaced.
            a_confData.SetInit();
        }
    }

    /** 결제 여부 */
    bool b_isPurchase;
    public bool PaymentEnabled
    {
        get { return b_isPurchase; }
        set {
            b_isPurchase = value;
            SetPlayerPrefs(s_purchaseFlag, !b_isPurchase ? 0 : 1);
        }
    }

    int i_selectDragControl = 0;
    public int SelectDragControl
    {
        get
        {
            return i_selectDragControl;
        }
        set
        {
            i_selectDragControl = value;
            SetPlayerPrefs(s_selectDragControl, value);
            // Keeps the one-hand flag in step with the control value, where only 2 means one-hand.
            b_dragDropOneHand = ( i_selectDragControl == 2);
        } 
    }

    /** Cube Size */
    int i_tileSize;
    public int TileSize
    {
        get { return i_tileSize; }
        protected set {
            i_tileSize = value;
            SetPlayerPrefs(s_tileSize, value);
        }
    }

    int i_tileType;
    public int TileTypeNew
    {
        get { return i_tileType; }
        protected set {
            i_tileType = value;
            SetPlayerPrefs(s_tileType_new, value);
        }
    }

    int i_matchCnt;
    public int MatchCount
    {
        get { return i_matchCnt; }
        protected set
        {
            i_matchCnt = value;
            SetPlayerPrefs(s_matchCnt, value);
        }
    }

    /** Lock Function All On/Off */
    bool b_useLockItem;
    public bool UseLockItem
    {
        get { return b_useLockItem; }
        set
        {
            b_useLockItem = value;
            SetPlayerPrefs(s_useLockItem, !b_useLockItem ? 0 : 1);
        }
    }

    bool b_dragDropOneHand;         //  한손모드
    public bool UseDragSelection
    {
        get { return b_dragDropOneHand; }
        set
        {
            b_dragDropOneHand = value;
           // A control value of 0 stays 0, and the SelectDragControl setter then clears the flag
           // that was just set; otherwise true maps to 2 and false to 1. For example, control 1
           // with true gives 2 and a true flag, while control 0 with true gives 0 and a false
           // flag.
           SelectDragControl = ( SelectDragControl == 0  ? 0 :   b_dragDropOneHand == false ? 1 : 2 );
        }
    }

    /** useBGSnd On/Off */
    bool b_useBGSnd;
    public bool UseBgSound
    {
        get { return b_useBGSnd; }
        set
        {
            b_useBGSnd = value;
            SetPlayerPrefs(s_useBGSnd, !b_useBGSnd ? 0 : 1);
			// Pauses background music when the sound is turned off and calls with false when it is
			// turned on.
			SoundCenter.GetInstance().BGPauseSound(!b_useBGSnd);
        }
    }

    /** useEffectSnd On/Off */
    bool b_useEffectSnd;
    public bool UseEffectSound
    {
        get { return b_useEffectSnd; }
        set
        {
            b_useEffectSnd = value;
            SetPlayerPrefs(s_useEffectSnd, !b_useEffectSnd ? 0 : 1);
        }
    }
    
    /** useAlarm On/Off */
    bool b_useAlarm;
    public bool UseAlarm
    {
        get { return b_useAlarm; }
        set
        {
            b_useAlarm = value;
            SetPlayerPrefs(s_useAlarm, !b_useAlarm ? 0 : 1);
        }
    }
    /** Block Pattern Make On/Off */
    bool b_makeBlockPattern;
    public bool MakeBlockPattern
    {
        get { return b_makeBlockPattern; }
        set
        {
            b_makeBlockPattern = value;
            SetPlayerPrefs(s_makeBlockPattern, !b_makeBlockPattern ? 0 : 1);
        }
    }

    /// <summary>
    /// Changing the name only swaps the key prefix; the cached scores still belong to the previous
    /// name until LoginGoogle reloads them.
    /// </summary>
    public string UserName
    {
        get { return s_loginOwnName; }
        set
        {
            if (s_loginOwnName == value)
                return;

            s_loginOwnName = value;
        }
    }

    /** Highest Score of Player */
    int i_bestScore;
    public int BestScore
    {
        get { return i_bestScore; }
        set
        {
            // Never lowers the score: assigning 300 while 500 is held keeps 500 and stores 500.
            i_bestScore = Mathf.Max (i_bestScore, value);
            SetPlayerPrefs(s_loginOwnName + "_" + s_bestScore, i_bestScore);

            // For a signed-in name, also raises the shared anonymous slot if this score beats it.
            if (!s_loginOwnName.Equals("anonymous"))
            {
                int localBestScore = GetPlayerPrefs(  "anonymous" + "_" + s_bestScore, 0);
                if (i_bestScore > localBestScore) SetPlayerPrefs("anonymous" + "_" + s_bestScore , i_bestScore );
            }

        }
    }

    /** Highest Score of Player  in Training Mode*/
    int i_bestScoreTrainingMode;
    public int BestScoreTraining
    {
        get { return i_bestScoreTrainingMode; }
        set
        {
            i_bestScoreTrainingMode = Mathf.Max(i_bestScoreTrainingMode , value);
            SetPlayerPrefs(s_loginOwnName + "_" + s_bestScoreAtGuideTrainingMode , i_bestScoreTrainingMode);
        }
    }

    /** My accumulate jewel weight at Jewel Mode */
    int i_accumulJewelWeight;
    public int JewelWeight
    {
        get { return i_accumulJewelWeight; }
        set
        {
            // Negative totals are clamped to 0 before they are stored.
            i_accumulJewelWeight = Mathf.Max(0, value);
            SetPlayerPrefs(s_loginOwnName + "_" + s_myAccumulJewelWeight, i_accumulJewelWeight);
			DispatchEvent(new GameEvent(PlayerSettings.JellyDataChangedEventName));
        }
    }

    bool b_readTutorialPageFlag;
    public bool ReadTutorialPageFlag
    {
        get { return b_readTutorialPageFlag; }
        set
        {
            b_readTutorialPageFlag = value;
            SetPlayerPrefs(s_readTutorialPageFlag, !b_readTutorialPageFlag ? 0 : 1);
        }
    }

 
    
    /** BG And SE Volume Level */
    float f_bgSNDVolumeLevel;
    public float BgSoundVolume
    {
        get { return f_bgSNDVolumeLevel; }
        set
        {
            // Clamps to the range 0 to 1, so 1.3 becomes 1.0 and is stored as 100, and -0.2 is
            // stored as 0.
            f_bgSNDVolumeLevel = Mathf.Max(0.0f, Mathf.Min(1.0f, value));
            SetPlayerPrefs(s_bgSNDVolumeLabel, System.Convert.ToInt32(f_bgSNDVolumeLevel  * 100.0f ) );
        }
    }

 

    public static PlayerSettings GetInstance()
    {
        if (_instance == null)
            _instance = new PlayerSettings();

        return _instance;
    }

    public void LoginGoogle(string userid)
    {
        UserName = userid;
        // Because the BestScore setter keeps the larger value, the previous name's cached score
        // carries over: with 500 held and 300 stored for the new name, the result is 500, which is
        // also written under the new name. Jewel weight, by contrast, is replaced outright.
        BestScore = GetPlayerPrefs(s_loginOwnName + "_" + s_bestScore, 0);                      //  최고 점수
        BestScoreTraining = GetPlayerPrefs(s_loginOwnName + "_" + s_bestScoreAtGuideTrainingMode, 0);
        JewelWeight = GetPlayerPrefs(s_loginOwnName + "_" + s_myAccumulJewelWeight, 0);

        Debug.Log(string.Format("BlockConfig>LoginGoogle  s_loginOwnName:{0}  i_besScore :{1}", UserName, BestScore));
    }

    public void ChangeBlockProp(int tileSize,  int tileType, int matchCnt)
    {
        TileSize = tileSize;
        TileTypeNew = tileType;
        MatchCount = matchCnt;
    }

    public void AddJewelWeight(int jewelCnt)
    {
        // A negative count subtracts; a result below zero ends at 0 through the setter, and a
        // change event is sent.
        JewelWeight += jewelCnt;
    }

    public void SetPlayerPrefs(string _key, int _value)
    {
        string stringValue = System.Convert.ToString(_value);

        // The hashed key bytes are UTF-8 decoded into the string used as the PlayerPrefs key, and
        // GetPlayerPrefs and HasPlayerPrefs must derive it the same way or their lookups miss.
        byte[] keyByte = al_md5.ComputeHash(Encoding.UTF8.GetBytes(_key));

        string keyString = System.Text.Encoding.UTF8.GetString(keyByte);
        byte[] textByte = System.Text.Encoding.UTF8.GetBytes(stringValue);

        // Key and Mode are set on every call because one provider is shared for encrypting and
        // decrypting. With the default PKCS7 padding, a short number such as "500" fills one
        // 8-byte block, which becomes 12 Base64 characters.
        des3.Key = key;
        des3.Mode = System.Security.Cryptography.CipherMode.ECB;
        System.Security.Cryptography.ICryptoTransform encryptor = des3.CreateEncryptor();
        byte[] encrypted = encryptor.TransformFinalBlock(textByte, 0, textByte.Length);

        string encryptStr = System.Convert.ToBase64String(encrypted);

        // Only the PlayerPrefs write is guarded; a failure in hashing or encryption passes to the
        // caller.
        try
        {
            PlayerPrefs.SetString(keyString, encryptStr);
        }
        catch (System.Exception ex)
        {
            MessageBox.GetInstance().ShowMessage("BlockConfig>SetPlayerPrefs exception :" + ex.Message);
        }
    }

    public int GetPlayerPrefs(string _key, int _default)
    {
        byte[] keyByte = al_md5.ComputeHash(Encoding.UTF8.GetBytes(_key));
        string keyString = System.Text.Encoding.UTF8.GetString(keyByte);

        // An absent key returns the caller's default without decrypting, and that is how first-run
        // defaults arise.
        if (!PlayerPrefs.HasKey(keyString))
            return _default;

        string decryptStr = PlayerPrefs.GetString(keyString);
        byte[] decryptByte = System.Convert.FromBase64String(decryptStr);

        des3.Key = key;
        des3.Mode = System.Security.Cryptography.CipherMode.ECB;
        System.Security.Cryptography.ICryptoTransform decryptor = des3.CreateDecryptor();
        // Nothing is caught here: a value that isn't valid Base64, fails to decrypt, or doesn't
        // parse as an integer throws to the caller, the constructor included.
        byte[] decrypted = decryptor.TransformFinalBlock(decryptByte, 0, decryptByte.Length);

        string strValue = System.Text.Encoding.UTF8.GetString(decrypted);

        return System.Convert.ToInt32(strValue);
    }

    bool HasPlayerPrefs(string _key)
    {
        byte[] keyByte = al_md5.ComputeHash(Encoding.UTF8.GetBytes(_key));
        string keyString = System.Text.Encoding.UTF8.GetString(keyByte);

        return PlayerPrefs.HasKey(keyString);
    }

    /// <summary>
    /// 드래그 컨트롤 설정 되어 있는 지 메서드
    /// </summary>
    /// <returns></returns>
    public bool IsSetSelectControl()
    {
        // True only once a drag control value has actually been stored and is nonzero; the
        // constructor's default of 1 doesn't count, since it is never written.
        return (this.HasPlayerPrefs(s_selectDragControl) && SelectDragControl != 0);
    }

    public override string ToString()
    {
        // Reports only the three block properties set together by ChangeBlockProp.
        return string.Format("tileSize:{0} tileType:{1} matchCnt:{2}", i_tileSize, i_tileType, i_matchCnt);
    }
}
