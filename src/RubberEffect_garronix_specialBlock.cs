/*
 * Mirrors another rubber effect's deformation onto an overlay mesh and switches the overlay's
 * mesh, materials and textures between special and ice display. It has no nodes of its own: while
 * awake, FixedUpdate copies SourceEffect.CurrentVertices into its working mesh and takes on the
 * source's sleep flag. SameBlockIceDisp decides visibility from the block's item indices. It then
 * picks shield or ice materials and starts a looping gloss pulse.
 */
using UnityEngine;

public class RubberEffect_garronix_specialBlock : RubberEffect_garronix
{
    public RubberEffect_garronix SourceEffect;
    public Material[] NormalMaterials;
    public Material[] IceMaterials;
    /// <summary>
    /// Sets up only the mesh copy. There is no init guard or depth measurement, and the empty node
    /// array makes inherited node loops do nothing.
    /// </summary>
    protected override void SetInit()
    {
        MeshFilterComponent = (MeshFilter)GetComponent(typeof(MeshFilter));
        MeshRendererComponent = GetComponent<MeshRenderer>();
        OriginalSharedMesh = MeshFilterComponent.sharedMesh;
        SourceMesh = OriginalSharedMesh;
        InstancedMesh = Instantiate(MeshFilterComponent.sharedMesh) as Mesh;
        WorkingMesh = InstancedMesh;
        MeshFilterComponent.sharedMesh = WorkingMesh;

        ActiveNodes = new RubberNode[ 0 ];
    }

    public override void WakeUp()
    {
        IsNodesSleeping = false;
    }

    protected override void FixedUpdate()
    {
        if (ForceSleep) {
            return;
        }
        if( transform.position != LastPosition || transform.rotation != LastRotation ) {
            WakeUp();
        }
        if(!IsNodesSleeping) {
            WorkingMesh.vertices = SourceEffect.CurrentVertices;
            // The overlay goes to sleep exactly when its source does.
            IsNodesSleeping = SourceEffect.IsNodesSleeping;
        }
    }

    public override void SameBlockIceDisp(bool isOn, bool isSpecial = false, BlockInfo blockInfo = null)
    {
        // Example: isOn and isSpecial with its own item None but a combined partner holding an
        // item makes it visible. When off, only its own item counts.
        bool isVisible = false;
        if(isOn) {
            isVisible = isSpecial && (
                !blockInfo.e_itemIndex.Equals( SpecialItemType.None ) ||
                !blockInfo.combineOtherBlock.Info.e_itemIndex.Equals( SpecialItemType.None )
            );
        }
        else {
            isVisible = !blockInfo.e_itemIndex.Equals( SpecialItemType.None );
        }
        gameObject.SetActive(isVisible);
        if (!isVisible) {
            return;
        }

        // Stops any earlier gloss pulse before a new one is started below.
        LeanTween.cancel(gameObject);
        if(isOn) {
            if (SpecialMesh == null) {
                // On the first special call, the filter is given the shared shield mesh, and an
                // editable copy is made from it.
                MeshFilterComponent.mesh = BlockManager.Instance.ShieldMesh;
                SpecialMesh = Instantiate(MeshFilterComponent.sharedMesh) as Mesh;
            }
            if (SpecialSourceMesh == null) {
                SpecialSourceMesh = MeshFilterComponent.sharedMesh;
            }
            SourceMesh = SpecialSourceMesh;
            WorkingMesh = SpecialMesh;

            // Reading renderer.materials after assigning them returns per-renderer instances, so
            // the texture and gloss changes do not alter the NormalMaterials assets.
            gameObject.GetComponent<Renderer>().materials = NormalMaterials;
            Material[] _materials = gameObject.GetComponent<Renderer>().materials;
            BlockInfo _otherBlock = blockInfo.combineOtherBlock.Info;
            bool _hasOther = !_otherBlock.e_itemIndex.Equals( SpecialItemType.None );
            // Slot 0 shows the partner block's disturb texture and slot 1 the block's own. Each
            // slot falls back to the shield texture when it has no item.
            _materials[ 0 ].SetTexture("_MainTex", _hasOther ? BlockManager.Instance.DisturbTextures[ (int)_otherBlock.e_itemIndex ] : BlockManager.Instance.ShieldTexture);
            bool _hasNow = !blockInfo.e_itemIndex.Equals( SpecialItemType.None );
            _materials[1].SetTexture("_MainTex", (_hasNow ? BlockManager.Instance.DisturbTextures[ (int)blockInfo.e_itemIndex ] : BlockManager.Instance.ShieldTexture));

            // Gloss ping-pongs between 0.35 and 0.8 every 0.4 s, but only on slots that show an
            // item.
            LeanTween.value( gameObject, 0.35f, 0.8f, 0.4f ).setLoopPingPong().setOnUpdate( ( float value ) => {
                if(_hasOther) {
                    _materials[0].SetFloat("_Glossiness", value);
                }
                if(_hasNow) {
                    _materials[1].SetFloat("_Glossiness", value);
                }
            } );
        }
        else {
            SourceMesh = OriginalSharedMesh;
            WorkingMesh = InstancedMesh;
            gameObject.GetComponent<Renderer>().materials = IceMaterials;
            // The first material instance gets the buckler texture for the block's item.
            Material _materialNow = gameObject.GetComponent<Renderer>().material;
            _materialNow.SetTexture( "_MainTex", BlockManager.Instance.BucklerTextures[ (int)blockInfo.e_itemIndex ] );

            LeanTween.value( gameObject, 0.35f, 0.8f, 0.4f ).setLoopPingPong().setOnUpdate( ( float value ) => {
                _materialNow.SetFloat( "_Glossiness", value );
            } );
        }

        ResetToOriginVertex();
        MeshFilterComponent.sharedMesh = WorkingMesh;
    }

    /// <summary>
    /// There are no nodes to reset here, so only the source vertices are copied back into the
    /// working mesh.
    /// </summary>
    public override void ResetToOriginVertex()
    {
        if (SourceMesh != null)
            CurrentVertices = SourceMesh.vertices;
        WorkingMesh.vertices = CurrentVertices;
    }
}
