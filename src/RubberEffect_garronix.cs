/*
 * Gives a mesh a jelly-like wobble with one spring node per vertex, simulated in world space and
 * written back into a per-instance mesh copy. Awake builds that copy and the node array. While the
 * simulation is awake, each FixedUpdate moves every awake node toward its vertex's current world
 * position. Each vertex is then blended toward its node by a factor that grows with its depth
 * behind the front plane along BlockTouchTransform's forward axis. When every node sleeps and the
 * transform has stopped, the whole effect sleeps until it moves again or AddTransfer is called.
 * SameBlockIceDisp switches between the original mesh and nodes and a second, special set.
 */
using UnityEngine;

public class RubberEffect_garronix : MonoBehaviour
{
    /// <summary>
    /// Tuning presets applied by checkPreset. None leaves the inspector values as they are.
    /// </summary>
    public enum RubberPreset
    {
        None,
        Stiff,
        Elastic,
        Rubber,
        Soft,
    }
    public RubberPreset Preset;
    /// <summary>
    /// While true, FixedUpdate does nothing. Set it through SetForceSleep so the vertices are also
    /// snapped back.
    /// </summary>
    public bool ForceSleep = false;
    [HideInInspector]
    public Vector3[] CurrentVertices;
    [HideInInspector]
    public Transform BlockTouchTransform;

    protected bool isInitialized;
    /// <summary>
    /// World-space depth of the renderer bounds. HalfDepth is half of it rounded to two decimals.
    /// </summary>
    protected float ObjectDepth;
    protected float HalfDepth;
    protected Mesh WorkingMesh;
    /// <summary>
    /// Undeformed vertices are read from SourceMesh each step, and the results are written into
    /// WorkingMesh.
    /// </summary>
    protected Mesh SourceMesh;
    protected Mesh OriginalSharedMesh;
    protected Mesh SpecialSourceMesh;
    protected Mesh InstancedMesh;
    protected Mesh SpecialMesh;
    protected MeshFilter MeshFilterComponent;
    protected RubberNode[] OriginalNodes;
    protected RubberNode[] SpecialNodes;
    protected RubberNode[] ActiveNodes;
    protected MeshRenderer MeshRendererComponent;
    /// <summary>
    /// Last recorded pose, compared each step to detect movement.
    /// </summary>
    protected Vector3 LastPosition;
    protected Quaternion LastRotation;
    public float Elasticity = 1f;
    public float Damping = 0.7f;
    public float Stiffness = 1f;
    public float Drag = 0.2f;
    public float MaxStretch = 1.2f;
    public bool IsNodesSleeping = true;
    public bool IsInitialized
    {
        get
        {
            return isInitialized;
        }
    }
    public Mesh DeformedMesh
    {
        get
        {
            return WorkingMesh;
        }
    }

    #region initialize
    void Awake()
    {
        SetInit();
    }

    void Start()
    {
        if (BlockTouchTransform == null)
        {
            BlockTouchTransform = BlockTouchControl.Instance.BlockPivot;
        }
    }

    /// <summary>
    /// The isInitialized guard makes repeat calls do nothing. The random bump of up to 0.05 on
    /// Elasticity makes otherwise identical blocks wobble slightly differently.
    /// </summary>
    protected virtual void SetInit()
    {
        if (isInitialized)
        {
            return;
        }
        isInitialized = true;
        Elasticity += UnityEngine.Random.Range(0f, 0.05f);
        MeshFilterComponent = (MeshFilter)GetComponent(typeof(MeshFilter));
        OriginalSharedMesh = MeshFilterComponent.sharedMesh;
        SourceMesh = OriginalSharedMesh;
        // Writing into an instantiated copy keeps vertex edits off the shared mesh asset, which
        // other objects may use.
        InstancedMesh = Instantiate(MeshFilterComponent.sharedMesh) as Mesh;
        WorkingMesh = InstancedMesh;
        MeshFilterComponent.sharedMesh = WorkingMesh;
        MeshRendererComponent = GetComponent<MeshRenderer>();
        // Example: bounds depth 1.237 gives HalfDepth Round(61.85)/100 = 0.62.
        ObjectDepth = transform.root.TransformVector(MeshRendererComponent.bounds.size).z;
        HalfDepth = Mathf.Round(ObjectDepth * 0.5f * 100f) / 100f;
        IsNodesSleeping = true;
        int _len = WorkingMesh.vertices.Length;
        OriginalNodes = new RubberNode[_len];
        for (int i = 0; i < _len; i++)
        {
            // The constructor's parameters are mass, spring and damping, so Stiffness becomes each
            // node's Mass and Drag its Spring.
            OriginalNodes[i] = new RubberNode(transform.TransformPoint(WorkingMesh.vertices[i]), Stiffness, Drag, Damping);
            OriginalNodes[i].Index = i;
        }
        ActiveNodes = OriginalNodes;
    }
    #endregion

    public virtual void WakeUp()
    {
        for( int i = 0; i < ActiveNodes.Length; ++i ) {
            ActiveNodes[ i ].IsSleeping = false;
        }

        IsNodesSleeping = false;
    }

    protected virtual void FixedUpdate()
    {
        if (ForceSleep)
        {
            return;
        }
        // Any change of position or rotation since the last recorded pose wakes every node.
        if (transform.position != LastPosition || transform.rotation != LastRotation)
        {
            WakeUp();
        }
        if (!IsNodesSleeping)
        {
            // Each step starts from the undeformed source vertices, so the deformation does not
            // build up in the mesh. Only the nodes carry state between steps.
            CurrentVertices = SourceMesh.vertices;
            int _lenCnt = 0;
            float _tempLen = 0f;
            Vector3 _Limit = BlockTouchTransform.forward;
            // This point lies HalfDepth along forward from the pivot, on the front plane that the
            // depth is measured from.
            Vector3 _limitVec = transform.position + _Limit * HalfDepth;
            for (int _i = 0; _i < ActiveNodes.Length; ++_i)
            {
                // Vertices of sleeping nodes keep their source values. Counting those nodes tells
                // the code below when all of them are asleep.
                if( ActiveNodes[ _i ].IsSleeping ) {
                    ++_lenCnt;
                    continue;
                }
                Vector3 localPos = transform.TransformPoint(CurrentVertices[ _i ]);
                // Adding the projection moves the vertex onto the front plane, so the z difference
                // is its depth behind that plane. Example: forward (0,0,1), pivot z 0, HalfDepth
                // 0.5, ObjectDepth 1 and vertex z -0.5 give depth 1 and a factor of 1 times
                // Elasticity. A vertex at z 0.5 gets 0 and stays rigid.
                Vector3 _pos = Vector3.Project(_limitVec - localPos, _Limit);
                _tempLen = (localPos + _pos).z;
                ActiveNodes[ _i ].LerpFactor = Mathf.Min(1.2f, (_tempLen - localPos.z) / ObjectDepth) * Elasticity;
                // The node chases the vertex's current world position. Its lagging position is
                // then converted back to local space and blended in.
                ActiveNodes[ _i ].update(localPos);
                localPos = transform.InverseTransformPoint(ActiveNodes[ _i ].Position);
                CurrentVertices[ ActiveNodes[ _i ].Index ] = Vector3.Lerp(CurrentVertices[ ActiveNodes[ _i ].Index ], localPos, ActiveNodes[ _i ].LerpFactor);
            }

            WorkingMesh.vertices = CurrentVertices;

            // The effect sleeps only when the pose is unchanged and every node sleeps. Otherwise
            // the pose is recorded for the next comparison.
            if (transform.position == LastPosition && transform.rotation == LastRotation && _lenCnt == ActiveNodes.Length)
            {
                IsNodesSleeping = true;
            }
            else
            {
                LastPosition = transform.position;
                LastRotation = transform.rotation;
            }
        }
    }

    /// <summary>
    /// Does nothing if the value is unchanged. Entering sleep snaps the nodes and mesh back to the
    /// source shape.
    /// </summary>
    public void SetForceSleep(bool sleep)
    {
        if (ForceSleep.Equals(sleep))
        {
            return;
        }
        ForceSleep = sleep;
        if (ForceSleep)
        {
            ResetToOriginVertex();
        }
    }

    /// <summary>
    /// Applies the chosen preset, then keeps Stiffness and Drag non-negative and Elasticity between
    /// 0 and 1.
    /// </summary>
    protected void checkPreset()
    {
        switch (Preset)
        {
            case RubberPreset.Elastic:
                Stiffness = 8f;
                Drag = 0.5f;
                Damping = 0.9f;
                Elasticity = 0.5f;
                break;
            case RubberPreset.Rubber:
                Stiffness = 1f;
                Drag = 0.95f;
                Damping = 0.95f;
                Elasticity = 1f;
                break;
            case RubberPreset.Stiff:
                Stiffness = 2f;
                Drag = 0.5f;
                Damping = 0.85f;
                Elasticity = 1f;
                break;
            case RubberPreset.Soft:
                Stiffness = 0.9f;
                Drag = 0.3f;
                Damping = 0.25f;
                Elasticity = 1f;
                break;
        }
        Stiffness = Mathf.Max(Stiffness, 0f);
        Drag = Mathf.Max(Drag, 0f);
        Elasticity = Mathf.Clamp(Elasticity, 0f, 1f);
    }

    /// <summary>
    /// With isOn and isSpecial, builds a special mesh copy and node set on first use from whatever
    /// mesh the filter holds, then switches to them and resets. With isOn alone, only the filter is
    /// reassigned to the current WorkingMesh. Off restores the original mesh, copy and nodes.
    /// </summary>
    public virtual void SameBlockIceDisp(bool isOn, bool isSpecial = false, BlockInfo blockInfo = null)
    {
        if (isOn)
        {
            if (isSpecial)
            {
                if (SpecialMesh == null)
                {
                    SpecialMesh = Instantiate(MeshFilterComponent.sharedMesh) as Mesh;
                }
                if (SpecialSourceMesh == null)
                {
                    SpecialSourceMesh = MeshFilterComponent.sharedMesh;
                }
                SourceMesh = SpecialSourceMesh;
                WorkingMesh = SpecialMesh;
                if (SpecialNodes == null)
                {
                    int _len = WorkingMesh.vertices.Length;
                    SpecialNodes = new RubberNode[_len];
                    for(int i = 0; i < _len; ++i) {
                        SpecialNodes[ i ] = new RubberNode(
                            transform.TransformPoint( WorkingMesh.vertices[ i ] ),
                            Stiffness,
                            Drag,
                            Damping
                        );
                        SpecialNodes[ i ].Index = i;
                    }
                }
                ActiveNodes = SpecialNodes;
                ResetToOriginVertex();
            }
        }
        else
        {
            SourceMesh = OriginalSharedMesh;
            WorkingMesh = InstancedMesh;
            ActiveNodes = OriginalNodes;
        }
        MeshFilterComponent.sharedMesh = WorkingMesh;
    }
    
    /// <summary>
    /// Displacing every node while its vertex stays put makes the springs pull back, giving a jolt.
    /// </summary>
    public void AddTransfer(Vector3 offset)
    {
        if (IsNodesSleeping)
        {
            WakeUp();
        }
        for (int _j = 0; _j < ActiveNodes.Length; ++_j)
        {
            ActiveNodes[ _j ].Position += offset;
        }
    }

    /// <summary>
    /// Clears all velocity and places each node on its vertex's world position. Nodes are built
    /// with Index equal to their slot, so indexing by position matches the Index-based variant
    /// below.
    /// </summary>
    public virtual void ResetToOriginVertex()
    {
        if(SourceMesh!=null)
            CurrentVertices = SourceMesh.vertices;
        for (int _i = 0; _i < ActiveNodes.Length; ++_i)
        {
            ActiveNodes[ _i ].Velocity = Vector3.zero;
            ActiveNodes[ _i ].Position = transform.TransformPoint(CurrentVertices[ _i ]);
        }
        WorkingMesh.vertices = CurrentVertices;
    }

    /// <summary>
    /// Same reset, but nodes start displaced by offset, so the next steps spring them back onto the
    /// mesh.
    /// </summary>
    public void ResetToOriginVertexAddPos(Vector3 offset)
    {
        if (SourceMesh != null)
            CurrentVertices = SourceMesh.vertices;
        for (int _i = 0; _i < ActiveNodes.Length; ++_i)
        {
            ActiveNodes[ _i ].Velocity = Vector3.zero;
            ActiveNodes[ _i ].Position = transform.TransformPoint(CurrentVertices[ ActiveNodes[ _i ].Index ]) + offset;
        }
        WorkingMesh.vertices = CurrentVertices;
    }

    public void AssignBlockTouchTran(Transform blockTouch)
    {
        BlockTouchTransform = blockTouch;
    }

    /// <summary>
    /// One spring particle per vertex, stepped once per FixedUpdate with a damped explicit update.
    /// </summary>
    internal protected class RubberNode
    {
        private const float SleepThreshold = 1.0000001e-06f;
        public int Index;
        public float Mass;
        public float Spring;
        public float Damping;
        public float LerpFactor;
        public Vector3 Position;
        public Vector3 RestPosition;
        public Vector3 Force;
        public Vector3 Acceleration;
        public Vector3 Velocity = new Vector3();
        bool isSleeping;

        public RubberNode(Vector3 position, float mass, float spring, float damping)
        {
            Mass = mass;
            Spring = spring;
            Damping = damping;
            LerpFactor = 1;
            Position = RestPosition = position;
            IsSleeping = false;
        }

        public bool IsSleeping 
        {
            get {
                return isSleeping;
            }
            set {
                isSleeping = value;
            }
        }

        /// <summary>
        /// Example in one dimension: Spring 0.2, Mass 1, Damping 0.7, Position 0, target 1 and
        /// Velocity 0 give Force 0.2, Acceleration 0.2, Velocity 0.14 and Position 0.14. The node
        /// snaps to the target and sleeps once velocity, force and acceleration together fall below
        /// about 1e-6 squared magnitude.
        /// </summary>
        public void update(Vector3 target)
        {
            if (isSleeping == true)
            {
                return;
            }
            Force = (target - Position) * Spring;
            Acceleration = Force / Mass;
            Velocity = (Velocity + Acceleration) * Damping;
            Position += Velocity;
            if ((Velocity + Force + Acceleration).sqrMagnitude < SleepThreshold)
            {
                Position = target;
                isSleeping = true;
            }
        }
    }
}
