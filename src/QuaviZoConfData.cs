/*
 * Keeps an encrypted configuration payload with its version string. SetInit decrypts it with the
 * key and IV from UpdateModule, loads it as XML, and caches the cube-spawn patterns, fever
 * patterns, clear-all bonus scores and save-log flag for the normal and VS sections.
 * GetCreateCubePattern, GetCreateCubePatternDiferentRatio and GetCleanAllBlockBonusScore read
 * those cached fields, so SetInit must run first. The other getters query confXmlDoc on every
 * call. Most getters catch exceptions, show the message through MessageBox and return a hard-coded
 * fallback.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.Xml;

using System.Linq;

[Serializable]
public class QuaviZoConfData
{
    /// <summary>
    /// File Version
    /// </summary>
    public string s_version;

    /// <summary>
    /// Crypto Data
    /// </summary>
    public string s_confContent;

    /// <summary>
    /// Xml Conf Data
    /// </summary>
    [NonSerialized]
    public System.Xml.XmlDocument confXmlDoc = null;


    /// <summary>
    /// This field is not marked NonSerialized, so it is kept by serialization. The XML document and
    /// the cached pattern fields below are not, so SetInit has to run again after deserialization.
    /// </summary>
    bool b_saveUserLog = false;

    [NonSerialized] int i_cleanAllBlockBonusScore;
    [NonSerialized] int i_vsCleanAllBlockBonusScore;
    /// <summary>
    /// The entries stay in document order. Lookups take the first entry whose UntilTurn is greater
    /// than the combo turn, so the List nodes need ascending untilTurn values to give distinct
    /// ranges.
    /// </summary>
    [NonSerialized] List<CubePatternEntry> a_createCubePatterns;
    [NonSerialized] List<CubePatternEntry> a_vsCreateCubePatterns;
    /// <summary>
    /// Parsed from the comma-separated feverModePattern attribute on the Cube node itself, not from
    /// its List children.
    /// </summary>
    [NonSerialized] int[] a_createCubePatternFeverModes;
    [NonSerialized] int[] a_vsCreateCubePatternFeverModes;



    /// <summary>
    /// One List node: a combo-turn upper bound (exclusive) and two integer arrays parsed from
    /// comma-separated attributes.
    /// </summary>
    private struct CubePatternEntry
    {
        public int UntilTurn;
        public int[] DifferentPatterns;
        public int[] CreatePatterns;

        public CubePatternEntry(int maxUntilTurn, int[] differentPattern, int[] newCreatePattern)
        {
            UntilTurn = maxUntilTurn;
            DifferentPatterns = differentPattern;
            CreatePatterns = newCreatePattern;
        }
    }

    //--------------------------------------------------------
    public QuaviZoConfData(string fileVersion , string confContent)
    {
        s_version = fileVersion;
        s_confContent = confContent;
    }


    public bool _b_saveUserLog
    {
        get
        {
            return b_saveUserLog;
        }
    }

    //--------------------------------------------------------
    public void SetInit()
    {
        // On empty content, confXmlDoc and the cached lists stay null. The XML getters then fail
        // inside their try blocks and return their fallbacks.
        if ( s_confContent.Equals(string.Empty)  )
            return;

        // The document is created before the try block. If decryption or parsing fails, it stays
        // empty rather than null, and later SelectSingleNode calls return null into the getters'
        // catch blocks.
        confXmlDoc = new System.Xml.XmlDocument();

        try
        {
            UpdateModule updateModule = UpdateModule.Instance;
            string realContent = StringUtil.ToDecrypt(s_confContent, updateModule.CryptKey, updateModule.CryptIv);
        
            confXmlDoc.LoadXml(realContent);

            a_createCubePatterns = new List<CubePatternEntry>();
            XmlNodeList patternNodes = confXmlDoc.SelectNodes("/Data/PlayDefaultData/Cube/List");

            for(int k = 0; k < patternNodes.Count ; k++ )
            {
                XmlAttributeCollection attrs = patternNodes[k].Attributes;
                // Each comma-separated piece goes through Convert.ToInt32, so "1,2,3" gives
                // {1,2,3}. A missing attribute, an empty piece or a non-numeric piece throws and
                // ends SetInit at this point.
                int[] createPattern = (  attrs["createPattern"].Value.Split(',').Select( UF=> { return Convert.ToInt32(UF);}) ).ToArray();
                int[] differentPattern = (  attrs["diferentPattern"].Value.Split(',').Select( UF=> { return Convert.ToInt32(UF);}) ).ToArray();

                // The constructor takes the threshold first, then the diferentPattern array, then
                // the createPattern array.
                a_createCubePatterns.Add( new CubePatternEntry(Convert.ToInt32(attrs["untilTurn"].Value) , differentPattern ,createPattern ) );
            }


            a_createCubePatternFeverModes = (  confXmlDoc.SelectSingleNode("/Data/PlayDefaultData/Cube").Attributes["feverModePattern"].Value.Split(',').Select( UF=> { return Convert.ToInt32(UF);}  ) ).ToArray();

            // The VS section repeats the same Cube/List layout under /Data/VS and fills its own
            // lists.
            a_vsCreateCubePatterns = new List<CubePatternEntry>();
            XmlNodeList vspatternNodes = confXmlDoc.SelectNodes("/Data/VS/PlayDefaultData/Cube/List");

            for(int k = 0; k < vspatternNodes.Count ; k++ )
            {
                XmlAttributeCollection attrs = vspatternNodes[k].Attributes;
                int[] createPattern = (  attrs["createPattern"].Value.Split(',').Select( UF=> { return Convert.ToInt32(UF);}) ).ToArray();
                int[] differentPattern = (  attrs["diferentPattern"].Value.Split(',').Select( UF=> { return Convert.ToInt32(UF);}) ).ToArray();

                a_vsCreateCubePatterns.Add( new CubePatternEntry(Convert.ToInt32(attrs["untilTurn"].Value) , differentPattern ,createPattern ) );
            }

            a_vsCreateCubePatternFeverModes = (  confXmlDoc.SelectSingleNode("/Data/VS/PlayDefaultData/Cube").Attributes["feverModePattern"].Value.Split(',').Select( UF=> { return Convert.ToInt32(UF);}  ) ).ToArray();


            // Both bonus scores are read here. Nothing on this line or later is set if an earlier
            // step threw.
            i_cleanAllBlockBonusScore = Convert.ToInt32(confXmlDoc.SelectSingleNode("/Data/ScoreRule/CleanAllBlock").Attributes["bonusScore"].Value);
            i_vsCleanAllBlockBonusScore = Convert.ToInt32(confXmlDoc.SelectSingleNode("/Data/VS/ScoreRule/CleanAllBlock").Attributes["bonusScore"].Value);

            XmlAttributeCollection userDataAttrCollection = confXmlDoc.SelectSingleNode("/Data/UserData").Attributes;

            // saveLog is optional. When it is absent the flag is false, and only a value that
            // converts to 1 makes it true. A non-numeric value throws into the catch.
            b_saveUserLog =(userDataAttrCollection["saveLog"] != null && Convert.ToInt32(userDataAttrCollection["saveLog"].Value)  == 1) ;            
        }
        catch (Exception ex)
        {
            // Fields assigned before the failure keep their new values. Later fields keep their
            // defaults: false, 0 or null.
            MessageBox.GetInstance().ShowMessage("BlockConfig::QuaviZoConfData>SetInit exception :" + ex.Message, null, null, null, 0f, true);
        }
    }

    /// <summary>
    /// Combo 수치에 따른 큐브 생성 템플릿을 돌려줌
    /// </summary>
    /// <param name="comboTurn">combo 턴수</param>
    /// <returns></returns>
    public int[] GetCreateCubePattern(int comboTurn, bool feverMode = false)
    {
        try
        {
            // In fever mode comboTurn is ignored. The cached array itself is returned, so a caller
            // that changes it changes later results.
            if (feverMode)
                return a_createCubePatternFeverModes;
            

            for (int i = 0; i < a_createCubePatterns.Count; i++)
            {
                // The comparison is strict. With untilTurn values 3 and 6, combo turns 0–2 use the
                // first entry and 3–5 use the second. Turn 6 or more falls through to the last
                // entry.
                if (comboTurn < a_createCubePatterns[i].UntilTurn)
                    return a_createCubePatterns[i].CreatePatterns;
            }

            // If SetInit never filled the list, this throws. The catch then shows a message and
            // the method returns {3}.
            return a_createCubePatterns.Last().CreatePatterns;
        }
        catch (System.Exception ex)
        {
            MessageBox.GetInstance().ShowMessage("BlockConfig>GetCreateCubePattern Exception :" + ex.Message);
        }


        return new int[] { 3 };
    }

    /// <summary>
    /// Combo 수치에 다른 큐브 생성 싸이클때 최초 생성되는 큐브들 템플릿
    /// </summary>
    /// <param name="comboTurn">Combo 수치</param>
    /// <returns></returns>
    public int[] GetCreateCubePatternDiferentRatio(int comboTurn)
    {
        // The threshold rule matches GetCreateCubePattern, but there is no try block here. A null
        // or empty list makes an exception reach the caller.
        for (int i = 0; i < a_createCubePatterns.Count; i++)
        {
            if (comboTurn < a_createCubePatterns[i].UntilTurn)
            {
                CubePatternEntry info = a_createCubePatterns[i];
                return info.DifferentPatterns;
            }
        }

        return a_createCubePatterns.Last().DifferentPatterns;
    }

    /** 게임 초기에 생성되는 큐브 갯수를 돌려줌 */
    public int GetCreateInitCubeCnt()
    {
        try
        {
            // createCnt is read only from the normal section, whatever the game mode. Any failure
            // returns 8.
            XmlNode node = confXmlDoc.SelectSingleNode("/Data/PlayDefaultData/Cube");
            return Convert.ToInt32(node.Attributes["createCnt"].Value);
        }
        catch (System.Exception ex)
        {
            MessageBox.GetInstance().ShowMessage("BlockConfig>GetCreateInitCubeCnt Exception :" + ex.Message);
        }

        return 8;
    }

    /// <summary>
    /// Fever모드에 관한 XMLData
    /// </summary>
    /// <param name="makeMatchCnt"></param>
    /// <param name="continueFeverCnt"></param>
    /// <param name="feverContinueTime"></param>
    public void GetFeverModeData(ref int makeMatchCnt, ref int continueFeverCnt, ref float feverContinueTime)
    {
        try
        {
            XmlAttributeCollection attrCollection;
            // Online mode reads the VS Fever node, and every other mode reads the normal one.
            if (MainPanelScript.Instance.CurrentMode != MainPanelScript.GameMode.Online)
                attrCollection = confXmlDoc.SelectSingleNode("/Data/PlayDefaultData/Fever").Attributes;
            else
                attrCollection = confXmlDoc.SelectSingleNode("/Data/VS/PlayDefaultData/Fever").Attributes;

            // If a later conversion throws, the ref values already assigned keep their new values.
            // The rest keep whatever the caller passed in.
            makeMatchCnt = Convert.ToInt32(attrCollection["makeMatchTurnCnt"].Value);
            continueFeverCnt = Convert.ToInt32(attrCollection["continueFeverCnt"].Value);
            feverContinueTime = Convert.ToSingle(attrCollection["feverContinueTime"].Value);
        }
        catch (System.Exception ex)
        {
            MessageBox.GetInstance().ShowMessage("BlockConfig>GetFeverModeData Exception :" + ex.Message);
        }
    }

    /** 피버모드 발동 조건 매치 수 */
    public int GetFeverMatchCnt()
    {
        try
        {
            // Reads the normal Fever node regardless of game mode, unlike GetFeverModeData.
            XmlNode node = confXmlDoc.SelectSingleNode("/Data/PlayDefaultData/Fever");
            return Convert.ToInt32(node.Attributes["makeMatchTurnCnt"].Value);
        }
        catch (System.Exception ex)
        {
            MessageBox.GetInstance().ShowMessage("BlockConfig>GetFeverMatchCnt Exception :" + ex.Message);
        }

        return 5;
    }

    /** 피버모드 발동 반복 수 */
    public int GetFeverContinueCnt()
    {
        try
        {
            XmlNode node = confXmlDoc.SelectSingleNode("/Data/PlayDefaultData/Fever");
            return Convert.ToInt32(node.Attributes["continueFeverCnt"].Value);
        }
        catch (System.Exception ex)
        {
            MessageBox.GetInstance().ShowMessage("BlockConfig>GetFeverContinueCnt Exception :" + ex.Message);
        }

        return 5;
    }

    /** 피버모드 지속 시간 ( 초 단위 ) */
    public float GetFeverContinueTime()
    {
        try
        {
            XmlNode node = confXmlDoc.SelectSingleNode("/Data/PlayDefaultData/Fever");
            // Convert.ToSingle parses with the current culture, so the decimal separator in the
            // attribute has to match it. Any failure returns 10 seconds.
            return Convert.ToSingle(node.Attributes["feverContinueTime"].Value);
        }
        catch (System.Exception ex)
        {
            MessageBox.GetInstance().ShowMessage("BlockConfig>GetFeverContinueTime Exception :" + ex.Message);
        }

        return 10.0f;
    }

    /// <summary>
    /// Timer 정보
    /// </summary>
    /// <returns></returns>
    public int GetGreateTime(bool isVsMode)
    {
        try
        {
            // For example, true gives "/Data/VS/PlayDefaultData/TurnTime". A missing node or
            // attribute returns 0.
            string headerXPath = (isVsMode == true) ? "/Data/VS" : "/Data";
            XmlAttributeCollection attrCollection = confXmlDoc.SelectSingleNode(headerXPath + "/PlayDefaultData/TurnTime").Attributes;

            return Convert.ToInt32(attrCollection["greatTime"].Value);
        }
        catch (System.Exception ex)
        {
            MessageBox.GetInstance().ShowMessage("BlockConfig>GetGreateTime Exception :" + ex.Message);
        }

        return 0;
    }

    /*  컨티뉴 시 필요한 코인수 */
    public int GetNeedCoinAtContinue()
    {
        try
        {
            // needGoldAtContinue shares the ResultContinuePanel node with dailyAdverMaxCount. Any
            // failure returns 20.
            XmlAttributeCollection attrCollection = confXmlDoc.SelectSingleNode("/Data/ResultContinuePanel").Attributes;
            return Convert.ToInt32(attrCollection["needGoldAtContinue"].Value);
        }
        catch (System.Exception ex)
        {
            MessageBox.GetInstance().ShowMessage("BlockConfig>GetNeedCoinAtContinue Exception :" + ex.Message);
        }

        return 20;
    }

    /** All Block지우기 보너스 점수 */
    public int GetCleanAllBlockBonusScore()
    {
        // Returns the value cached by SetInit. It is 0 if SetInit has not run or stopped before
        // the scores were read.
        return i_cleanAllBlockBonusScore;
    }

    /// <summary>
    /// GetBuyGoldInfo
    /// </summary>
    /// <returns></returns>
    public List<string> GetBuyGoldInfo()
    {
        try
        {
            List<string> infos = new List<string>();
            XmlNodeList nodes = confXmlDoc.SelectNodes("/Data/BuyGoldPanel/Item");
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlAttributeCollection attrs = nodes[i].Attributes;
                // The attributes are joined as raw strings without parsing. For example,
                // gold="500" and price="4.99" give "500_4.99".
                infos.Add(string.Format("{0}_{1}", attrs["gold"].Value, attrs["price"].Value));
            }

            return infos;
        }
        catch (System.Exception ex)
        {
            MessageBox.GetInstance().ShowMessage("BlockConfig>GetBuyGoldInfo Exception :" + ex.Message);
        }

        // The fallback list holds four identical entries in the same gold_price form.
        List<string> infos3 = new List<string>();
        infos3.Add("110_0.99");
        infos3.Add("110_0.99");
        infos3.Add("110_0.99");
        infos3.Add("110_0.99");

        return infos3;
    }

    public int[] GetItemPriceInfo()
    {
        try
        {
            XmlNodeList nodes = confXmlDoc.SelectNodes("/Data/BuyItemPanel/Item");
            // The array is sized to the node count, so a file with no Item nodes returns an empty
            // array, not the fallback.
            int[] retval = new int[nodes.Count ];

            for (int i = 0; i < nodes.Count; i++)
            {
                XmlAttributeCollection attrs = nodes[i].Attributes;
                retval[i] = Convert.ToInt32(attrs["price"].Value);
            }

            return retval;
        }
        catch (System.Exception ex)
        {
            MessageBox.GetInstance().ShowMessage("BlockConfig>GetItemPriceInfo Exception :" + ex.Message);
        }

        // The fallback is four zeros.
        return new int[ 4] ;
    }

    public int GetDailyAdverMaxCount()
    {
        try
        {
            XmlAttributeCollection attrCollection = confXmlDoc.SelectSingleNode("/Data/ResultContinuePanel").Attributes;
            return Convert.ToInt32(attrCollection["dailyAdverMaxCount"].Value);
        }
        catch (System.Exception ex)
        {
            MessageBox.GetInstance().ShowMessage("BlockConfig>GetDailyAdverMaxCount Exception :" + ex.Message);
        }

        return 20;
    }


    /// <summary>
    /// Decrypts s_confContent again instead of reading confXmlDoc, so it works without SetInit. It
    /// has no try block, so a decryption failure reaches the caller.
    /// </summary>
    public string ToStringConfData()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("[Version]:" + s_version);
        // Append followed by AppendLine puts the version and the dashes on one line, then several
        // blank lines.
        builder.AppendLine("-------------------------------------\n\n\n");

        UpdateModule updateModule = UpdateModule.Instance;
        string realContent = StringUtil.ToDecrypt(s_confContent, updateModule.CryptKey, updateModule.CryptIv);

        // Math.Min caps the dump at 13000 characters, and shorter content is copied whole.
        builder.AppendLine(realContent.Substring(0, Math.Min(13000, realContent.Length)));

        return builder.ToString();
    }
}
