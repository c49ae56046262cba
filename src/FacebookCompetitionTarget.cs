/*
 * Shows, during Tutorial and Challenge games, the ranked friend whose score is the nearest one
 * above the player's, and swaps to the next friend when the player passes it. Start records home
 * positions, so it must run before StartGame. StartGame calls SetStage, which picks a first target
 * against a score of 0 and slides the panel in after 3 seconds, and it subscribes to the top
 * panel's add-score event. When a score event exceeds targetScore, ChangeCompetitionTarget moves
 * the profile off screen. Its completion callback then picks the next target from the current
 * score and moves the profile back. isTargetOpen and targetScore are shared by these steps, and
 * once no friend is ahead, further score events are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;


public class FacebookCompetitionTarget : MonoBehaviour {

    public UITexture                    CompetitionFrame;
    public UITexture                    ProfileImage;
    public UITexture                    MaskImage;
    public UILabel                      NameLabel;
    public UILabel                      RankLabel;
    public UILabel                      ScoreLabel;
    public GarronixElasticMove            ProfileMover;
    public GarronixElasticScale           ProfileScaler;
    public GameObject					TargetObject;
    public AnimationCurve               ProfileEnterCurveX;
    public AnimationCurve               ProfileEnterCurveY;
    public AnimationCurve               ScaleEnterCurveX;
    public AnimationCurve               ScaleEnterCurveY;
    public AnimationCurve               ProfileExitCurveX;
    public AnimationCurve               ProfileExitCurveY;
    public AnimationCurve               ScaleExitCurveX;
    public AnimationCurve               ScaleExitCurveY;
    public GarronixElasticMove            CompetitionMover;

    private bool                        isTargetOpen = false;
    private int                         targetScore = 0;
    private Vector3                     competitionHomePosition;
    private Vector3                     profileHomePosition;
    private Vector3                     exitPosition;
    private float                       animationDuration = 1.5f;
    private Texture                     noTargetTexture;        

    void Start () {
        SetInit ();
    }

    private void SetInit() {
        // The frame's shader gets the profile picture as "_MainTex" and the mask as "_Mask", so
        // later changes to the profile texture show through the mask.
        CompetitionFrame.FANFFJJLICJ.SetTexture ("_MainTex", ProfileImage.EFGAKCNOLBK);
        CompetitionFrame.FANFFJJLICJ.SetTexture ("_Mask", MaskImage.EFGAKCNOLBK);

        // Converts this object's world position into the local space of the profile mover's
        // parent, so it can be compared with the profile's local home position.
        competitionHomePosition = ProfileMover.transform.parent.InverseTransformPoint(transform.position);
        profileHomePosition = ProfileMover.transform.localPosition;
        // The exit point lies 30% of the UI width to the right of home; with a width of 1000 it is
        // 300 units to the right.
        exitPosition = competitionHomePosition + Vector3.right * (float)LayoutManager.UiScreenWidth * 0.3f;

        TargetObject.SetActive (false);
    }

    private void SetStage() {
        // targetScore is reset before a new target is chosen; when there is no target,
        // isTargetOpen stays false and the score handler returns before comparing against it.
        targetScore = -1;
        TargetObject.SetActive (false);
        
        List<CollectionItemBase>        friends = 			FacebookPanel.Instance.RankedFriends;
        isTargetOpen = friends != null && friends.Count > 0;
        
        // A list holding only the player's own entry counts as having no one to chase.
        if (isTargetOpen && friends.Count == 1)
        {
            FriendScore firstFriend = friends [0] as FriendScore;
            if (firstFriend.Id.Equals (FacebookPanel.Instance.OwnId))
            {
                isTargetOpen = false;
            }
        }
        
        if(!isTargetOpen)
        {
            if( noTargetTexture == null ) {
                noTargetTexture = Resources.Load("Images/IngamePage/FacebookCompeNotarget") as Texture;
            }

            ProfileImage.EFGAKCNOLBK = noTargetTexture;
            RankLabel.DHOKCLIBBPF = ScoreLabel.DHOKCLIBBPF = NameLabel.DHOKCLIBBPF = string.Empty;

        } else {
            // A score of 0 selects the lowest-scoring friend who has more than 0.
            UpdateCompetionTarget( 0 );
        }

        // Invoke calls the method by its name string, so renaming DispCompetitionTarget needs the
        // same change here.
        Invoke("DispCompetitionTarget", 3.0f);
    }

    public void StartGame() {
        // When IsChineseOriginal is true, the panel is left as it is and no listener is added or
        // removed.
        if (LocalizeModule.GetInstance ().IsChineseOriginal ())
            return;

        // Game modes other than these three get no change.
        switch ( MainPanelScript.Instance.CurrentMode ) {
            case MainPanelScript.GameMode.Tutorial:
            case MainPanelScript.GameMode.Challenge:
                SetStage();
                AddEvent();
            break;

            case MainPanelScript.GameMode.Online:
                TargetObject.SetActive (false);
                RemoveEvent();
            break;
        }
    }


    // update competiontarget target user
    private void UpdateCompetionTarget(int currentScore) {

        // Each RankedFriends entry is cast to FriendScore, so an entry of any other type throws
        // here.
        List<FriendScore>       friendList = UniLinq.Enumerable.ToList (UniLinq.Enumerable.Select (FacebookPanel.Instance.RankedFriends, (CollectionItemBase item ) => (FriendScore)item));
        FriendScore             target = null;

        List<FriendScore>       higherFriends = friendList.FindAll (delegate(FriendScore friend) {
            return friend.Score > currentScore;
        });

        if( higherFriends != null && higherFriends.Count > 0 ) {
            // The friends ahead are sorted from low to high score and the first is taken, giving
            // the nearest one above. For example, with scores 500, 300 and 120 and a current score
            // of 150, the target is the friend with 300.
            target = UniLinq.Enumerable.First( UniLinq.Enumerable.ToList( UniLinq.Enumerable.OrderBy( higherFriends, (FriendScore friend)=>friend.Score ) ) );
        }

        // With no friend ahead, the player's own entry is shown as rank 1 with the current score.
        // isTargetOpen is turned off, so no further swap happens.
        if( target == null ) {
            isTargetOpen = false;
            target = FacebookPanel.Instance.OwnPlayerEntry;
            RankLabel.DHOKCLIBBPF = "1";
            // The "#,0" format adds group separators, so 12345 appears as 12,345 in cultures that
            // use a comma.
            ScoreLabel.DHOKCLIBBPF = string.Format("{0:#,0}", currentScore);
            NameLabel.DHOKCLIBBPF = target.DisplayName;
       } else {
            // The rank is the target's 1-based position in the ranked list, found by Id; a friend
            // at index 2 shows "3".
            RankLabel.DHOKCLIBBPF = System.Convert.ToString(friendList.FindIndex( ( FriendScore friend ) => friend.Id.Equals( target.Id ) ) + 1 );
            ScoreLabel.DHOKCLIBBPF = string.Format("{0:#,0}", target.Score);
            NameLabel.DHOKCLIBBPF = target.DisplayName;
            targetScore = target.Score;
        }
        
        LoadTargetProfileImg(target.PhotoUrl);
    }

    public void ChangeCompetitionTarget() {
        
        TargetObject.SetActive (true);      
        // The profile is put back home first, so an animation that was cut off restarts from the
        // same point.
        ProfileMover.transform.localPosition = profileHomePosition;

        ProfileMover.XCurve = ProfileEnterCurveX;
        ProfileMover.YCurve = ProfileEnterCurveY;

        ProfileScaler.ScaleXCurve = ScaleEnterCurveX;
        ProfileScaler.ScaleYCurve = ScaleEnterCurveY;

        // When this move ends, OnCompleteScoreMoveHandler swaps in the next target and brings the
        // profile back.
        ProfileMover.PlayAni (profileHomePosition, exitPosition, null, OnCompleteScoreMoveHandler, null, animationDuration);
        ProfileScaler.PlayButtonAni (animationDuration);

        // The frame moves for half the profile's duration, and OnCompleteCompetitionMoveHandler
        // returns it home.
        CompetitionMover.PlayAni (competitionHomePosition, exitPosition, null, OnCompleteCompetitionMoveHandler, null, animationDuration * 0.5f, animationDuration * 0.5f);
    }

    private void LoadTargetProfileImg(string imageUrl) {
        // Stopping the previous download means a slow earlier request cannot overwrite the newer
        // target's picture.
        StopCoroutine ("ExecLoadTargetProfileImg");
        StartCoroutine ("ExecLoadTargetProfileImg", imageUrl);
    }

    private System.Collections.IEnumerator ExecLoadTargetProfileImg(string imageUrl) {
        WWW   request;
        
        request = new WWW (imageUrl);
        yield return request;
        // If the download fails, the previous picture stays.
        if( request.error == null ) {
            ProfileImage.EFGAKCNOLBK = request.texture;
        }
    }

    private void AddEvent() {
        // The check before adding keeps a single registration when StartGame runs more than once.
        if (!UITopPanel.Instance.HasEventListener (UITopPanel.AddScoreEventName, this.gameObject, "OnAddScoreHandlerAtFacebookCompe")) {
            UITopPanel.Instance.AddEventListener (UITopPanel.AddScoreEventName, this.gameObject, "OnAddScoreHandlerAtFacebookCompe");
        }
    }

    private void RemoveEvent() {
        if (UITopPanel.Instance.HasEventListener (UITopPanel.AddScoreEventName, this.gameObject, "OnAddScoreHandlerAtFacebookCompe")) {
            UITopPanel.Instance.RemoveEventListener (UITopPanel.AddScoreEventName, this.gameObject, "OnAddScoreHandlerAtFacebookCompe");
        }
    }

    
    private void DispCompetitionTarget() {
        Debug.Log( "FacebookCompetitionTarget>DispCompetitionTarget ------------! ");
        TargetObject.SetActive (true);
		// Slides the panel in from 200 units to the right of home over 0.5 seconds.
		CompetitionMover.PlayAni (competitionHomePosition + Vector3.right * 200f, competitionHomePosition, null, null, null, 0.5f);
    }

    private void OnCompleteScoreMoveHandler() {

        // The next target is chosen while the profile is still off screen, so it comes back
        // already showing the new friend.
        UpdateCompetionTarget (UITopPanel.Instance.Score);

        ProfileMover.XCurve = ProfileExitCurveX;
        ProfileMover.YCurve = ProfileExitCurveY;

        ProfileScaler.ScaleXCurve = ScaleExitCurveX;
        ProfileScaler.ScaleYCurve = ScaleExitCurveY;

        ProfileMover.PlayAni (ProfileMover.transform.localPosition, profileHomePosition,null, null,  null, 0.75f);

    }

    private void OnCompleteCompetitionMoveHandler() {
        CompetitionMover.PlayAni (CompetitionMover.transform.localPosition, competitionHomePosition, null, null,  null, 0.5f);
    }

    private void OnAddScoreHandlerAtFacebookCompe(ScoreEventArgs args) {

        if (!isTargetOpen)
            return;

        // Only a value above the current target's score starts a swap.
        if( args.OHNNADEMNMP > targetScore ) {
            ChangeCompetitionTarget();
        }
        
    }
}
