/*
 * Popup that shows last week's friend ranking result and computes the reward for it. SetInit loads
 * reward tables from the RewardLastweekRank XML resource: Gold rank nodes for the base amount and
 * its multipliers, and Jelatine and Heart tiers that map that amount to further rewards.
 * LaunchPanel resets the labels from FacebookPanel's ranking and scales the panel in, and when the
 * tween completes ApplyReward fills the reward labels. Confirm recomputes the reward, pops the
 * panel from the popup list and passes the three totals to FacebookPanel.
 */
using System.Collections.Generic;
using UniLinq;
using System.Xml;
using LeanTweenDLL;
using UnityEngine;
public class FacebookRewardLastweek : MonoBehaviour {

    public UILabel TitleLabel;
    public UILabel RankLabel;
    public UILabel DescriptionLabel;

    public GarronixButtonScale PrimaryButtonScale;
    public GarronixButtonScale SecondaryButtonScale;
    public GarronixButtonScale TertiaryButtonScale;

    public UILabel GoldRewardLabel;
    public UILabel JellatineRewardLabel;
    public UILabel HeartRewardLabel;

    public UIButton ConfirmButton;

    public GameObject PanelObject;
    public UISprite BackgroundSprite;


    bool isLaunched = false;

    /// <summary>
    /// 0-based rank from FacebookPanel.MyRank; shown as myHeavenRank + 1.
    /// </summary>
    int myHeavenRank = 0;
    /// <summary>
    /// Number of ranked friends, used as the total in the description text.
    /// </summary>
    int myFloorRank = 0;
    int scoredFriendCount = 0;
    int totalHeartCount = 0;
    int totalCashCount = 0;

    int blockCount = 0;

    /// <summary>
    /// Gold rank nodes in document order; index n holds the values for 0-based rank n, and higher
    /// indices are capped at the last node.
    /// </summary>
    XmlNodeList rankDefaultNodeList;
    List<RewardTier> heartRankList;
    List<RewardTier> cashRankList;



    void Start() {
        SetInit();
    }
    void SetInit() {
        LayoutManager.AdjustResizeUISprite(BackgroundSprite);
        AddEvent();


        XmlDocument xmlDoc = new XmlDocument();
        // Throws if the resource is missing or is not a TextAsset, since .text is read from the
        // cast result.
        string xmlData = ( Resources.Load("Data/RewardLastweekRank") as TextAsset ).text;
        xmlDoc.LoadXml(xmlData);
        rankDefaultNodeList = xmlDoc.SelectNodes("/Data/Gold/Rank");


        XmlNodeList cashDataNodeList = xmlDoc.SelectNodes("/Data/Jelatine/List");
        cashRankList = new List<RewardTier>();
        for( int i = 0 , totalCount = cashDataNodeList.Count ; i < totalCount ; i++ ) {
            cashRankList.Add(new RewardTier(cashDataNodeList[i]));
        }
        XmlNodeList heartDataNodeList = xmlDoc.SelectNodes("/Data/Heart/List");
        heartRankList = new List<RewardTier>();
        for( int i = 0 , totalCount = heartDataNodeList.Count ; i < totalCount ; i++ ) {
            heartRankList.Add(new RewardTier(heartDataNodeList[i]));
        }
        TitleLabel.GetComponentInChildren<UILabel>().text = LocalizeModule.GetValue("RankReward" , "랭킹 보상");
        ConfirmButton.GetComponentInChildren<UILabel>().text = LocalizeModule.GetValue("OK" , "OK");

        if( LocalizeModule.GetInstance().IsChineseSystem ) {
            Font tfont = LocalizeModule.GetInstance().DefaultFont;
            TitleLabel.GetComponentInChildren<UILabel>().trueTypeFont = tfont;
            ConfirmButton.GetComponentInChildren<UILabel>().trueTypeFont = tfont;
        }
    }
    /// <summary>
    /// Rebuilds the description and rank text and zeroes the reward totals, so an opening never
    /// shows totals from an earlier one before ApplyReward runs.
    /// </summary>
    void UIReset() {
        FacebookPanel mfbpanel = FacebookPanel.Instance;
        List<CollectionItemBase> list = mfbpanel.RankedFriends;
        myHeavenRank = mfbpanel.MyRank;
        this.myFloorRank = list.Count;
        // Counts friends with a score of zero or more; a negative score means no score.
        this.scoredFriendCount = list.Sum(item => ( (FriendScore)item ).Score < 0 ? 0 : 1);

        string floorStr = LocalizeModule.GetValue("LastWeeklyReward" , "지난주 0%명중 1%등을 하셨습니다");
        string[] patterns = new string[] { ":#,0" , ":#,0" };
        // One thousands-separator pattern is passed per % marker; the result is used as the format
        // string for the friend count and the 1-based rank.
        floorStr = StringUtil.ReplaceIncreasePattern2(floorStr , "%" , 0 , null , patterns);

        this.DescriptionLabel.text = string.Format(floorStr , this.myFloorRank , myHeavenRank + 1);

        string rankind = "th";

        // Only the top three 0-based ranks get their own suffix (0 gives st, 1 nd, 2 rd); every
        // other rank uses th.
        switch( myHeavenRank ) {
            case 0://first
                rankind = "st";
                break;
            case 1://Second
                rankind = "nd";
                break;
            case 2://Third
                rankind = "rd";
                break;
            default://Fourth
                rankind = "th";
                break;
        }
        // Example: myHeavenRank 1234 shows as 1,235 th.
        this.RankLabel.text = string.Format("{0:#,0} {1}" , ( myHeavenRank + 1 ) , rankind);
        this.GoldRewardLabel.text = string.Empty;
        this.JellatineRewardLabel.text = string.Empty;
        this.HeartRewardLabel.text = string.Empty;
        totalHeartCount = 0;
        totalCashCount = 0;
        blockCount = 0;
    }
    /// <summary>
    /// Ignores a request for the current state. Opening activates the object, resets the text,
    /// scales the panel up from zero over 0.4 s and registers the back-key close; closing calls the
    /// completion handler directly, which deactivates the object without animation.
    /// </summary>
    public void LaunchPanel(bool bState) {

        if( isLaunched.Equals(bState) ) {
            return;
        }
        isLaunched = bState;


        if( isLaunched ) {

            gameObject.SetActive(true);

            UIReset();

            float aniDur = 0.4f;

            PanelObject.transform.localScale = Vector3.zero;
            LeanTween.scale(PanelObject , Vector3.one , aniDur).setEase(LeanTweenType.easeOutBack).setOnComplete(OnCompleteLaunchHandlerAtrewardRank);
            PopupListManager.GetInstance().PushList(ClosePopupPanelFromPopupListManager);

        } else {
            OnCompleteLaunchHandlerAtrewardRank();
        }
    }
    /// <summary>
    /// Gold total is ceil(base * friend + play): base is the Gold node text at the player's rank,
    /// friend the friend attribute at index ranked friends minus one, play the play attribute at
    /// index RankCount minus one, each capped at the last node. For example base 100, friend 1.5
    /// and play 20 give 170. The first Jelatine tier and the first Heart tier whose inclusive
    /// bounds contain the total set the other two rewards; with no matching tier that label and
    /// count keep their reset values.
    /// </summary>
    void ApplyReward() {
        XmlNode valn = rankDefaultNodeList[Mathf.Min(rankDefaultNodeList.Count - 1 , myHeavenRank)];
        int baseVal = System.Convert.ToInt32(valn.InnerText);
        FacebookPanel mfbpanel = FacebookPanel.Instance;
        XmlNode mulvalNode = rankDefaultNodeList[Mathf.Min(rankDefaultNodeList.Count - 1 , Mathf.Max(0 , mfbpanel.RankedFriends.Count - 1))];
        float appLiedVal = System.Convert.ToSingle(mulvalNode.Attributes["friend"].Value);

        XmlNode appVal2Node = rankDefaultNodeList[Mathf.Min(rankDefaultNodeList.Count - 1 , mfbpanel.RankCount - 1)];
        int appVal2 = System.Convert.ToInt32(appVal2Node.Attributes["play"].Value);

        totalHeartCount = Mathf.CeilToInt(baseVal * appLiedVal + appVal2);

        GoldRewardLabel.text = string.Format("{0:#,0}" , totalHeartCount);
        for( int i = 0 , totalCount = cashRankList.Count ; i < totalCount ; i++ ) {
            RewardTier rindObj = cashRankList[i];
            if( rindObj.MinScore <= totalHeartCount && rindObj.MaxScore >= totalHeartCount ) {
                totalCashCount = rindObj.Reward;
                JellatineRewardLabel.text = string.Format("{0:#,0}" , totalCashCount);
                break;
            }
        }
        for( int i = 0 , totalCount = heartRankList.Count ; i < totalCount ; i++ ) {
            RewardTier rindObj = heartRankList[i];
            if( rindObj.MinScore <= totalHeartCount && rindObj.MaxScore >= totalHeartCount ) {
                blockCount = rindObj.Reward;
                HeartRewardLabel.text = string.Format("{0:#,0}" , blockCount);
                break;
            }
        }
    }
    /// <summary>
    /// Always closes and reports success to the popup list.
    /// </summary>
    bool ClosePopupPanelFromPopupListManager(bool _) {
        LaunchPanel(false);
        return true;
    }
    void AddEvent() {

        // Binds ConfirmButton's onClick to OnClickBtnHandler by method name, so the string must
        // match the handler's name.
        GameObjectHelper.MakeEventDelegate(this , this.ConfirmButton , "OnClickBtnHandler" , this.ConfirmButton.onClick);

    }
    /// <summary>
    /// Runs when the opening tween completes, or directly on close. On open it plays the confirm
    /// button animation and fills the reward labels; on close it cancels any tween still running on
    /// the panel and deactivates the whole object.
    /// </summary>
    void OnCompleteLaunchHandlerAtrewardRank() {

        if( isLaunched ) {

            ConfirmButton.transform.GetComponent<GarronixElasticScale>().PlayButtonAni();
            ApplyReward();

        } else {
            LeanTween.cancel(PanelObject);
            gameObject.SetActive(false);
        }
    }
    void OnClickBtnHandler(UIWidgetContainer obj) {

        if( obj == ConfirmButton ) {

            // Recomputes the totals so the values handed to FacebookPanel below match the ones
            // just shown.
            ApplyReward();

            PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager , false);

            SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");

            FacebookPanel.Instance.ConfirmRewardLastWeekData(totalHeartCount , totalCashCount , blockCount);
        }

    }
    /// <summary>
    /// One reward tier from a List node: the min and max attributes give the inclusive range of
    /// gold totals and the inner text gives the reward; a missing attribute throws a
    /// NullReferenceException when its Value is read.
    /// </summary>
    class RewardTier {

        public int MinScore;
        public int MaxScore;

        public int Reward;

        public RewardTier(XmlNode node) {
            XmlAttributeCollection jdf = node.Attributes;
            this.MinScore = System.Convert.ToInt32(jdf["min"].Value);
            this.MaxScore = System.Convert.ToInt32(jdf["max"].Value);
            this.Reward = System.Convert.ToInt32(node.InnerText);
        }
    }
}
