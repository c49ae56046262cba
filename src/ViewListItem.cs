using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One recycled cell of a ViewList. The list keeps one line of cells more than it shows and moves
/// them by its cue point: data line L stands at cue L + listCue (0 at the top or left edge, one
/// cue per line), and a line of cells that scrolls out at one edge comes back at the other with
/// the data of the line it now stands for. The first cell of a line leads it (ViewList refreshes
/// it, ListRolling moves it) and the others follow the lead.
/// </summary>
public class ViewListItem : MonoBehaviour {

	/// <summary>
	/// The list's data as it stands now; UpdateData replaces the list, so it is read through the
	/// ViewList each time.
	/// </summary>
	public class ListDataHolder {
		ViewList list;

		public ListDataHolder(ViewList list){
			this.list = list;
		}

		public List<CollectionItemBase> panelDataList {
			get{ return list.Data;}
		}

		public List<CollectionItemBase> INPDFAIHJKJ {
			get{ return list.Data;}
		}
	}

	protected ListDataHolder	CollectionDataHolder;
	// the data item shown, set by LoadImg
	protected CollectionItemBase	childDataHolder;
	// the data index shown (-1 before the first load)
	protected int		index = -1;
	// cell size, set by GetListWH
	protected float		listW;
	protected float		listH;
	protected ListMode	listMode;

	ViewList			list;
	ListOrientation		orientation;
	bool				initialized;
	bool				needsReload;
	int					slot;
	int					line;
	int					posInLine;
	int					perLine;
	int					lineCount;
	int					dataLine;
	float				cuePoint;

	public int Index {
		get{ return index;}
	}

	// the data index shown, by which GachaPanel opens the collection list at its row
	public int mnLineIndex {
		get{ return index;}
	}

	// the cue at which the cell stands: 0 is the first visible line
	public float CuePoint {
		get{ return cuePoint;}
	}

	public bool IsActive {
		get{ return gameObject.activeSelf;}
	}

	// the length of one cue along the scroll axis
	public float CueSize {
		get{ return orientation == ListOrientation.Vertical ? listH : listW;}
	}

	public float KENLAFEANNH {
		get{ return transform.localPosition.x;}
	}

	public float LLEPINJGIAI {
		get{ return transform.localPosition.y;}
	}

	protected ListDataHolder KLHMFOLOKGM {
		get{ return CollectionDataHolder;}
	}

	protected int IIFDKJOAHAG {
		get{ return index;}
	}

	protected float MBOLHHGMBIL {
		get{ return listW;}
		set{ listW = value;}
	}

	protected float FBEKFKOIGIN {
		get{ return listH;}
		set{ listH = value;}
	}

	protected float listItemWidth {
		get{ return listW;}
		set{ listW = value;}
	}

	protected float listItemHeight {
		get{ return listH;}
		set{ listH = value;}
	}

	// the order of the cell's line on screen, by which CollectionListItem staggers its animation
	protected float isLeftGet {
		get{ return cuePoint;}
	}

	/// <summary>
	/// Called by ViewList.MakeItemList for slot 0, 1, 2... in line order. The last two values are
	/// MakeItemList's own arguments, which ViewList leaves at -1 (not set); cells take no other
	/// timing or offset.
	/// </summary>
	public void SetProp(ViewList list, int slot, int columnCount, int rowCount, ListOrientation orientation, float itemWidth, float itemHeight, float viewTime, float viewOffset){
		this.list = list;
		this.slot = slot;
		this.orientation = orientation;
		CollectionDataHolder = new ListDataHolder(list);
		perLine = (orientation == ListOrientation.Vertical ? columnCount : rowCount);
		lineCount = (orientation == ListOrientation.Vertical ? rowCount : columnCount) + 1;
		line = slot / perLine;
		posInLine = slot % perLine;
		needsReload = true;
		if(!initialized){
			initialized = true;
			Init();
		}
		GetListWH(itemWidth, itemHeight);
		SetPosFromCuepoint(line);
	}

	protected virtual void Init(){
	}

	protected virtual void GetListWH(float listWidth, float listHeight){
		listW = listWidth;
		listH = listHeight;
	}

	// a cell of an inactive list takes no touch (the cells' collider is the box they are measured by)
	public void Active(bool isActive){
		BoxCollider col = GetComponent<BoxCollider>();
		if(col != null){
			col.enabled = isActive;
		}
	}

	public void ChangeListMode(ListMode mode){
		listMode = mode;
	}

	public void SetPosFromCuepoint(float cue){
		cuePoint = cue;
		Vector3 pos = transform.localPosition;
		if(orientation == ListOrientation.Vertical){
			pos.x = posInLine * listW;
			pos.y = -cue * listH;
		}else{
			pos.x = cue * listW;
			pos.y = -posInLine * listH;
		}
		transform.localPosition = pos;
	}

	/// <summary>
	/// ViewList refreshes only the lead of each line: the lead takes its place and marks its whole
	/// line, and each cell reloads its data on the cue event that the list sends after every
	/// refresh, so what a subclass sets after base.Refresh is overridden by LoadImg.
	/// </summary>
	public virtual void Refresh(float listCue){
		for(int i = 0; i < perLine; i++){
			list.ItemList[slot - posInLine + i].needsReload = true;
		}
		SetPosFromCuepoint(LineCue(listCue));
	}

	// lead: follows the list's cue point (the list sends the same move whether or not it is the
	// last one)
	public void MoveUpdate(float listCue, bool isComplete){
		float cue = LineCue(listCue);
		SetPosFromCuepoint(cue);
		ShowLine(Mathf.RoundToInt(cue - listCue));
	}

	// follower of a horizontal list's line
	public void MoveX(float x){
		Vector3 pos = transform.localPosition;
		pos.x = x;
		transform.localPosition = pos;
		FollowLead();
	}

	// follower of a vertical list's line
	public void MoveY(float y){
		Vector3 pos = transform.localPosition;
		pos.y = y;
		transform.localPosition = pos;
		FollowLead();
	}

	/// <summary>
	/// Shows the data item at dataIndex; a cell with no item there is hidden. Returns whether an
	/// item is shown, and subclasses fill the cell from it only then.
	/// </summary>
	public virtual bool LoadImg(int dataIndex, bool force = false){
		index = dataIndex;
		List<CollectionItemBase> data = list.Data;
		childDataHolder = (dataIndex >= 0 && dataIndex < data.Count ? data[dataIndex] : null);
		gameObject.SetActive(childDataHolder != null);
		return childDataHolder != null;
	}

	protected virtual void UnLoadImg(){
		childDataHolder = null;
	}

	// The line's place in (-1, lineCount - 1]: with 5 lines, line 0 at list cue -1 stands at 4.
	float LineCue(float listCue){
		return lineCount - 1 - Mathf.Repeat(lineCount - 1 - (line + listCue), lineCount);
	}

	void FollowLead(){
		ViewListItem lead = list.ItemList[slot - posInLine];
		cuePoint = lead.cuePoint;
		ShowLine(lead.dataLine);
	}

	// A recycled cell that now stands for another data index unloads the old item and loads the
	// new one.
	void ShowLine(int newLine){
		dataLine = newLine;
		int newIndex = newLine * perLine + posInLine;
		if(newIndex == index && !needsReload){
			return;
		}
		bool reload = (newIndex == index);
		needsReload = false;
		if(childDataHolder != null){
			UnLoadImg();
		}
		LoadImg(newIndex, reload);
	}
}
