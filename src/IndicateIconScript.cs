/*
 * Keeps one spinning indicator per scene: GetInstance returns it or creates a bare object with the
 * component. DispIndicate shows or hides it and, while shown, a coroutine turns it -45 degrees on
 * Z every 0.15 seconds.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// インジケーターを動かします
/// </summary>
public class IndicateIconScript : MonoBehaviour {
	/// <summary>シングルトン向け静的参照</summary>
	private static IndicateIconScript	p_instance;
	
	/// <summary>インジケーター描画用の調整カメラ</summary>
	public Camera						iconCamera;
	private Vector3						m_RotateVector;
	private bool						m_bDisplayed;
	private float						m_cRotateInterval = 0.15f;
	
	/// <summary>表示されているか</summary>
	public bool IsShowing {
		get { return m_bDisplayed; }
		private set { m_bDisplayed = value; }
	}
	
	/// <summary>
	/// 初期化処理（同一シーン内に複数存在してた場合を考慮している）
	/// </summary>
	void Awake() {
		// The newest instance wins, and the older one's whole GameObject is destroyed.
		if ( p_instance != null ) {
			Destroy( p_instance.gameObject );
		}
		p_instance = this;
		
		// Starts hidden, so the first DispIndicate(true) passes the equality check.
		gameObject.SetActive( false );
		IsShowing = false;
		m_RotateVector = new Vector3( 0, 0, -45 );
	}
	
	/// <summary>
	/// インジケーターを取得します（シーン内に無い場合は生成されます）
	/// </summary>
	public static IndicateIconScript GetInstance() {
		if ( p_instance == null ) {
			GameObject einstance = new GameObject();
			einstance.name = "IndicateIconObj";
			
			p_instance = einstance.AddComponent<IndicateIconScript>();
		}
		return p_instance;
	}
	
	/// <summary>
	/// インジケーターの表示をします
	/// </summary>
	public void DispIndicate( bool abEnable ) {
		// Repeating the current state returns early, so the spin isn't restarted.
		if ( IsShowing == abEnable ) {
			return;
		}
		IsShowing = abEnable;
		
		StopAllCoroutines();
		
		gameObject.SetActive( IsShowing );
		
		if ( IsShowing ) {
			// 表示する場合はカメラを映します
			if ( iconCamera ) {
				iconCamera.Render();
			}
			// Each show restarts from zero, e.g. -135 degrees after 0.45 seconds.
			transform.localRotation = Quaternion.identity;
			StartCoroutine( RotateIndicate() );
		}
	}
	
	/// <summary>
	/// インジケーターを回転させる
	/// </summary>
	IEnumerator RotateIndicate() {
		// Runs until StopAllCoroutines or deactivation ends it.
		while ( true ) {
			yield return new WaitForSeconds( m_cRotateInterval );
			transform.Rotate( m_RotateVector );
		}
	}
}
