/*
 * Builds a how-to-play list from localized XML and shows it inside a popup panel that scales into
 * view. SetInit wraps the first three /Data/HowToPlay/List nodes in HowtoPlayItemData. LaunchPanel
 * scales the panel in and then calls ShowList, which hands those items to PlayList. Each
 * HowtoPlayListItem then fills its labels and page image from its node in LoadImg. The panel
 * registers its close callback with PopupListManager, and cue-point events from the list move the
 * highlighted page icon.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;        

/// <summary>
/// A list cell for one page: a page title, four sections that each have a title and a body, and a
/// page image.
/// </summary>
public class HowtoPlayListItem : ViewListItem
{
    public UILabel FirstItemTitleLabel;
    public UILabel SecondItemTitleLabel;
    public UILabel ThirdItemTitleLabel;
    public UILabel FourthItemTitleLabel;
    public UILabel TitleLabel;
    public UILabel FirstItemTextLabel;
    public UILabel SecondItemTextLabel;
    public UILabel ThirdItemTextLabel;
    public UILabel FourthItemTextLabel;
    public UITexture PageImage;

    /// <summary>
    /// The DefaultFont is assigned to OBCMGAGLJNH on all nine labels only on a Chinese system; on
    /// any other system each label keeps the font it already has.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        LocalizeModule instance = LocalizeModule.GetInstance();
        if (instance.IsChineseSystem)
        {
            UnityEngine.Font defaultFont = instance.DefaultFont;
            this.FourthItemTitleLabel.OBCMGAGLJNH = defaultFont;
            this.FourthItemTextLabel.OBCMGAGLJNH = defaultFont;
            this.ThirdItemTitleLabel.OBCMGAGLJNH = defaultFont;
            this.ThirdItemTextLabel.OBCMGAGLJNH = defaultFont;
            this.SecondItemTitleLabel.OBCMGAGLJNH = defaultFont;
            this.SecondItemTextLabel.OBCMGAGLJNH = defaultFont;
            this.FirstItemTitleLabel.OBCMGAGLJNH = defaultFont;
            this.FirstItemTextLabel.OBCMGAGLJNH = defaultFont;
            this.TitleLabel.OBCMGAGLJNH = defaultFont;
        }
    }

    /// <summary>
    /// Both arguments are ignored: MBOLHHGMBIL and FBEKFKOIGIN are always taken from
    /// LayoutManager's UI screen width and height.
    /// </summary>
    protected override void GetListWH(float result_x, float result_y)
    {
        this.MBOLHHGMBIL = LayoutManager.UiScreenWidth;
        this.FBEKFKOIGIN = LayoutManager.UiScreenHeight;
    }

    /// <summary>
    /// Labels change only when base.LoadImg returns true; otherwise this returns false and leaves
    /// the cell as it was. The entry at IIFDKJOAHAG is cast to HowtoPlayItemData, so the list must
    /// be fed that type. Its node needs a title attribute and at least four child nodes, each
    /// carrying a title attribute, or the indexing below throws.
    /// </summary>
    public override Boolean LoadImg(Int32 i_setReferenceIndex, Boolean B_forceReload_ = false)
    {
        if (base.LoadImg(i_setReferenceIndex, B_forceReload_))
        {
            HowtoPlayItemData itemData = (HowtoPlayItemData)(object)this.KLHMFOLOKGM.INPDFAIHJKJ[this.IIFDKJOAHAG];
            XmlNode itemNode = itemData.ItemNode;
            System.String title = itemNode.Attributes["title"].Value;
            this.TitleLabel.DHOKCLIBBPF = title;
            XmlNodeList childNodes = itemNode.ChildNodes;
            LocalizeModule localize = LocalizeModule.GetInstance();
            this.TitleLabel.DHOKCLIBBPF = LocalizeModule.GetValue(title, title);
            // Unlike Init, this sets DefaultFont on the title label whatever the system language
            // is.
            this.TitleLabel.OBCMGAGLJNH = localize.DefaultFont;
            // Section titles are localized from the title attribute of children 0 to 3. The bodies
            // below are not localized; they take each child's InnerText through
            // StringUtil.ConvertNewlineContent.
            System.String itemTitle = childNodes[0].Attributes["title"].Value;
            this.FirstItemTitleLabel.DHOKCLIBBPF = LocalizeModule.GetValue(itemTitle, itemTitle);
            itemTitle = childNodes[1].Attributes["title"].Value;
            this.SecondItemTitleLabel.DHOKCLIBBPF = LocalizeModule.GetValue(itemTitle, itemTitle);
            itemTitle = childNodes[2].Attributes["title"].Value;
            this.ThirdItemTitleLabel.DHOKCLIBBPF = LocalizeModule.GetValue(itemTitle, itemTitle);
            itemTitle = childNodes[3].Attributes["title"].Value;
            this.FourthItemTitleLabel.DHOKCLIBBPF = LocalizeModule.GetValue(itemTitle, itemTitle);
            this.FirstItemTextLabel.DHOKCLIBBPF = StringUtil.ConvertNewlineContent(childNodes[0].InnerText);
            this.SecondItemTextLabel.DHOKCLIBBPF = StringUtil.ConvertNewlineContent(childNodes[1].InnerText);
            this.ThirdItemTextLabel.DHOKCLIBBPF = StringUtil.ConvertNewlineContent(childNodes[2].InnerText);
            this.FourthItemTextLabel.DHOKCLIBBPF = StringUtil.ConvertNewlineContent(childNodes[3].InnerText);
            // The image path uses the cell index directly, so index 2 loads
            // Images/HowtoPlayPage/page2. The as cast gives null if the resource is missing or is
            // not a Texture.
            this.PageImage.EFGAKCNOLBK = ((UnityEngine.Resources.Load(String.Format("Images/HowtoPlayPage/page{0}", this.IIFDKJOAHAG)) as UnityEngine.Texture));
            return true;
        }
        return false;
    }

    protected override void UnLoadImg()
    {
        base.UnLoadImg();
    }
}


/// <summary>
/// Data for one page: the base gets the index and an empty string, and the XML node is kept for
/// LoadImg.
/// </summary>
public class HowtoPlayItemData : ViewListItemData
{
    public XmlNode ItemNode;

    public HowtoPlayItemData(Int32 i_index, XmlNode xmlNode_) : base(i_index, String.Empty)
    {
        this.ItemNode = xmlNode_;
    }
}


public class HowtoPlayPanel : UnityEngine.MonoBehaviour
{
    public UIButton CloseButton;
    public HowtoPlayList PlayList;

    public UISprite[] PageNaviIcons;
    public UISprite Background;
    /// <summary>
    /// Tracks whether the panel is shown, so a repeated LaunchPanel call with the same value does
    /// nothing.
    /// </summary>
    private Boolean isLaunched = false;
    /// <summary>
    /// Makes SetInit run once even if it is called again.
    /// </summary>
    private Boolean isInitialized = false;
    /// <summary>
    /// Index of the icon in PageNaviIcons that is drawn as active.
    /// </summary>
    private Int32 currentPage = 0;
    private Int32 pageCount = 0;
    private System.Collections.Generic.List<CollectionItemBase> itemDataList;

    /// <summary>
    /// The items must exist before events are wired and before the list can be shown.
    /// </summary>
    private void Start()
    {
        this.SetInit();
        this.AddEvent();
    }

    private void SetInit()
    {
        if (isInitialized)
        {
            return;
        }
        isInitialized = true;
        // Only the first three List nodes are wrapped. If fewer exist, the missing ones are stored
        // as null nodes.
        XmlNodeList xmlNodeList = LocalizeModule.Instance.LocalizeDocument.SelectNodes("/Data/HowToPlay/List");
        this.itemDataList = new System.Collections.Generic.List<CollectionItemBase>();
        for (Int32 i = 0; i < 3; i++)
        {
            this.itemDataList.Add((CollectionItemBase)(object)new HowtoPlayItemData(i, xmlNodeList[i]));
        }
        this.currentPage = 0;
        // The page count comes from the number of navigation icons, not from the number of items.
        this.pageCount = this.PageNaviIcons.Length;
    }

    /// <summary>
    /// Showing hides PlayList, activates the panel, and reveals the list only once the scale-in
    /// finishes. Hiding stops coroutines and deactivates both the list and the panel.
    /// </summary>
    public void LaunchPanel(bool bl_show, bool _isScale = true)
    {
        if (this.isLaunched.Equals(bl_show))
        {
            return;
        }
        this.isLaunched = bl_show;
        UITexture introBackTexture = IntroScript.Instance.TouchPanelTexture;
        this.PlayList.gameObject.SetActive(false);
        if (this.isLaunched)
        {
            this.gameObject.SetActive(true);
            if (_isScale)
            {
                this.transform.localScale = Vector3.zero;
                // Scales from zero to one over 0.4 seconds. iTween calls the completion method by
                // name on this object, so renaming OnCompleteLaunchHandlerAtHowtoplayPanel breaks
                // the callback.
                iTween.ScaleTo(this.gameObject, iTween.Hash(
                    "scale", Vector3.one,
                    "time", 0.4f,
                    "easetype", iTween.CCJHFPFJICJ.CEKOPFNMDNK,
                    "oncompletetarget", this.gameObject,
                    "oncomplete", "OnCompleteLaunchHandlerAtHowtoplayPanel"
                    ));
            }
            else
            {
                this.transform.localScale = Vector3.one;
                this.OnCompleteLaunchHandlerAtHowtoplayPanel();
            }
            LayoutManager.AdjustResizeUISprite(this.Background);
            // Popping this entry, whether from the close button or from PopupListManager, routes
            // through ClosePopupPanelFromPopupListManager.
            PopupListManager.GetInstance().PushList(this.ClosePopupPanelFromPopupListManager);
        }
        else
        {
            this.StopAllCoroutines();
            this.PlayList.Active(false);
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The first call runs Init with the list name when JCEPPOIAOAP is false; later calls just
    /// reactivate the list. In both cases itemDataList is bound again.
    /// </summary>
    private void ShowList()
    {
        if (this.PlayList.JCEPPOIAOAP == false)
        {
            this.PlayList.Init("HotwoPlayList");
        }
        else
        {
            this.PlayList.Active(true);
        }
        this.PlayList.DataProvider(this.itemDataList, 0.0f, 1.0f);
    }

    private void AddEvent()
    {
        // Clicks are delivered by method name, so the handler's name must stay
        // OnClickBtnAtHowtoPlayPanel.
        GameObjectHelper.MakeEventDelegate(this, this.CloseButton, "OnClickBtnAtHowtoPlayPanel", this.CloseButton.AEMFAPFKADG);
        this.PlayList.AddEventListener(CuePointChangedEvent.IFGJKMNLBOP, this.gameObject, "OnRollingViewListHandler", 0, false, string.Empty);
    }

    private void UpdatePageNaviIcon()
    {
        for (Int32 i = 0; i < this.PageNaviIcons.Length; i++)
        {
            // For example, currentPage 1 with three icons gives normal, active, normal.
            this.PageNaviIcons[i].OAEKOKDLNGE = "PageNavi_icon_" + (i != this.currentPage ? "normal" : "active");
        }
    }


    /* handler */
    private Boolean ClosePopupPanelFromPopupListManager(Boolean bl_useSound)
    {
        // Plays the click sound only when asked and always returns true. The close button pops
        // with false and plays the sound itself, so it is heard once.
        this.LaunchPanel(false);
        if (bl_useSound)
        {
            SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false, 1f, 0f, 1f, null);
        }
        return true;
    }

    private void OnCompleteLaunchHandlerAtHowtoplayPanel()
    {
        this.ShowList();
    }

    private void OnClickBtnAtHowtoPlayPanel(UIWidgetContainer uiwid_)
    {
        // Only the CloseButton sender is handled.
        if (uiwid_ == this.CloseButton)
        {
            PopupListManager.GetInstance().PopList(this.ClosePopupPanelFromPopupListManager, false);
            SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false, 1f, 0f, 1f, null);
        }
    }

    private void OnRollingViewListHandler(CuePointChangedEvent e_)
    {
        // Only the MIHAHIKLGHM kind of cue change moves the page marker.
        if (e_.FMDLDELFPDE == CuePointChangedEvent.MIHAHIKLGHM)
        {
            // The value is truncated before it is negated: -2.0 becomes page 2, and -1.6 becomes
            // page 1.
            this.currentPage = -(Int32)(this.PlayList.FHPHOLBJKMM);
            this.UpdatePageNaviIcon();
        }
    }
}
