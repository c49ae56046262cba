/*
 * Sets up a versus-mode block: SetBlock takes its size from VSBlockManager and finds the child
 * "Block" parts, and the set animation grows, spins and lifts the block into place.
 */
using UnityEngine;

// 하나의 Block (클래스 활용) Sample
public class VSBlock : Block
{
    public override void SetBlock( BlockInfo blockInfo )
    {
		Mode           = Block.GameMode.Versus      ;
		SelfBlock      = this                       ;
		UnitSize       = VSBlockManager.Instance.BlockSize ;
		BaseScale      = UnitSize * 0.97f ;
		RotationAngles = Vector3.zero             ;

		BlockTransform = this.transform.Find ( "Block" )         ;
		RubberEffect   = BlockTransform.GetComponent<RubberEffect_garronix>() ;
		BlockRenderer  = BlockTransform.GetComponent<Renderer>() ;

		ResetProp() ;
    }
	override public void StartFaceAni ( bool isFlush = false )
	{

	}
	override protected void OnUpdateSetBlockHandler ( float _rate )
	{
		// At rate 0 the scale is 0.1 of BaseScale with a -500° tilt and no offset. At 0.5 the
		// scale is 0.55 with a -250° tilt, pushed back 4 UnitSize. At 1 the block is full size,
		// level and at its initial position.
		this.transform.localScale = Vector3.one * BaseScale *( _rate * 0.9f + 0.1f ) ;
		this.transform.localRotation = Quaternion.Euler ( new Vector3 ( (1 - _rate ) * -500 ,0,0) ) ;
		this.transform.localPosition = Info.v3_initPos + Vector3.back * UnitSize * 8 * ( _rate < 0.5f ? _rate : -(_rate * 1) + 1 );
	}
}
