/*
 * Slides a daily-mission completion banner into view, fills it from DailyMissionModule's active
 * mission and reward table, and slides it back out two seconds later. AchievementMission is the
 * entry point: it activates the object, fills the labels, computes targetPosition, which the
 * ClosePanel coroutine reuses, and restarts the close timer.
 */
using UnityEngine;
using System.Collections;

public class DailyMissionCompletePopup : MonoBehaviour
{
    public UILabel TitleLabel;
    public UILabel RewardLabel;
    public UISprite IconSprite;

    public UISprite Background;
    public UISprite Frame;

    public UIButton RewardButton;

    private Vector3 targetPosition;

    private void Start()
    {
        // Start runs only the first time the popup becomes active, so the icon name is read once.
        IconSprite.OAEKOKDLNGE = DailyMissionModule.Instance.MissionIconName;
        AddEvent();
    }

    private void AddEvent()
    {
        GameObjectHelper.MakeEventDelegate(this, RewardButton, "OnClickRewardBtnHandler", RewardButton.AEMFAPFKADG);
    }

    public void AchievementMission(int missionIndex)
    {
        gameObject.SetActive(true);
        UpdatePopupProp(missionIndex);

        float height = Background.BCDNFBMGNMO;
        // Example: UiScreenHeight 1280 and height 200 give a target y of 640 - 100 = 540, with a
        // starting y of 740.
        targetPosition = Vector3.up * (LayoutManager.UiScreenHeight * 0.5f - height * 0.5f);
        transform.localPosition = targetPosition + Vector3.up * height;
        LeanTween.moveLocal(gameObject, targetPosition, 0.5f).setEase(LeanTweenType.easeOutBack);

        // This cancels a close still pending from an earlier call, so a second completion within
        // two seconds shows the popup for a full two seconds again.
        StopAllCoroutines();
        StartCoroutine(ClosePanel());
    }

    private IEnumerator ClosePanel()
    {
        yield return new WaitForSeconds(2.0f);
        LeanTween.moveLocal(gameObject, targetPosition + Vector3.up * Background.BCDNFBMGNMO, 0.4f).setEase(LeanTweenType.easeOutBack);
    }

    private void UpdatePopupProp(int missionIndex)
    {
        PlayMissionModule.MissionListData mission = DailyMissionModule.Instance.ActiveMissionList[missionIndex];
        TitleLabel.DHOKCLIBBPF = mission.s_name;
        // The reward is indexed by the mission's i_challengeLevel and shown with grouping, so
        // 12000 becomes "12,000".
        RewardLabel.DHOKCLIBBPF = string.Format("{0:#,0}", DailyMissionModule.Instance.RewardGoldList[mission.i_challengeLevel]);

        // The click handler sets this back to false on the sender, and each new popup resets it to
        // true.
        RewardButton.CJPPPEFGLJB = true;
    }

    private void OnClickRewardBtnHandler(UIWidgetContainer sender)
    {
        ((UIButton)sender).CJPPPEFGLJB = false;
    }
}
