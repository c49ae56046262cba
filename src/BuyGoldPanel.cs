/*
 * Builds and runs the coin shop popup. Awake parses each configured gold entry into button price,
 * coin-amount and bonus labels, then wires button handlers by method name. LaunchPanel opens or
 * closes the panel with tweens and registers it with PopupListManager. A buy click stores the
 * chosen button index in selectedGoldIndex. In the editor that index goes straight to BoughtGold;
 * on device an internet-check callback hands it to IapManager. Coins credited through GlobalConfig
 * raise its buy-coin event, which animates the coin display.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using GARRONIX;
using UniLinq;

public class BuyGoldPanel : EventDispatcher
{
	public static string LaunchPanelEvent = "launchPanelBuyGoldPanel";
	public static string BoughtGoldEvent = "buyGoldEvent";

	public GameObject PanelRoot;
	public UILabel[] CoinAmountLabels;
	public UIButton[] BuyButtons;
	public UIButton CloseButton;
	public CoinDispObj CoinDisplay;
	public GameObject[] BonusItems;
	public UILabel[] BonusLabels;
	public UILabel TitleLabel;
	public UISprite BackgroundSprite;
	public GarronixElasticScale ElasticScale;
	/// <summary>
	/// Mirrors whether the panel is open, so repeated LaunchPanel calls with the same value do
	/// nothing.
	/// </summary>
	bool isLaunched;
	bool isFirstLaunch = true;
	int selectedGoldIndex;
	/// <summary>
	/// Base coin amount per entry, parsed from the first '_' field of the config string.
	/// </summary>
	int[] goldAmounts;
	void Awake()
	{
		SetInit();
		AddEvent();
	}
	
	void SetInit()
	{
		// Each entry is split on '_' into an amount and a price, e.g. "1000_0.99" gives a label of
		// "1,000" and a button of "$ 0.99". Every per-index array used below must hold at least as
		// many slots as this list; bonusTexts and the price tags hold four.
		List<string> buyGoldInfo = PlayerSettings.GetInstance().ConfData.GetBuyGoldInfo();
		string[] bonusTexts;
		bool isChinese = LocalizeModule.GetInstance().IsChineseSystem;
		if (isChinese)
		{
			string coinWord = !LocalizeModule.GetInstance().IsChineseOriginal() ? "金幣" : "金币";
			List<int> bonus = new List<int>();
			// These bonus values match the array in BoughtGold that decides how many coins are
			// credited, so a change here must also be made there.
			bonus.Add(50);
			bonus.Add(300);
			bonus.Add(2500);
			bonus.Add(0);
			bonusTexts = Enumerable.ToArray<string>(Enumerable.Select<int, string>(bonus, (amount) => {
			return string.Format("{0} {1}", amount, coinWord);
			}));
			TitleLabel.text = LocalizeModule.GetValue("GoldShop", "GoldShop");
			Font myFont = LocalizeModule.GetInstance().DefaultFont;
			TitleLabel.trueTypeFont = myFont;
			for (int i = 0, count = buyGoldInfo.Count; i < count; i++)
			{
				BonusLabels[i].trueTypeFont = myFont;
			}
		}
		else
		{
			bonusTexts = new string[]{ "+50", "+300", "+2500", "+0" };
		}
		NumberFormatInfo numberFormat = new CultureInfo("zh-CN", false).NumberFormat;
		goldAmounts = new int[buyGoldInfo.Count];
		string[] chinesePriceTags = new string[]{ "￥6.00", "￥18.00", "￥68.00", string.Empty };
		for (int i = 0; i < buyGoldInfo.Count; i++)
		{
			string[] parts = buyGoldInfo[i].Split(new char[]{ '_' });
			BuyButtons[i].GetComponentInChildren<UILabel>().text = !isChinese ? string.Format("$ {0}", parts[1]) : chinesePriceTags[i];
			goldAmounts[i] = System.Convert.ToInt32(parts[0]);
			CoinAmountLabels[i].text = string.Format("{0:#,0}", System.Convert.ToInt32(parts[0]));
			if (isChinese)
			{
				BonusLabels[i].text = string.Format("[FFA210]+[-] {0}", bonusTexts[i]);
			}
			else
			{
				BonusLabels[i].text = string.Format("[FFA210]{0}[-] {1}", bonusTexts[i], "bonus");
			}
		}
		for (int i = 0, count = BonusItems.Length; i < count; i++)
		{
			// Bonus items beyond the number of configured entries are hidden.
			BonusItems[i].SetActive(i < goldAmounts.Length);
		}
		BonusItems[2].transform.localPosition = new Vector3(0f, BonusItems[2].transform.localPosition.y, 0f);
		CoinDisplay.SetEnabled(false);
		LayoutManager.AdjustResizeUISprite(BackgroundSprite);
	}
	
	public void LaunchPanel(bool isOpen)
	{
		// Without this guard, reopening an open panel would restart the tweens and push a second
		// close callback onto PopupListManager.
		if (isLaunched.Equals(isOpen))
		{
			return;
		}
		isLaunched = isOpen;
		if (isLaunched)
		{
			gameObject.SetActive(true);
			CoinDisplay.UpdateCoinInfo(GlobalConfig.GetInstance().CoinCount, false, 0.3f, 0f);
			float aniTime = 0.4f;
			// Starts from zero scale so the ease-out-back tween grows the panel to full size with
			// a slight overshoot. Only the first opening waits an extra 0.1 s.
			PanelRoot.transform.localScale = Vector3.zero;
			LeanTween.scale(PanelRoot, Vector3.one, aniTime).setDelay(!isFirstLaunch ? 0f : 0.1f).setEase(LeanTweenType.easeOutBack).setOnComplete(OnCompleteLaunchHandlerAtBuygoldPanel);
			ElasticScale.transform.localScale = new Vector3(ElasticScale.ScaleXCurve.Evaluate(0f), ElasticScale.ScaleYCurve.Evaluate(0f), 1f);
			ElasticScale.PlayButtonAni(0.55f, -1f, aniTime * 0.5f, 1, true);
			// Bonus items pop in one after another: item i starts at 0.32 s + i * 0.08 s, so item
			// 2 starts at 0.48 s.
			float itemDelay = aniTime * 0.8f;
			for (int i = 0; i < BonusItems.Length; i++)
			{
				BonusItems[i].GetComponent<GarronixButtonScale>().OnHoverForce(true, 1.3f, i * 0.08f + itemDelay, 0.6f, 0.2f);
			}
			PopupListManager.GetInstance().PushList(ClosePopupPanelFromPopupListManager);
			isFirstLaunch = false;
		}
		else
		{
			// Closing has no tween, so the panel is hidden at once. The same handler also runs
			// when the open tween ends, but then it does nothing because isLaunched is still true.
			OnCompleteLaunchHandlerAtBuygoldPanel();
		}
		IntroScript.Instance.PauseAni(isLaunched);
		DispatchEvent(new GameEvent(BuyGoldPanel.LaunchPanelEvent));
	}
	
	public void BoughtGold(int goldIndex)
	{
		// An out-of-range index, including the -1 left by an unmatched click, only plays the
		// warning sound.
		if (goldIndex < 0 || goldIndex >= goldAmounts.Length)
		{
			SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
		}
		else
		{
			MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("SuccessBought", "정상적으로 구매 되었습니다 ! "), new string[]{ LocalizeModule.GetValue("OK", "OK") }, new Action<object>[]{ (result) => {
			LaunchPanel(false);
			// The coins are credited only once the OK button is pressed. For example, index 1 with
			// a base amount of 1000 credits 1000 + 300 = 1300.
			int[] bonus = new int[]{ 50, 300, 2500, 0 };
			int bonusGold = bonus[goldIndex];
			GlobalConfig.GetInstance().BuyCoin(goldAmounts[goldIndex] + bonusGold);
			DispatchEvent(new GameEvent(BuyGoldPanel.BoughtGoldEvent));
			} }, null, 0f, false, null, true);
		}
	}
	
	void AddEvent()
	{
		// Handlers are bound by method name string, so renaming one of these methods silently
		// breaks its button or event.
		GameObjectHelper.MakeEventDelegate(this, CloseButton, "OnClickBtnHandlerAtBuygoldPanel", CloseButton.onClick);
		GlobalConfig.GetInstance().AddEventListener(GlobalConfig.BuyCoinEventName, gameObject, "OnCompleteBuyCoinHandlerAtBuyGoldpanel");
		for (int i = 0; i < BuyButtons.Length; i++)
		{
			GameObjectHelper.MakeEventDelegate(this, BuyButtons[i], "OnClickBuyGoldHandler", BuyButtons[i].onClick);
		}
	}
	
	bool ClosePopupPanelFromPopupListManager(bool force)
	{
		LaunchPanel(false);
		return true;
	}
	
	void OnClickBtnHandlerAtBuygoldPanel(UIWidgetContainer sender)
	{
		if (sender == CloseButton)
		{
			// Closing goes through PopupListManager so that its list stays in step with the panel.
			PopupListManager.GetInstance().PopList(ClosePopupPanelFromPopupListManager, false);
		}
		else
		{
			return;
		}
		SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
	}
	
	void OnClickBuyGoldHandler(UIWidgetContainer sender)
	{
		// Resetting to -1 first marks a click on an unknown button, which the later steps turn
		// into a warning.
		selectedGoldIndex = -1;
		for (int i = 0, count = BuyButtons.Length; i < count; i++)
		{
			if (sender == BuyButtons[i])
			{
				selectedGoldIndex = i;
				break;
			}
		}
		if (Application.isEditor)
		{
			if (selectedGoldIndex != -1)
			{
				BoughtGold(selectedGoldIndex);
			}
		}
		else
		{
			// selectedGoldIndex must still hold the clicked index when the asynchronous
			// connectivity callback arrives.
			AndroidManagerScript.GetInstance().AddEventListener(AndroidManagerScript.ConnectedInternetEventType, gameObject, "OnCompleteChkConnectedInternetAtBuygold", 0, true, string.Empty);
			AndroidManagerScript.GetInstance().CallChkConnectedInternet();
		}
		SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd");
	}
	
	void OnCompleteBuyCoinHandlerAtBuyGoldpanel(GameEvent e)
	{
		CoinDisplay.UpdateCoinInfo(GlobalConfig.GetInstance().CoinCount, true, 0.5f);
		SoundCenter.GetInstance().PlaySound("Sounds/Common/DropCoinSnd");
	}
	
	void OnCompleteIapManagerInitHandler(GameEvent e)
	{
		for (int i = 0; i < BuyButtons.Length; i++)
		{
			Color color = BuyButtons[i].defaultColor;
			// Keeps each button's default RGB and only makes it fully opaque.
			color.a = 1f;
			BuyButtons[i].defaultColor = color;
		}
	}
	
	void OnCompleteLaunchHandlerAtBuygoldPanel()
	{
		// Skips hiding if the panel was reopened before its open tween finished.
		if (!isLaunched)
		{
			gameObject.SetActive(false);
		}
	}
	
	void OnCompleteUnityADSHandlerAtBuygoldPanel(AdCompleteArgs e)
	{
		switch (e.Result)
		{
		case ADManager.MediaResult.Success:
		case ADManager.MediaResult.Failed:
			GlobalConfig.GetInstance().BuyCoin(50);
			MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("SuccessBought", "정상적으로 구매 되었습니다 ! "), new string[]{ LocalizeModule.GetValue("OK", "OK") });
			break;
		// A skipped ad grants no coins and only plays the warning sound.
		case ADManager.MediaResult.Skipped:
			SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
			break;
		}
	}
	
	void OnCompleteChkConnectedInternetAtBuygold(InternetCheckArgs e)
	{
		if (e.IsConnected)
		{
			// Only a valid stored index reaches the purchase; otherwise the warning sound plays.
			if (selectedGoldIndex != -1)
			{
				IapManager.Instance.BuyGold(selectedGoldIndex);
			}
			else
			{
				SoundCenter.GetInstance().PlaySound("Sounds/Common/WarningSnd");
			}
		}
		else
		{
			MessageBox.GetInstance().ShowMessage(LocalizeModule.GetValue("FailConnectInternet", "인터넷 연결에 실패하였습니다."), new string[]{ LocalizeModule.GetValue("OK", "OK") });
		}
	}
}
