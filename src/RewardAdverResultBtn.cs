/*
 * Shows a reward button's ready look on launch; OnCompleteAdver swaps it for the coin amount,
 * using thousands separators, and disables the button. OnStartRewardCoinCallback looks up the
 * GarronixButtonScale on coinTargetSprite the first time it runs, keeps it, and forces a hover
 * pulse on each call.
 */
using UnityEngine;

public class RewardAdverResultBtn : MonoBehaviour 
{
    public UISprite readySprite;
    public UISprite coinTargetSprite;
    public UILabel rewardCountLabel;
    public UIButton rewardButton;
    private GarronixButtonScale letbButton;

    public void LaunchPanel(bool work)
    {
        if(work)
        {
            readySprite.gameObject.SetActive(true);
            rewardCountLabel.gameObject.SetActive(false);
            rewardButton.isEnabled = true;
        }
    }
    public void OnCompleteAdver(int _rewardCoin)
    {
        readySprite.gameObject.SetActive(false);
        rewardCountLabel.gameObject.SetActive(true);
        rewardCountLabel.text = string.Format("{0:#,0}", _rewardCoin);
        rewardButton.isEnabled = false;
    }

    public void OnStartRewardCoinCallback()
    {
        if (letbButton == null)
        {
            letbButton = coinTargetSprite.GetComponent<GarronixButtonScale>();
        }

        letbButton.OnHoverForce(true, 1.0f, 0, .4f, .4f);
    }
}
