/*
 * One row of the Facebook ranking list: it fills rank, name and score labels from a FriendScore
 * and loads the friend's photo over WWW into a static cache shared by all rows. Row size is
 * measured once from the BoxCollider and reused by every row. LoadImg restarts LoadProfileImg only
 * when the photo URL changed or no texture is shown, and LoadProfileImg runs the spinning
 * DispLoadingProfileIcon while a download is in progress, stopping it in a finally block.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
public class FacebookRankListItem : ViewListItem {

    /// <summary>
    /// Zero means not yet measured, so the first row to run GetListWH sets the size for all rows.
    /// </summary>
    public static float ItemWidth;
    public static float ItemHeight;

    /// <summary>
    /// Keyed by photo URL; created by the first Init.
    /// </summary>
    public static Dictionary<string, Texture2D> ImageCache;

    public UILabel RankLabel;
    public UILabel NameLabel;
    public UILabel ScoreLabel;
    public UITexture ProfileTexture;
    public UISprite RankSprite;
    public UISprite MyRankHighlight;

    public UISprite LoadingIcon;

    string loadImgUrl;
    IEnumerator loadLoadingProfileIconRoutine;
    protected override void Init() {
        base.Init();
        loadLoadingProfileIconRoutine = LoadProfileImg();
        if( ImageCache == null ) {
            ImageCache = new Dictionary<string, Texture2D>();
        }
    }
    protected override void GetListWH(float listViewWidth, float listViewHeight) {

        if( ItemWidth == 0 ) {
            BoxCollider thisSprWithBoxCollider = GetComponent<BoxCollider>();

            // InverseTransformVector turns the world-space collider size into local units, giving
            // the row's width and height.
            Vector3 thisSprGlobalSize = transform.InverseTransformVector(thisSprWithBoxCollider.bounds.size);
            ItemWidth = thisSprGlobalSize.x;
            ItemHeight = thisSprGlobalSize.y;
        }

        listItemWidth = ItemWidth;
        listItemHeight = ItemHeight;
    }
    public override bool LoadImg( int thisIdx , bool baseLoad = false ) {

        if( !base.LoadImg(thisIdx , baseLoad) ) {
            return false;
        }
        FriendScore friendScore = (FriendScore)this.childDataHolder;
        NameLabel.text = friendScore.DisplayName;
        // A negative score marks a friend without a score: the rank shows a dash and the score the
        // panel's placeholder text. Otherwise the rank is the 1-based index (index 0 shows 1) and
        // the score gets thousands separators, 12345 showing 12,345.
        if( friendScore.Score < 0 ) {
            RankLabel.text = string.Format("{0}", "-");
            ScoreLabel.text = FacebookPanel.NoScoreText;
        } else {
            RankLabel.text = string.Format("{0}", thisIdx + 1);
            ScoreLabel.text = string.Format("{0:#,0}", friendScore.Score);
        }

        // Sizes the rank badge to the label text plus 30 pixels of padding.
        RankSprite.width = (int) WidgetBounds.CalculateRelativeWidgetBounds(RankLabel.transform).size.x + 30;

        // Recycled rows keep the last URL, so a row whose URL is unchanged and whose texture is
        // already shown skips reloading; StopAllCoroutines cancels any download still running for
        // the previous friend.
        if( string.IsNullOrEmpty(loadImgUrl) || !loadImgUrl.Equals(friendScore.PhotoUrl) || ProfileTexture.mainTexture == null ) {
            loadImgUrl = friendScore.PhotoUrl;
            try {
                this.StopAllCoroutines();
                this.StartCoroutine("LoadProfileImg");
            } catch( Exception e ) {
                Debug.Log("LoadImg Exception __________:" + e.Message);
            }
        }

        // Highlights the row whose index equals the panel's MyRank, the same 0-based index used
        // for the rank label.
        MyRankHighlight.gameObject.SetActive(thisIdx.Equals(FacebookManager.Instance.Panel.MyRank));
        return true;
    }
    protected override void UnLoadImg() {
        base.UnLoadImg();
        this.StopCoroutine("DispLoadingProfileIcon");
        this.LoadingIcon.gameObject.SetActive(false);
    }
    IEnumerator LoadProfileImg() {

        // Cached textures are used only while the cache holds fewer than 70 entries; from 70 on,
        // each load downloads again and overwrites the entry.
        if( ImageCache.ContainsKey(loadImgUrl) && ImageCache.Count < 70 ) {
            ProfileTexture.mainTexture = ImageCache[loadImgUrl];
        } else {
            ProfileTexture.mainTexture = null;
            StartCoroutine("DispLoadingProfileIcon");
            WWW www = new WWW(loadImgUrl);
            yield return www;
            try {
                // On a download error the texture stays null and nothing is cached.
                if( string.IsNullOrEmpty(www.error) ) {
                    if( www.isDone ) {

                        ProfileTexture.mainTexture = www.texture;

                        ImageCache[loadImgUrl] = www.texture;
                    }
                }
            } catch( Exception e ) {
                Debug.Log("FacebookRankListItem>LoadProfileImg Exception :" + e.Message);
            } finally {
                StopCoroutine("DispLoadingProfileIcon");
                LoadingIcon.gameObject.SetActive(false);
            }
        }


    }
    IEnumerator DispLoadingProfileIcon() {

        LoadingIcon.gameObject.SetActive(true);

        float nextRotationZ = 0;
        // Turns by -22.5 degrees every 1/16 s, one full clockwise turn per second, until stopped
        // from outside.
        float addr = -360f / 16f;
        float waitT = 1f / 16f;
        while( true ) {

            LoadingIcon.transform.localRotation = Quaternion.Euler(0 , 0 , nextRotationZ);

            nextRotationZ += addr;

            yield return new WaitForSeconds(waitT);
        }
    }
}
