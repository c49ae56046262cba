/*
 * Shows a floating score label that fades in and rises 150 units after a delay scaled by the
 * number of blocks. It then fades out over 0.3 s while drifting 70 units higher, and hands itself
 * back through HideParticle. DispScore starts the move and scale animations, the move callbacks
 * drive alpha, and SetAlpha applies one color to every UIWidget collected under the object in
 * Awake.
 */
using UnityEngine;

public class ScoreDispScript : ParticleObj_Garronix {

  public GarronixElasticMove moveAnimation;
  public GarronixElasticScale scaleAnimation;

  public UILabel scoreLabel;
  protected float animationDuration;
  protected Vector3 startPosition, risePosition, hidePosition;

  //異常防止
  protected UIWidget[] widgets;
  
  protected virtual void Awake()
  {
    widgets = gameObject.GetComponentsInChildren<UIWidget>();
  }

  //スコア表示
  public virtual void DispScore(BlockInfo[] blockMatrix, int count, int comboCnt=0, BlockCrashEvent.BlockCrashKind crashType = BlockCrashEvent.BlockCrashKind.NORMAL_MATCHING)
  {
    startPosition = transform.localPosition;
    risePosition = startPosition + Vector3.up * 150f;

    SetAlpha(0);

    // The delay grows with count, e.g. stagger 0.05, count 4, interval 0.2 and no item in use give
    // 0.2 + 0.4 = 0.6 s.
    float delay = BlockManager.Instance.explodeStagger * count;

    //ユーザビリティ向上のために調整
    if (!BlockManager.Instance.ItemManager.IsItemInUse)
    {
      delay += count * BlockManager.Instance.ExplodeInterval * 0.5f;
    }

    //コンボ表示で表示を少し遅くさせる
    if( this is GetComboDispScript)
    {
      delay += BlockManager.Instance.ExplodeInterval*0.12f;
    }

    moveAnimation.PlayAni(startPosition, risePosition, null, OnCompleteMoveHandler, OnStartMoveHandler, -1, delay);
    scaleAnimation.PlayButtonAni(-1f, -1f, delay);

  }

  protected void OnDisable()
  {
    //念のため
    GameObjectHelper.RemoveITweensInGameobject(this.gameObject, false);
  }

  protected void OnStartMoveHandler()
  {
    SetAlpha(1);
  }

  protected void OnCompleteMoveHandler()
  {
    hidePosition = transform.localPosition + Vector3.up * 70f;

    LeanTween.value(this.gameObject, 0f, 1f, 0.3f).setEase(LeanTweenType.easeOutCirc).setOnUpdate(OnUpdateHideScoreDisp).setOnComplete(OnCompleteHideScoreDisp);
  }

  protected virtual void SetAlpha(float alpha)
  {
    // Requires at least one UIWidget among the children; the first widget's color, with the new
    // alpha, is copied to all of them.
    UnityEngine.Color color = widgets[0].color;
    color.a = alpha;
    foreach(UIWidget widget in widgets)
    {      
      widget.color = color;
    }
  }

  protected void OnUpdateHideScoreDisp(float val)
  {
    SetAlpha(1f - val);

    transform.localPosition = Vector3.Lerp(risePosition, hidePosition, val);
  }

  protected void OnCompleteHideScoreDisp()
  {
    HideParticle();
  }

}
