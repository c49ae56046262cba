/*
 * Scrolls a fixed pool of item views over a data list by moving one scroll value, the cue point,
 * measured in lines: 0 shows the first line and the value falls to a negative MinLimit as the list
 * scrolls toward its end. Every move dispatches a CuePointChanged event from the list to itself,
 * which the ListRolling component and other listeners use to lay out items. Dragging runs Update,
 * then DragStart, a polling coroutine that raises MouseMove events and OnMouseMoveHandler. On
 * release, OnMouseUpHandler may start a flick that runs once per frame through EnterFrame events,
 * and it springs back through OnUpdateReposHandler if it leaves the range. Init must run first,
 * and DataProvider or UpdateData plus Refresh supply data; keyboard, wheel, tweened moves and
 * intro/outro slide animations drive the same cue point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GARRONIX;

/// <summary>
/// Acts as its own event source: Init sets Dispatcher to this instance, so the listeners it adds
/// hear the events it dispatches.
/// </summary>
public class ViewList : EventDispatcher ,IListView{

	/// <summary>
	/// Picks the scroll axis: Vertical scrolls rows along mouse Y, and any other value scrolls
	/// columns along mouse X.
	/// </summary>
	public ListOrientation	Orientation ;
	
	protected bool				 	Initialized;
	/// <summary>
	/// Gates almost every input path; it changes only through Active, which registers or removes
	/// listeners at the same time.
	/// </summary>
	protected bool 					IsActivated ; //  Active :true   Deactive:false
	protected bool 					HasDragged;
	/// <summary>
	/// Set once the pointer has moved more than 20 pixels from where it was pressed, or when a drag
	/// is refused at an edge while ElasticMargin is 0.
	/// </summary>
	protected bool 					DragExceeded;
	protected bool 					IsFlicking;
	protected bool 					IsMoving;
	[HideInInspector]public bool	IsLocked;
	// selected list is keyfocus
	private bool 					isKeyFocus;
	protected bool 					LayoutDirty;
	public int						ColumnCount;
	public int						RowCount;
	/// <summary>
	/// One more than the visible rows (vertical) or columns (horizontal), so a line entering as
	/// another leaves still has an item view.
	/// </summary>
	protected int					VisibleLineCount;
		
	public float	ItemWidth;
	public float	ItemHeight;
	
	public UISprite DragArea ;
	private ListMode listMode;

	public UnityEngine.Camera UiCamera;
	protected ListState ListState;
	
	/// <summary>
	/// Position shown now; during tweens and flicks it trails TargetCuePoint until they meet.
	/// </summary>
	protected float CurrentCuePoint = 0;
	
	protected float TargetCuePoint = 0;
	
	/// <summary>
	/// Scroll range is [MinLimit, MaxLimit] with MaxLimit 0; UpdateData sets both, and MinLimit is
	/// 0 or negative.
	/// </summary>
	protected float MinLimit = 0.0f;
	
	protected float MaxLimit = 0;

	protected List<ViewListItem> Items;
	protected List<CollectionItemBase> DataList;

	protected float DragStartPosition;
	protected float CurrentDragPosition;
	protected float FlickStartCuePoint;
	protected float DragStartCuePoint = 0;
	protected string DragAxis;
	/// <summary>
	/// Pixels of pointer travel per one cue unit, taken from the first item's CueSize; it turns
	/// drag distance into cue distance.
	/// </summary>
	protected float PixelsPerCue;
	protected float FlickVelocity;
	protected float LastDragTime;
	
	public LayerMask	DetectLayers;

	protected float ScrollBarScale;
	protected Vector3 MouseDownPosition;
	public ViewListItem[] ItemArray;
	private List<int> selectedIndexList;
	protected EventDispatcher Dispatcher;
	protected ListRolling RollingComponent;
	protected float LayoutScale;
	private string listName;
	
	/// <summary>
	/// -1 means the page is the full visible row or column count; another value shortens the page
	/// and pushes MinLimit further by the difference.
	/// </summary>
	public float PageSize = -1 ;
	/// <summary>
	/// How far a drag or an enabled tween may overshoot past either limit, in cue units; 0 also
	/// blocks drags that start at an edge.
	/// </summary>
	public float ElasticMargin = 3;
	
	protected float FlickDecay = 0.97f;
	protected float ReposDecay = 0.1f;
	
	/// <summary>
	/// Cue values are floored to multiples of 1/Precision, here 0.001, so equality tests between
	/// positions stay stable.
	/// </summary>
	protected float Precision = 1000.0f;

	// selected  the list item index ( link by KeyBoard )
	protected int  SelectedIndex = -1;

	protected float DefaultSlideTime = 0.3f;

	/// <summary>
	/// Called as (start, end, progress 0..1); also shapes each item's offset in the intro slide.
	/// </summary>
	protected Func<float, float, float, float> EaseFunction = new Func<float, float, float, float>(Easing.easeOutBack);
		
	public static string	DragEventType = "s_dragListViewEvent";
	
	public static string	FlickStartEventType = "s_startListViewFlickingEvent";

	public bool IsInitialized {
		get{ return Initialized;}
	}

	public bool IsDragExceeded {
		get{ return DragExceeded;}
	}

	public ListMode Mode {
		get{ return listMode;}
	}

	public ListState State {
		get{ return ListState;}
	}

	public float MinCuePoint {
		get{ return MinLimit;}
	}

	public List<int> SelectedIndices {
		get{ return selectedIndexList;}
	}


	//	virtual method
	public virtual bool Init(string listName){
		if(Initialized)	 {
			return false;
		}
		Initialized = true;
		
		if( UiCamera == null){
			UiCamera = UICamera.mainCamera;
		}
		//
		if(0 == DetectLayers)
			DetectLayers = ( 1 << LayerMask.NameToLayer("NGUILayer"));
		
		//
		Dispatcher = this ;
		Dispatcher.gameObject.SetActive (true);
		//
		this.listName = listName ;
		
		//
		Items 	= new List<ViewListItem>();
		
		// Example: RowCount 4 gives VisibleLineCount 5 and makes vertical pointer motion the drag
		// input.
		if(Orientation == ListOrientation.Vertical){
			VisibleLineCount = RowCount+1 ;
			DragAxis =  "mouseY" ;
		}else{
			VisibleLineCount = ColumnCount+1 ;
			DragAxis = "mouseX" ;
		}
		
		//
		CurrentCuePoint 	=TargetCuePoint = 0 ;
		DataList					= new List<CollectionItemBase>();
		selectedIndexList 				=new List<int>() ;
		//
		MakeItemList();
		//
		
		MakeListRolling();
		
		if(DragArea == null){
			MessageBox.GetInstance().ShowMessage ("ViewList>Init MouseDetectObj is null ! ",null,null ,null,0,false,null) ;
		}
		return true ;
	}
	/// <summary>
	/// Only reacts to a change of state; activating resets the list state to Idle and subscribes
	/// the rolling component, deactivating drops listeners and stops coroutines and LeanTween
	/// tweens; the new state is then passed to every pooled item.
	/// </summary>
	public virtual void Active(bool isState ){
		if(this.IsActivated == isState){
			return ;
		}
		this.IsActivated = isState ;
		if(isState ){
			if(!gameObject.activeSelf){
				gameObject.SetActive(true);
			}
			ChangeListState(ListState.Idle);
			AddEvent() ;
		}else{
			RemoveEvent() ;
			StopAllCoroutines () ;
			LeanTween.cancel(gameObject) ;
		}
		
		for (int i = 0; i < Items.Count; ++i) {
			Items[i].Active(isState) ;
		}
		
	}
	//Make a list of items
	protected virtual void MakeItemList(float _viewTime= -1,float _viewOffset =-1 ){
		int viewItemLength =  0;
		viewItemLength = ( Orientation == ListOrientation.Vertical ?VisibleLineCount*ColumnCount : VisibleLineCount*RowCount);
		
		for (int i = 0; i < viewItemLength; ++i) {			
			ViewListItem item = ItemArray[i];
			//
			item.SetProp(this,i,ColumnCount,RowCount,Orientation,ItemWidth,ItemHeight,_viewTime,_viewOffset);
			
			//
			Items.Add(item);
		}
		PixelsPerCue = Items[0].CueSize ;
	}
	
	protected void MakeListRolling(){
		RollingComponent 	=  gameObject.GetComponent<ListRolling>() ;
		RollingComponent.SetProp(Items, ColumnCount , RowCount , Orientation ) ;
	}

	//CuePoint move 
	public   void AssignMoveCuePoint ( TweenSettings settings ){
		if(IsActivated == false){
			return ;
		}

		if(float.IsNaN(settings.StartValue) && float.IsNaN(settings.EndValue) ){
			return ;
		}
		
		float autoFix = ((!settings.Enabled) ? 0 :ElasticMargin );
		
		TargetCuePoint 		= Mathf.Max( MinLimit - autoFix , Mathf.Min(MaxLimit + autoFix, settings.StartValue) );
		
		if(settings.Repeat){ 
			TargetCuePoint = Mathf.Floor(TargetCuePoint);
		}
		
		// Skips the move when the list is already there and inside the range.
		if(TargetCuePoint == CurrentCuePoint && TargetCuePoint >= MinLimit && TargetCuePoint <= 0 ){
			return ;
		}
		
		
		// Ends any running slide or slide animation so two coroutines never write CurrentCuePoint
		// at once.
		StopAllCoroutines() ;//安全確保
		if(settings.Smooth){
			IsMoving = true ;
			StartCoroutine( SlideMoveCuePoint(TargetCuePoint ,  settings ));
		}else{
			//directlymove
			CurrentCuePoint = TargetCuePoint ;
			IsMoving = false;
			DispatchEvent(new CuePointChangedEvent(CuePointChangedEvent.CuePointChanged,   TargetCuePoint)) ;
		}
		
	}

	// slide move
	protected IEnumerator SlideMoveCuePoint(float offset , TweenSettings propobj= null ){
		float startTime = Time.time;
		float term = GetTweenTime ();
		float startFPos =CurrentCuePoint;
		
		while(true){
			float time = (Time.time- startTime)/term ;
			if(float.IsNaN(term) || float.IsNaN(time)){
				break ;
			}
			CurrentCuePoint = EaseFunction(startFPos,this.TargetCuePoint , time );
			DispatchEvent(new CuePointChangedEvent(CuePointChangedEvent.CuePointChanged,   Mathf.Floor(CurrentCuePoint*Precision)/Precision,CuePointChangedEvent.Moving)) ;
			if(time >=1){
				DispatchEvent(new CuePointChangedEvent(CuePointChangedEvent.CuePointChanged,   this.TargetCuePoint,CuePointChangedEvent.Complete)) ;
				IsMoving = false;
				break ;
			}
			yield return null ;
		}
	}
		
	//
	public virtual void UpScroll(int _n = 1){
		
		if(SelectedIndex >0){
			SelectedIndex =Mathf.Max(0,Mathf.Min(Data.Count -1 , SelectedIndex -1)) ;
			this.DisplaySelectedIndex() ;
		}
				
		if(TargetCuePoint == 0 ){return;}
				
		AssignMoveCuePoint( new TweenSettings( Mathf.Max(MinLimit, Mathf.Min(MaxLimit,TargetCuePoint+ _n) ), float.NaN, true, true, false) );
	}
	//
	public virtual void DownScroll(int _n = 1){
		if(SelectedIndex < Data.Count -1){
			SelectedIndex =Mathf.Max(0,Mathf.Min(Data.Count -1 , SelectedIndex +1)) ;
			this.DisplaySelectedIndex() ;
		}
		if(TargetCuePoint == MinCuePointValue ){return;}
		AssignMoveCuePoint(new TweenSettings(Mathf.Max(MinLimit, Mathf.Min(MaxLimit,TargetCuePoint-_n)), float.NaN, true, true, false));
	}	

	/// <summary>
	/// Activates the list if needed, then sets limits from the new data before Refresh places
	/// items; Refresh does nothing while inactive, so this order matters.
	/// </summary>
	public virtual void DataProvider(List<CollectionItemBase> myDatas, float offsetVal , float _mouseMoveCuePoint){
		if(IsActivated == false){
			Active(true) ;
		}
		UpdateData(myDatas) ;
		Refresh(offsetVal, _mouseMoveCuePoint) ;
	}

	//初期化を行いたいときに呼ぶイン
	public void StartInitSlideMotion(){
		
		ChangeListState(ListState.InitSliding) ;
		if(!Dispatcher.gameObject.activeSelf){
			
			this.Dispatcher.gameObject.SetActive(true) ;
		}
		
		StopAllCoroutines();
		
		CurrentCuePoint = 0;
		//
		for (int i = 0; i < (VisibleLineCount -1); ++i) {
			StartCoroutine("InitSlideMotionExec" , i);
		}  
	}
	//
	IEnumerator InitSlideMotionExec(int count){
		int viewPerLine = ( Orientation == ListOrientation.Vertical ? this.ColumnCount : this.RowCount) ;
		int startIndex	= count * viewPerLine ;
		List<ViewListItem> ItemVec =new List<ViewListItem>();
		
		for (int j = 0; j < viewPerLine; j++) {
			ViewListItem item = this.Items[startIndex+j] ;
			bool st = startIndex+j<Data.Count;
			
			if(st){ ItemVec.Add(item) ;}
			
			item.gameObject.SetActive(false);
		}
		// With no data, the first line reports completion at once, because no line would otherwise
		// reach the completion step.
		if(ItemVec.Count == 0 && count == 0){
			this.ChangeListState(ListState.Idle) ;
			DispatchEvent( new GameEvent(  CuePointChangedEvent.InitSlideComplete )) ;
		}
				
		if(ItemVec.Count == 0){
			yield break;
		}

		// ここからうごかす
		int yIndex = Mathf.Min(this.VisibleLineCount-2 , Mathf.FloorToInt((float)this.Data.Count/viewPerLine));
		int ipwr = count;
		// The delay depends on how many lines hold data, capped at the visible count, and on this
		// line's index; with at most one partial line of data, yIndex is 0 and nothing waits.
		float _time = ( yIndex ==0 ? 0 : (Easing.ReturenEquation(0.0f,0.0f,yIndex,Easing.ReturenEquation(3.0f,0.4f,8.0f,0.5f,this.VisibleLineCount-1),yIndex-ipwr))) ;
		
		yield return  new WaitForSeconds(_time) ;
		
		foreach(ViewListItem item in ItemVec){
			item.gameObject.SetActive(true);
		}
		
		float mtp =Easing.ReturenEquation(0.0f, 0.4f , 5.0f , 0.6f , ipwr ) ;
		float preTime = Time.time;
		float t = 0;
		float u_m_t =0;
		
		while(true){
			for(int h=0; h <ItemVec.Count ; h++){
				// t ends holding the last item's progress, whose duration is longest, so the loop
				// ends only when every item in the line has settled.
				t = Mathf.Min(1 , ((Time.time-preTime)/(mtp +h*0.07f)) );
				u_m_t = EaseFunction(1.0f , 0 , t) ;
				// The offset shrinks from 1.8 + 1.5h lines to 0 as the ease runs from 1 to 0, so
				// item h starts further off than item h-1 and lands on its line.
				ItemVec[h].SetPosFromCuepoint(CurrentCuePoint+ipwr - u_m_t*1.8f - u_m_t*h*1.5f) ;
			}
			
			if(t >= 1){
				break ;
			}
			
			if(ipwr ==0){
				DispatchEvent( new CuePointChangedEvent(CuePointChangedEvent.InitSliding,CurrentCuePoint - u_m_t*1.8f,0)) ;
			}
			yield return new WaitForEndOfFrame();
		}
		
		if(ipwr == 0 || ipwr == -1){
			this.ChangeListState(ListState.Idle) ;
			
			DispatchEvent( new GameEvent(  CuePointChangedEvent.InitSlideComplete )) ;
		}
	}

	//呼ばれたらいったん初期位置にリストに移動させる
	public void StartExitSlideMotion(){
		ChangeListState(ListState.ExitSliding) ;
		Active(false) ;
		StopAllCoroutines();
		for (int i = 0; i < (VisibleLineCount); ++i) {
			StartCoroutine("ExitSlideMotionExec" , i) ;
		}
	}
	//
	IEnumerator ExitSlideMotionExec(int count){
		int viewPerLine  = (Orientation == ListOrientation.Vertical ? this.ColumnCount : this.RowCount) ;
		int startIndex	= count * viewPerLine ;
		List<ViewListItem> ItemVec  = new List<ViewListItem>();
		for (int j = 0; j < viewPerLine; j++) {
			ViewListItem item = this.Items[startIndex+j] ;
			if(item.IsActive){  ItemVec.Add( item) ;}
		}
				
		if(ItemVec.Count == 0){
			yield break;
		}
				
		int yIndex = Mathf.Min(this.VisibleLineCount-2 , Mathf.FloorToInt((float)this.Data.Count/viewPerLine));
		// Uses the line's first item's cue point, floored, as its start; the lines at 0 or -1
		// finish the whole exit.
		int ipwr = Mathf.FloorToInt(this.Items[startIndex].CuePoint) ;
		float _time = ( yIndex == 0 ?  0 : Easing.ReturenEquation(0.0f,0.0f,yIndex,Easing.ReturenEquation(3.0f,0.2f,8.0f,0.3f,this.VisibleLineCount-1),yIndex-ipwr)) ;
		
		yield return  new WaitForSeconds(_time) ;
		
		float mtp =Easing.ReturenEquation(-1.0f, 0.05f , 5.0f , 0.25f , ipwr ) ;
		float preTime = Time.time;
		float t = 0;
		float u_m_t =0;
		
		while(true){
			for(int h=0; h <ItemVec.Count ; h++){
				t = Mathf.Min(1.0f , ((Time.time-preTime)/(mtp +h*0.07f)) );
				u_m_t = Easing.easeInSine(0.0f,1.0f,t) ;
				ItemVec[h].SetPosFromCuepoint(ipwr + u_m_t*this.VisibleLineCount) ;
			}
			
			if(t >= 1){
				break ;
			}
			
			yield return new WaitForEndOfFrame() ;
		}
		
		foreach(ViewListItem item in ItemVec){
			item.gameObject.SetActive(false) ;				
		}
		
		if(ipwr == 0 || ipwr == -1){
			this.ChangeListState(ListState.Idle) ;
			DispatchEvent(new GameEvent(  CuePointChangedEvent.ExitSlideComplete )) ;
		}
	}
	
	/// <summary>
	/// Setting is a no-op when no Collider is attached; getting returns false in that case.
	/// </summary>
	public bool ColliderEnabled{
		set{
			Collider col = this.GetComponent<Collider>() ;
			if(!col){
				return;
			}
			if(col.enabled != value){
				col.enabled = value;
			}
		}
		get{
			Collider col = this.GetComponent<Collider>() ;
			return  ( col && col.enabled );
		}
	}
	//ドラッグ開始時よびだされる
	protected virtual void DragStart(){		
		StopAllCoroutines() ;
		
		StartCoroutine("OnMouseMove__Handler") ;
		
		DragStartPosition 			  = DragAxis == "mouseY" ? Input.mousePosition.y :Input.mousePosition.x ;//
		if(!Dispatcher.HasEventListener(MouseEvent.MouseMove,gameObject,"OnMouseMoveHandler")){
			Dispatcher.AddEventListener(MouseEvent.MouseMove,gameObject,"OnMouseMoveHandler");
		}
		if(!Dispatcher.HasEventListener(MouseEvent.MouseUp,gameObject,"OnMouseUpHandler")){
			Dispatcher.AddEventListener(MouseEvent.MouseUp,gameObject,"OnMouseUpHandler");
		}
	}
	//ドラッグ終了時よびだされる
	protected virtual void DragStop(){
		StopCoroutine("OnMouseMove__Handler") ;
		DispatchEvent(new MouseEvent(MouseEvent.MouseUp ,new Vector3()));
		
	}

	//マウスが動いているとき呼ばれるやつ
	protected IEnumerator OnMouseMove__Handler(){
		Vector3 moseObjectPoso = Input.mousePosition;
		Vector3 prePos = moseObjectPoso;
		
		while (true) {
			
			moseObjectPoso = Input.mousePosition ;
			if(moseObjectPoso != prePos ){
				DispatchEvent(new MouseEvent(MouseEvent.MouseMove , moseObjectPoso));
			}
			prePos = moseObjectPoso ;
			yield return null ;
		}
	}

	/// <summary>
	/// A real mode change clears the multi-selection and updates every item in ItemArray, including
	/// any not taken into Items.
	/// </summary>
	public void ChangeMode ( ListMode  _mode  ){
		if(listMode  == _mode){
			return ;
		}
		
		listMode = _mode ;
		
		//reset selectList
		selectedIndexList 				=new List<int>() ;
		
		foreach(ViewListItem item in ItemArray){
			item.ChangeListMode(_mode );
		}
	}
	/// <summary>
	/// Setting the same state again does nothing; entering DragEnd ends the drag through DragStop.
	/// </summary>
	protected void ChangeListState(ListState _state ){
		if(ListState == _state ){//
			return ;
		}
		
		this.ListState  = _state ;
		
		switch (this.ListState ) {
			case ListState.DragEnd:
				DragStop();
				break ;
		}
		
	}

	//
	public void ResetItemsPosition(){
		int viewItemLength =  0;

		viewItemLength = ( Orientation == ListOrientation.Vertical ? VisibleLineCount*ColumnCount :VisibleLineCount*RowCount);
		
		for (int i = 0; i < viewItemLength; ++i) {
			ViewListItem item = ItemArray[i] ;
			
			item.SetPosFromCuepoint(item.CuePoint);
		}
	}

	/// <summary>
	/// A press starts a drag only when the list is Idle and active, a raycast hits DragArea, and
	/// the NGUI hovered object is empty, inside this list or DragArea itself. A release ends the
	/// drag, and while a flick runs an EnterFrame event goes out each frame to drive the flick or
	/// bounce-back handler.
	/// </summary>
	protected virtual void Update(){
		if(Input.GetMouseButtonDown(0)){
			if(!IsPossibleDrag()){
				return ;
			}
			if(UICamera.hoveredObject != null && !UICamera.hoveredObject.transform.IsChildOf(transform) && UICamera.hoveredObject != DragArea.gameObject){
				return ;
			}
			// Grabbing the list mid-flick stops the flick so the drag starts from where the list
			// is.
			if(IsFlicking){
				RemoveFlickEvent();
			}
			HasDragged = false;
			DragExceeded = false;
			DragStartCuePoint = CurrentCuePoint;
			MouseDownPosition = Input.mousePosition;
			DragStart();
		}else if(Input.GetMouseButtonUp(0) && IsActivated){
			DragStop();
			HasDragged = false;
			DragExceeded = false;
		}
		if(IsFlicking){
			DispatchEvent(new GameEvent(GameEvent.EnterFrameType));
		}
	}

	protected virtual void AddEvent(){
		if(!Dispatcher.HasEventListener(CuePointChangedEvent.CuePointChanged, RollingComponent.gameObject, RollingComponent.CallbackName)){
			Dispatcher.AddEventListener(CuePointChangedEvent.CuePointChanged, RollingComponent.gameObject, RollingComponent.CallbackName);
		}
	}

	protected virtual void RemoveEvent(){
		Dispatcher.RemoveEventListener(CuePointChangedEvent.CuePointChanged, RollingComponent.gameObject, RollingComponent.CallbackName);
		Dispatcher.RemoveEventListener(MouseEvent.MouseUp, gameObject, "OnMouseUpHandler");
		Dispatcher.RemoveEventListener(MouseEvent.MouseMove, gameObject, "OnMouseMoveHandler");
	}

	/// <summary>
	/// Computes the lowest scroll value: rows of data beyond the visible rows, negated, less the
	/// page offset. Example: vertical, 2 columns, 4 rows, 20 items, PageSize -1: 10 lines gives
	/// min(0, -10 + 4) = -6; PageSize 3 adds offset 1 for -7.
	/// </summary>
	private float ReturnMinMoveCuePoint(){
		int perLine = ( Orientation == ListOrientation.Vertical ? ColumnCount : RowCount );
		float pageOffset = ( PageSize == -1 ? 0 : ( Orientation == ListOrientation.Vertical ? RowCount : ColumnCount ) - PageSize );
		int lineCount = (int)Mathf.Ceil((float)DataList.Count / perLine);
		// When the data is shorter than one page, no page offset applies.
		if(lineCount < PageSize){
			pageOffset = 0;
		}
		lineCount = Mathf.Min(0, -lineCount + VisibleLineCount - 1);
		return lineCount - pageOffset;
	}

	/// <summary>
	/// Tween length comes from the distance still to travel, floored to hundredths and clamped to
	/// 0..3 seconds.
	/// </summary>
	protected virtual float GetTweenTime(){
		return Mathf.Max(0, Mathf.Min(3, Mathf.Floor(Easing.ReturenEquation(10f, 3f, 1f, 0.45f, Mathf.Abs(CurrentCuePoint - TargetCuePoint)) * 100) / 100));
	}

	//get method
	public float CuePoint{
		get{
			return CurrentCuePoint ;
		}
		// A NaN throws in the editor but is only reported in a player build, where it is still
		// stored.
		set{
			if(float.IsNaN(value)){
				if(Application.isEditor){
					throw new Exception ("ViewList>  moveCuePoint value is NaN ! ");
				}else{
					MessageBox.GetInstance().ShowMessage ("ViewList>  moveCuePoint value is NaN ! ",null,null ,null,0,false,null) ;
				}
			}
			
			CurrentCuePoint = value ;
		}
	}
	
	public float TargetValue {
		get { return TargetCuePoint;}
	}
	public float MinCuePointValue {
		get{return MinLimit ;}
	}
	public float MaxCuePoint {
		get{return MaxLimit ;}
	}
	
	public float FlickStart {
		get{return FlickStartCuePoint ;}
	}

	public List<ViewListItem> ItemList {
		get {return Items;}
	}

	public List<CollectionItemBase> Data {
		get {return DataList;}
	}

	public bool IsDragging {
		get{ return HasDragged;}
	}
	public bool IsAnimating {
		get{ return IsMoving;}
	}
	public EventDispatcher EventSource{
		get{
			return Dispatcher ;
		}
	}
	
	public int CurrentIndex{
		get{
			return SelectedIndex;
		}
	}

	public bool IsEnabled {
		get{return IsActivated;}
	}

	public virtual void SelectedList(int _selectedIndex , bool _fromKey=false ) {
		this.SelectedIndex = _selectedIndex ;
	}
	/// <summary>
	/// Toggles the item's data index in the multi-selection: added if absent, removed if present.
	/// </summary>
	public void MultiSelectedList(ViewListItem  cp){
		int _selectedIndex = cp.Index ;
		int index = selectedIndexList.IndexOf(_selectedIndex);
		if( index == -1 ){
			selectedIndexList.Add(_selectedIndex) ;
		}else{
			selectedIndexList.RemoveAt(index);
		}
	}
	//
	public bool IsMultiSelectedItem(ViewListItem  item){
		return !( selectedIndexList.IndexOf(item.Index) == -1 );
	}
	
	
	//リストビューでOKボタして選択するときにキーフォーカスにしたいのでセットする。
	public void SetKeyFocus(bool isKeyFocus){
		this.isKeyFocus = isKeyFocus;
		if(this.isKeyFocus){
			//最初の値をセット
			this.SelectedIndex = Mathf.Max(0, (int) -this.TargetCuePoint) * ( Orientation == ListOrientation.Vertical ? ColumnCount : RowCount ) ;
		}else{
			this.SelectedIndex = -1 ;
		}
		this.DisplaySelectedIndex();
	}
	//
	public bool IsPossibleScrollBar(){
		float viewGroupNum = 
			( PageSize == -1 ? 
			 ( (Orientation != ListOrientation.Vertical) ? this.ColumnCount : this.RowCount ) :  PageSize);
		return (viewGroupNum  < (float)this.Data.Count / (((Orientation != ListOrientation.Vertical) ? this.RowCount : this.ColumnCount )));
	}

	//
	protected bool IsPossibleDrag(){
		if(	!IsActivated || 
		   ListState != ListState.Idle
		   ){
			return false ;
		}
			
		RaycastHit hit;
		
		// The press counts only if the first collider hit on DetectLayers is DragArea itself.
		if (Physics.Raycast(UiCamera.ScreenPointToRay( Input.mousePosition ), out hit , Mathf.Infinity , DetectLayers )) {
			if(hit.collider.gameObject.transform == DragArea.transform){
				return true ;
			}
		}
		return false ;
	}

	//eventsection
	public override string ToString(){
		return string.Format(
			"{5} {0} b_enabled:{1} ,tMoveCue:{2} ,moveCue:{3}, listState:{4}" ,
			listName, 
			IsActivated ,
			TargetCuePoint ,
			CurrentCuePoint ,
			ListState,
			this.name);
	}
	//
	private void OnInvalidate(GameEvent gameEvent){
		Dispatcher.RegisterRemoveEventListener(GameEvent.EnterFrameType ,this.gameObject ,"OnInvalidate");
	}
	//
	protected void OnMouseWheelListener(){
		
		if(IsFlicking){
			RemoveFlickEvent();
		}

		float ax = Input.GetAxis("Mouse ScrollWheel");
			if(ax <0) DownScroll( Mathf.Abs(1)) ;
			else	UpScroll( Mathf.Abs(-1)) ;
	}
	
	//
	protected virtual void OnMouseMoveHandler(MouseEvent mouseEvent) {
		//
		if(!HasDragged ) {

			float d = (DragAxis == "mouseY" ? mouseEvent.Position.y : mouseEvent.Position.x )  ;

			//
			if(Mathf.Abs(DragStartPosition - d) <10 ){				
				return ;
			}
			// Without elastic margin, a drag that starts at either limit and points in the tested
			// direction is refused for the rest of this press.
			if(ElasticMargin.Equals(0)){
				if(CurrentCuePoint == 0 && d > DragStartPosition || CurrentCuePoint == MinLimit && d<DragStartPosition){
					DragExceeded = true;
					return	;
				}
			}
			
			HasDragged = true ;// 

			float prePos = DragStartPosition;
			
			DragStartPosition = ( DragAxis == "mouseY" ? mouseEvent.Position.y : mouseEvent.Position.x ) ;//;
			
			FlickStartCuePoint		= CurrentCuePoint ;

			DragDirectionEvent.Direction direction = (prePos > DragStartPosition ? DragDirectionEvent.Direction.Negative : DragDirectionEvent.Direction.Positive);
			
			DispatchEvent(new DragDirectionEvent(DragEventType,direction));

		}
		if(!DragExceeded){
			if( Mathf.Abs(DragAxis == "mouseY" ? MouseDownPosition.y - Input.mousePosition.y :MouseDownPosition.x- Input.mousePosition.x) >20){
				DragExceeded = true ;
			}
		}
		// Set on each move so that, at release, current minus DragStartCuePoint is the last step's
		// motion, which sets flick speed.
		DragStartCuePoint	= CurrentCuePoint ;
		CurrentDragPosition 			= DragAxis == "mouseY" ? mouseEvent.Position.y : mouseEvent.Position.x ;//
		
		//
		float ldiff = ( CurrentDragPosition - DragStartPosition )/PixelsPerCue;
			
		float mt = Mathf.Max (MinLimit - ElasticMargin, Mathf.Min(
			MaxLimit + ElasticMargin,
			FlickStartCuePoint  + ( DragAxis == "mouseY" ? -1*ldiff : ldiff )
		)); 
		
		mt = (Mathf.Floor(mt*Precision)/Precision);
		
		// An unchanged value sends no event and keeps LastDragTime, so a pointer held still ages
		// toward the 1.5 s no-flick cutoff.
		if( mt == CurrentCuePoint ) {
			return;
		}
		CurrentCuePoint = mt ;
		
		LastDragTime 		= Time.time ;
		DispatchEvent(new CuePointChangedEvent(CuePointChangedEvent.CuePointChanged , CurrentCuePoint ));
	}
	//
	protected virtual void OnMouseUpHandler(MouseEvent mouseEvent){
		Dispatcher.RemoveEventListener(MouseEvent.MouseUp,this.gameObject,"OnMouseUpHandler");
		Dispatcher.RemoveEventListener(MouseEvent.MouseMove,this.gameObject,"OnMouseMoveHandler");
		
		TargetCuePoint = CurrentCuePoint ;
		bool inRange = CurrentCuePoint >= MinLimit && CurrentCuePoint <= MaxLimit;
		if(inRange){
			if(!HasDragged  || Mathf.Abs(FlickStartCuePoint - DragStartCuePoint) <0.1f){
				RemoveFlickEvent () ;
				return;
			}
		}
		
		HasDragged = false;
		
		if(inRange){
			if(TargetCuePoint == DragStartCuePoint){
				RemoveFlickEvent ();
				return;
			}
			if(Time.time - LastDragTime > 1.5f){
				RemoveFlickEvent ();
				return;
			}
		}
		
		IsFlicking 	= true ;
		
		IsMoving = true;
		
		FlickVelocity 		= GetFlickAddMoveCuePoint() ;//投げた時の移動量の設定
		
		if(ListState == ListState.Idle ){
			if(!Dispatcher.HasEventListener(GameEvent.EnterFrameType ,this.gameObject ,"OnFlickHandler")){
				Dispatcher.AddEventListener(GameEvent.EnterFrameType ,this.gameObject ,"OnFlickHandler");
			}
			DispatchEvent(new GameEvent(FlickStartEventType));
		}else{
			IsFlicking = false;
		}
		
	}
	//
	protected virtual float GetFlickAddMoveCuePoint(){
		float _off = Mathf.Min( (this.VisibleLineCount-1) ,  Easing.ReturenEquation(0, 0, 1 , 2 , this.TargetCuePoint - this.DragStartCuePoint))  ;
		_off = Mathf.Floor( _off *Precision )/Precision ;
		return _off ;
	}
	//
	public virtual void OnFlickHandler(GameEvent gameEvent){
		CurrentCuePoint += FlickVelocity ;
		CurrentCuePoint = Mathf.Floor(CurrentCuePoint * Precision) / Precision ;		
		
		FlickVelocity *= FlickDecay ;
		FlickVelocity = Mathf.Floor(FlickVelocity * Precision )/ Precision;
		
		DispatchEvent(new CuePointChangedEvent(CuePointChangedEvent.CuePointChanged , CurrentCuePoint));
		
		if(CurrentCuePoint > MaxLimit || CurrentCuePoint < MinLimit){			
			ReposMoveFlick();
		}else if( Mathf.Abs(FlickVelocity) <0.03f){
			TargetCuePoint = CurrentCuePoint;
			OnCompleteFlickHandler();
		}
	}
	//
	protected void OnCompleteFlickHandler(){		
		RemoveFlickEvent();
		DispatchEvent(new CuePointChangedEvent(CuePointChangedEvent.CuePointChanged , TargetCuePoint,1));
	}
	//
	protected void RemoveFlickEvent(){
		IsFlicking	= IsMoving = false;
		Dispatcher.RemoveEventListener(GameEvent.EnterFrameType ,gameObject,"OnFlickHandler");
		RemoveUpdateReposHandler() ;	
	}
	
	protected void RemoveUpdateReposHandler(){
		Dispatcher.RemoveEventListener(GameEvent.EnterFrameType ,gameObject,"OnUpdateReposHandler");
	}
	//
	protected void ReposMoveFlick(){
		Dispatcher.RemoveEventListener(GameEvent.EnterFrameType ,gameObject,"OnFlickHandler");
		Dispatcher.AddEventListener(GameEvent.EnterFrameType ,this.gameObject ,"OnUpdateReposHandler");
		TargetCuePoint = Mathf.Max(MinLimit,Mathf.Min(MaxLimit , CurrentCuePoint ));
	}
	
	//
	private void OnUpdateReposHandler(GameEvent gameEvent=null) {
		float offVal = ( TargetCuePoint - CurrentCuePoint )* ReposDecay ;
		offVal += FlickVelocity ;
		offVal =Mathf.Floor(offVal *Precision )/Precision ;

		FlickVelocity	*= ReposDecay ;
		FlickVelocity	= Mathf.Floor (	FlickVelocity*Precision )/Precision;

		CurrentCuePoint 	+= offVal ;
		
		DispatchEvent(new CuePointChangedEvent(CuePointChangedEvent.CuePointChanged , CurrentCuePoint));

		if(Mathf.Abs(TargetCuePoint - CurrentCuePoint) <0.01f){
			OnCompleteFlickHandler() ;
		}
	}
	


	//データのアップデート
	public void UpdateData (List<CollectionItemBase> datas) {		
		
		DataList = datas;
		
		MaxLimit = 0;
		MinLimit = ReturnMinMoveCuePoint ();	//全体の移動量の登録

		float lineCount = Mathf.Ceil(
				(float)Data.Count/(	Orientation != ListOrientation.Horizontal?ColumnCount:RowCount)
		);
		
		ScrollBarScale	= (PageSize == -1 ? VisibleLineCount -1 : PageSize ) /  lineCount;
		
		ChangeMode(ListMode.Normal);
	}
	/// <summary>
	/// Stops motion, clears the keyboard selection and puts the list at _mmCuepoint, then moves
	/// toward _ld, clamped by AssignMoveCuePoint. If the clamped target equals the current value, a
	/// completion event is sent directly instead.
	/// </summary>
	public void Refresh(float _ld = 0 , float _mmCuepoint=0){
		
		if(IsActivated == false){
			return ;
		}
		RemoveFlickEvent ();

		SelectedIndex = -1 ;
		TargetCuePoint		= _ld ;
		CurrentCuePoint		= _mmCuepoint ;
		
		
		if(Orientation == ListOrientation.Vertical){
			// Only the first item of each line gets the cue point; the line index times items per
			// line selects it.
			for (int i = 0; i < VisibleLineCount; i++) { 
				Items[i*ColumnCount].Refresh(CurrentCuePoint);
			}
		}else{
			for (int i = 0; i < VisibleLineCount; i++) { 
				Items[i*RowCount].Refresh(CurrentCuePoint);
			}
		}
		
		if(DataList.Count > 0) AssignMoveCuePoint(new TweenSettings(TargetCuePoint,float.NaN , true, true, false));
		
		if(TargetCuePoint == CurrentCuePoint){
			DispatchEvent(new CuePointChangedEvent(CuePointChangedEvent.CuePointChanged , TargetCuePoint,1));
		}
	}
	//
	protected virtual void DisplaySelectedIndex(){}

	/// <summary>
	/// Inside the range it returns ScrollBarScale; past either end the overshoot distance is passed
	/// through an easing curve that scales the bar.
	/// </summary>
	public float GetScrollBarSize(){
		float overflow = 0;
		if(CurrentCuePoint > 0){
			overflow = CurrentCuePoint;
		}else if(CurrentCuePoint < MinCuePoint){
			overflow = MinCuePoint - CurrentCuePoint;
		}else{
			overflow = 0;
		}
		return overflow != 0 ? ScrollBarScale * Easing.ReturenEquation(1f, 0.8f, 3f, 0.5f, overflow) : ScrollBarScale;
	}
}
