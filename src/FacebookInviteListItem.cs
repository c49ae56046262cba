/*
 * Fills one invite list cell with a friend's name, score, avatar and check state, and defines
 * FriendScore, the per-friend record the list works with. LoadImg reads the FriendScore for the
 * cell from CollectionDataHolder and fills the labels. It downloads the avatar only when the photo
 * URL changes, and it sets the toggle from IsChecked. Cell size is measured once from the
 * BoxCollider and kept in static fields shared by every cell. FriendScore turns a JSON record into
 * weekly scores, using -1 where no score applies.
 */
using UnityEngine;
using System.Collections;

public class FacebookInviteListItem : ViewListItem {

    public static float                 ItemWidth;
    public static float                 ItemHeight;
    public UILabel                      NameLabel;
    public UILabel                      ScoreLabel;
    public UITexture                    AvatarTexture;
    public UIToggle                     SelectToggle;
    private	string						photoUrl	= null;


    protected override void Init () {
        base.Init ();
        AddEvent ();
    }

    protected override void GetListWH ( float listWidth, float listHeight ) {
        // Zero means not yet measured. The first cell to get here sets the size used by all cells.
        if(ItemWidth == 0f)
        {
            BoxCollider         boxCollider = GetComponent<BoxCollider> ();
            // Converts the collider's world-space bounds into the cell's own local units.
            Vector3             size = transform.InverseTransformVector (boxCollider.bounds.size);
            ItemWidth = size.x;
            ItemHeight = size.y;
        }

        this.MBOLHHGMBIL = ItemWidth;
        this.FBEKFKOIGIN = ItemHeight;
    }

    public override bool LoadImg ( int index, bool force=false ) {

        if (!base.LoadImg (index, force)) {
            return false;
        }

        FriendScore			    friend = (FriendScore) CollectionDataHolder.INPDFAIHJKJ [IIFDKJOAHAG];

        NameLabel.DHOKCLIBBPF = friend.DisplayName;
        ScoreLabel.DHOKCLIBBPF = string.Format("{0:#,0}", friend.Score);

        // The download restarts only for a new URL. Until it finishes, the old avatar stays
        // visible.
        if (string.IsNullOrEmpty (photoUrl) || !photoUrl.Equals(friend.PhotoUrl)) {
            photoUrl = friend.PhotoUrl;
            StopCoroutine ("LoadProfileImg");
            StartCoroutine ("LoadProfileImg");      
        }

        // The toggle's change handler here only plays a sound, so the checked state shown comes
        // from IsChecked.
        SelectToggle.PGKFCILHKEF = friend.IsChecked;

        return true;
    }

    public override void Refresh ( float value ) {
        base.Refresh ( value );
        // Refresh clears the toggle, and the next LoadImg sets it again from IsChecked.
        SelectToggle.PGKFCILHKEF = false;
    }


    private System.Collections.IEnumerator LoadProfileImg() {

        WWW     request;

        request = new WWW ( photoUrl );
        yield return request;
        if (request.error == null) {
            AvatarTexture.EFGAKCNOLBK = request.texture;
        }
    }

    private void AddEvent() {
        GameObjectHelper.MakeEventDelegate(this, SelectToggle, "OnChangeToggleSelectHandler", SelectToggle.BHPEEKGDBCL);
    }

    private void OnChangeToggleSelectHandler(UIWidgetContainer sender){
        // The sound plays only when UICamera.OCIIEPIAGPC is this toggle's object. Changes made by
        // LoadImg or Refresh make no sound.
        if(UICamera.OCIIEPIAGPC == sender.gameObject)
        {
            SoundCenter.GetInstance().PlaySound("Sounds/Common/NormalClickSnd", false, 1.0f);
        }
    }
}
    
public class FriendScore : CollectionItemBase {
    public string DisplayName;
    public string Id;
    public int Score;
    public int Index;
    public string PhotoUrl;
    public bool IsChecked;
    public bool HasReward;
    public int PreviousScore;
    public int CurrentWeekIndex;
    public int PreviousWeekIndex;
    public SimpleJSON.JSONNode RawInfo = null;

    public FriendScore ( string id, string displayName, string photoUrl, int score, bool isChecked=false) {
        this.Id = id;
        this.DisplayName = displayName;
        this.PhotoUrl = photoUrl;
        this.Score = score;
        this.IsChecked = isChecked;
    }

    /// <summary>
    /// Score is kept only for a record from currentWeek, otherwise it is -1. PreviousScore becomes
    /// -1 when its week is older than the week before. With currentWeek 10, curWeekIndex 9 and
    /// preWeekIndex 8, both are -1.
    /// </summary>
    public void UpdateRedisInfo(SimpleJSON.JSONNode info, int currentWeek) {
        CurrentWeekIndex = System.Convert.ToInt32( info["curWeekIndex"].Value );
        PreviousWeekIndex = System.Convert.ToInt32( info["preWeekIndex"].Value );
        if( CurrentWeekIndex == currentWeek ) {
            Score = System.Convert.ToInt32( info["score"].Value );
        } else {
            Score = -1;
        }

        PreviousScore = System.Convert.ToInt32( info["preScore"].Value );
        if( PreviousWeekIndex < (currentWeek - 1) ) {
            PreviousScore = -1;
        }

        // Any rewardInfo value other than the exact string "none" counts as a reward.
        HasReward = info["rewardInfo"].Value != "none";
        RawInfo = info;
    }

    /// <summary>
    /// Reads RawInfo, which UpdateRedisInfo sets, and checks the previous week first. If neither
    /// week index matches, Score is left unchanged.
    /// </summary>
    public void UpdateConvertLastweekScore( int weekIndex ) {
        if( PreviousWeekIndex == weekIndex ) {
            Score = System.Convert.ToInt32( RawInfo["preScore"].Value );
        } else if( CurrentWeekIndex == weekIndex ) {
            Score = System.Convert.ToInt32( RawInfo["score"].Value );
        }
    }


    /// <summary>
    /// Sets both scores to -1 to mark a friend with no stored record.
    /// </summary>
    public void UpdateEmptyRedisInfo() {
        Score = PreviousScore = -1;
    }

    public string ToStringDetail() {
        return string.Format("id:{0} name:{1} i_score:{2} i_curWeekIndex:{3} b_rewardInfo:{4}  i_preWeekIndex:{5} i_preScore:{6} ::: redisInfo:{7}", Id, DisplayName, Score, CurrentWeekIndex, HasReward, PreviousWeekIndex, PreviousScore, RawInfo);
    }
}
