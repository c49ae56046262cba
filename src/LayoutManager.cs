using UnityEngine;
using System;
using System.Security.Cryptography;

/// <summary>
/// ResolutionManager에서 분리(Pixel 환산)
/// </summary>
public class LayoutManager : EventDispatcher {
    public static LayoutManager Instance;

    // region --- constant
	public static float pixelSizeAdjustment = -1;
	public static string CameraOrthographicEventName = "changeCameraOrthographic";

    // region --- member variable
	/// <summary>
    /// CalculPixelAdjustment에서 구해지는 값으로 Screen Pixel 사이즈(by 1280x720)
    /// </summary>
	private static int uiScreenW;
	public static int UiScreenWidth { get { return uiScreenW; } }

	private static int uiScreenH;
	public static int UiScreenHeight { get { return uiScreenH; } }

    /// <summary>
    /// 스캔된 에셋 코드에 적용되는 계산된 게임오브젝트 bounds
    /// </summary>
	[HideInInspector]
	public Bounds ObjectBounds;

	public GameObject TargetObject;

	public LayoutManager() {}
	/// <summary>
    /// 스캔된 에셋 코드에 적용될 곱하기 pixel size by resolution width 1280 base
    /// </summary>
	public static float GetPixelSizeAdjustment(GameObject go) {
        return UIRoot.GetPixelSizeAdjustment(go);
    }

	/// <summary>
    /// 초기화 함수, camera 변경시 리스케일 스크립트를 실행하도록 한다.
    /// </summary>
	void Awake() {
		// The last LayoutManager to wake becomes Instance.
		Instance = this;
		// -1 marks "not yet computed"; the adjustment is computed once and reused until
		// CalculPixelAdjustment is called again.
		if (pixelSizeAdjustment.Equals(-1f)) {
			LayoutManager.CalculPixelAdjustment();
		}
		this.ObjectBounds = this.GetBoundsFromGameObject(TargetObject);
	}

	#region --- public

	/// <summary> .
	/// UISprite 형 객체가 가로형으로 변할때 사용한다.
	/// 
	/// 이미지는 pixel 1280 x 720(비율16:9)이 기준이다.
	/// 
	/// 
	/// 참고 : 
	/// 갤러시S5			1080 x 1920 (1K 미만만)
	/// LG G3				1440 x 2560
	/// LG G4				1440 x 2560
	/// big released tablet 1536 x 2048
	/// 갤러시 노트4		1440 x 2560
	/// 갤럭시5 10인치		1600 x 2560
	/// 갤럭시5 8인치		1200 x 1920
	/// 갤럭시5 7인치		1200 x 1920 / 1280 x 1836 (비율이 약간 다르다),  이거 만으로도 1K이상을 다소 커버할 수 있다.(비율이 약간 다름을 보정만 하면 된다.)
	/// 갤럭시 폴더블		 720 x 1280(압축) / 1536 x 2152(펼침), 이건 2K 거의 난 있었가 3K가 필요한수준
	/// 
	/// 결국 1280 x 720에서 스케일 Up하면 1080 x 1920 이상 까지는 커버하고, 
	/// LG G시리즈 커버과 폴더블폰을 제외하고는 안티 에이리언싱 방식의 수정도 불필요.
	/// 
	/// 1500, 2048 부근에서 1K 정도의 추가 need 다. 1280 + 1024.
	/// 
	/// 갤럭시 9 (600x1024) , 
	/// 갤럭시 7 (800x1280)
	/// 갤럭시 3 (1280x800)
	/// 갤럭시 4 (2560x1600)
	/// </summary>
	public static void CalculPixelAdjustment() {
		pixelSizeAdjustment = LayoutManager.GetPixelSizeAdjustment(UICamera.mainCamera.gameObject);		
		// E.g. a 2560 x 1440 screen with an adjustment of 0.5 gives a UI size of 1280 x 720.
		uiScreenW = Mathf.CeilToInt(Screen.width * LayoutManager.pixelSizeAdjustment);
		uiScreenH = Mathf.CeilToInt(Screen.height * LayoutManager.pixelSizeAdjustment);
		
		Debug.Log(string.Format("----------------------- LayoutManager>CalculPixelAdjustment i_uiScreenW:{0}, i_uiScreenH:{1}, screen.width:{2}, screen.height:{3}, f_pixelSizeAdjustment:{4}", uiScreenW, uiScreenH, Screen.width, Screen.height, pixelSizeAdjustment));
	}

    /// <summary>
    /// 에셋 번들 수정된 GameObject에서 쿼드를 형성할 bounds 계산
    /// </summary>
    /// <param name="target">리스케일할 에셋 번들 GameObject</param>
    /// <returns>계산된 bounds</returns>
	public Bounds GetBoundsFromGameObject(GameObject target) {
		Vector3[] corners = GetBoundsPos(target);
		Vector3 topLeft = corners[0];
		Vector3 bottomLeft = corners[1];
		Vector3 topRight = corners[2];
		Vector3 bottomRight = corners[3];
		
		float width = Mathf.Abs(topLeft.x - topRight.x);
		float height = Mathf.Abs(topLeft.y - bottomLeft.y);
		
		// Steps half the height down and half the width right from the top-left corner along world
		// axes.
		Vector3 center = topLeft + (Vector3.down * height * 0.5f) + (Vector3.right * width * 0.5f);
		// Depth is taken from the target's own localScale.z, not from the screen corners.
		Vector3 size = new Vector3(width, height, target.transform.localScale.z);
		
		return new Bounds(center, size);
	}

    /// <summary>
    /// 에셋 번들 수정된 GameObject에서 쿼드 형성할 계산된 bounds
    /// </summary>
    /// <param name="target">리스케일할 에셋 번들 GameObject</param>
    /// <returns>계산된 scale</returns>
	public Vector3 GetBoundsScaleByObj(GameObject target) {
		Vector3[] corners = GetBoundsPos(target);
		// The bottom-left to top-right diagonal spans the full width and height; depth is fixed at
		// 0.1.
		float width = Mathf.Abs(corners[1].x - corners[2].x);
        float height = Mathf.Abs(corners[1].y - corners[2].y);
		
		Vector3 size = new Vector3(width, height, 0.1f);
		
		return size;
	}
	
	/// <summary>
    /// 1280 base factor 로 설정된 기존 에셋의 재배치.
    /// </summary>
    /// <param name="target">재배치 코드에 연관된 Transform</param>
    public static void AdjustReposTransform(Transform target) {
        if (pixelSizeAdjustment.Equals(-1f)) {
            CalculPixelAdjustment();
        }
		// Factor is UI width / 1280, e.g. a UI width of 1440 gives 1.125, so x 100 becomes 112.5;
		// only x is moved.
		float adjustedPixelFactor = Screen.width * LayoutManager.pixelSizeAdjustment / 1280f;
		Vector3 originPos = target.localPosition;
		target.localPosition = new Vector3(originPos.x * adjustedPixelFactor, originPos.y, originPos.z);
    }
    
    /// <summary>
    /// UISprite에 스케일하기
    /// </summary>
    /// <param name="sprite">스케일 적용될 UISprite</param>
	public static void AdjustResizeUISprite(UISprite sprite) {
		if (pixelSizeAdjustment.Equals(-1f)) {
			CalculPixelAdjustment();
		}
        
        // Stretched to the full UI screen size; the sprite's own aspect ratio is not kept.
        sprite.width = uiScreenW;
        sprite.height = uiScreenH;
	}
    
    /// <summary>
    /// UITexture에 스케일하기
    /// </summary>
    /// <param name="texture">스케일 적용될 UITexture</param>
	public static void AdjustResizeUISprite(UITexture texture) {
		if (pixelSizeAdjustment.Equals(-1f)) {
			CalculPixelAdjustment();
		}
        
        texture.width = uiScreenW;
        texture.height = uiScreenH;
	}

    /// <summary>
    /// GameObject에 스케일하기
    /// </summary>
    /// <param name="obj">스케일 적용될 GameObject</param>
	public static void ResizeUIObj(GameObject obj) {
		Vector3 scale = obj.transform.localScale;
		// Multiplies the current x scale, so each call scales again.
		obj.transform.localScale = new Vector3(scale.x * UIRoot.GetPixelSizeAdjustment(obj), scale.y, scale.z);
	}

	#endregion

	#region --- private
    /// <summary>
    /// 스캔된 에셋 코드에 적용될 평면 game 필드를 위한 객체의 맨끝 좌표를 구한다.
    /// </summary>
    /// <param name="target">맨 끝 좌표 계산의 대상 GameObject</param>
    /// <returns>대상 GameObject의 네 모서리 필드 좌표</returns>
	private Vector3[] GetBoundsPos(GameObject target) {
		Vector3[] corners = new Vector3[4];
		// Screen depth of the target, so the corners lie in its plane; order is top-left,
		// bottom-left, top-right, bottom-right.
		float depth = Camera.main.WorldToScreenPoint(target.transform.position).z;
		
		corners[0] = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, depth));
		corners[1] = Camera.main.ScreenToWorldPoint(new Vector3(0, 0,             depth));
		corners[2] = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, depth));
		corners[3] = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0,             depth));

		return corners;
	}
	#endregion
}
