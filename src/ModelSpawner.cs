/*
 * Builds a character's visual from prefabs: InitEnemy or InitPlayer copies the prefabs and scales
 * from visual data, then Init spawns the body under this object and attaches head and hand models
 * to named bone nodes found in this object's hierarchy. Each part gets a fixed render queue, with
 * separate sets for player and enemy, so parts draw in a set order. Blob shadows are spawned only
 * when both shadow prefabs exist and are tied to the foot nodes. The remaining getters look up
 * attachment and gore nodes by name, so nodes inside the body model are only found once Init has
 * parented it here.
 */
using UnityEngine;

public class ModelSpawner : MonoBehaviour 
{
	/// <summary>
	/// Init is only called from InitEnemy and InitPlayer, and both overwrite all six prefab fields
	/// first, so inspector values set here are replaced.
	/// </summary>
	public GameObject _modelBody;
	public GameObject _modelHead;
	public GameObject _modelLeftHand;
	public GameObject _modelRightHand;
    public GameObject _modelLeftBlobShadow;
    public GameObject _modelRightBlobShadow;
		
	/// <summary>
	/// Spawned copies; each stays null when its prefab was null.
	/// </summary>
	private GameObject _modelBodyInstance;
	private GameObject _modelHeadInstance;
	private GameObject _modelLeftHandInstance;
	private GameObject _modelRightHandInstance;
    private GameObject _modelLeftBlobShadowInstance;
    private GameObject _modelRightBlobShadowInstance;
    private AnimationUtil _animationUtil;
	
	/// <summary>
	/// Exact child names that GetNode looks for; a model without a node of that name gives null.
	/// </summary>
	private string _headNode = "pos_helmet";
	private string _leftHandNode = "pos_L_hand";
	private string _rightHandNode = "pos_R_hand";
	private string _neckBlood = "pos_bloodGore";
    private string _goreHeadLost = "gore_head_decapt";
    private string _goreHeadLost2 = "gore_head";
    private string _goreHeadBreak = "gore_neck_break";
    private string _leftHandFloorPoint = "pos_L_item";
    private string _rightHandFloorPoint = "pos_R_item";

    /// <summary>
    /// Local scales for the spawned parts; unit scale by default and overwritten by InitEnemy and
    /// InitPlayer.
    /// </summary>
    public Vector3 _bodyScale = new Vector3(1f, 1f, 1f);
    public Vector3 _helmetScale = new Vector3(1f, 1f, 1f);
    public Vector3 _leftHandScale = new Vector3(1f, 1f, 1f);
    public Vector3 _rightHandScale = new Vector3(1f, 1f, 1f);
    public Vector3 _leftBlobShadowScale = new Vector3(1f, 1f, 1f);
    public Vector3 _rightBlobShadowScale = new Vector3(1f, 1f, 1f);

    // Render Queues
    private int _playerHeadRenderQueue = 1100;
    private int _playerBodyRenderQueue = 1101;
    private int _playerRightHandRenderQueue = 1102;
    private int _playerLeftHandRenderQueue = 1103;
    /// <summary>
    /// Every enemy queue (1200 and up) is above every player queue (1100 and up), so with Unity's
    /// lower-first queue order all player parts draw before all enemy parts; within each group the
    /// order differs, player head first but enemy left hand first.
    /// </summary>
    private int _enemyLeftHandRenderQueue = 1200;
    private int _enemyRightHandRenderQueue = 1201;
    private int _enemyBodyRenderQueue = 1202;
    private int _enemyHeadRenderQueue = 1203;


    public GameObject ModelInstance
    {
        get { return _modelBodyInstance; }
    }

    public GameObject ModelHeadInstance
    {
        get { return _modelHeadInstance; }
    }
    public GameObject ModelRightHandInstance
    {
        get { return _modelRightHandInstance; }
    }
    public GameObject ModelLeftHandInstance
    {
        get { return _modelLeftHandInstance; }
    }

    public AnimationUtil GetAnimationUtil()
    {
        return _animationUtil;
    }

    /// <summary>
    /// Reads renderer.materials, which in Unity gives this renderer its own material instances, so
    /// the shared prefab materials keep their queue; the transform must be non-null and carry a
    /// renderer.
    /// </summary>
    private void SetRenderQueue(Transform model, int renderQueue)
    {
        for (int i = 0; i < model.renderer.materials.Length; ++i)
        {
            model.renderer.materials[i].renderQueue = renderQueue;
        }
    }

    /// <summary>
    /// The player flag picks the render-queue set and the EventListener's IsPlayer value; every
    /// part is optional and is skipped when its prefab is null.
    /// </summary>
    private void Init(bool player)
    {
        if (_modelBody != null)
        {
            _modelBodyInstance = Instantiate(_modelBody) as GameObject;
            // The body instance gets an EventListener told whether it belongs to the player or an
            // enemy.
            EventListener eventListener = _modelBodyInstance.AddComponent<EventListener>();
            if (player)
            {
                eventListener.IsPlayer = true;
            }
            else
            {
                eventListener.IsPlayer = false;
            }

            // Zeroed local position and rotation place the body exactly on this object's pivot,
            // with the configured scale.
            _modelBodyInstance.transform.parent = gameObject.transform;
            _modelBodyInstance.transform.localPosition = Vector3.zero;
            _modelBodyInstance.transform.localRotation = Quaternion.identity;
            _modelBodyInstance.transform.localScale = _bodyScale;
            if (player)
            {
                // Only the child named body gets the queue; other renderers under the body keep
                // theirs.
                SetRenderQueue(_modelBodyInstance.transform.Find("body"), _playerBodyRenderQueue);
            }
            else
            {
                SetRenderQueue(_modelBodyInstance.transform.Find("body"), _enemyBodyRenderQueue);
            }
        }
        
		// Head and hands attach to nodes found under this object, which exist only inside the body
		// spawned above, so the body has to come first.
		if (_modelHead != null)
		{
            _modelHeadInstance = Instantiate(_modelHead) as GameObject;
			// Position and rotation are reset after parenting so the part sits exactly on the
			// node.
			_modelHeadInstance.transform.parent = GetNode(_headNode).transform;
			_modelHeadInstance.transform.localPosition = Vector3.zero;
			_modelHeadInstance.transform.localRotation = Quaternion.identity;
            _modelHeadInstance.transform.localScale = _helmetScale;
            if (player)
            {
                SetRenderQueue(_modelHeadInstance.transform, _playerHeadRenderQueue);
            }
            else
            {
                SetRenderQueue(_modelHeadInstance.transform, _enemyHeadRenderQueue);
            }
		}
		
		if (_modelLeftHand != null)
		{
            _modelLeftHandInstance = Instantiate(_modelLeftHand) as GameObject;
			_modelLeftHandInstance.transform.parent = GetNode(_leftHandNode).transform;
			_modelLeftHandInstance.transform.localPosition = Vector3.zero;
			_modelLeftHandInstance.transform.localRotation = Quaternion.identity;
            _modelLeftHandInstance.transform.localScale = _leftHandScale;
            if (player)
            {
                SetRenderQueue(_modelLeftHandInstance.transform, _playerLeftHandRenderQueue);
            }
            else
            {
                SetRenderQueue(_modelLeftHandInstance.transform, _enemyLeftHandRenderQueue);
            }
		}
		
		if (_modelRightHand != null)
		{
            _modelRightHandInstance = Instantiate(_modelRightHand) as GameObject;
			_modelRightHandInstance.transform.parent = GetNode(_rightHandNode).transform;
			_modelRightHandInstance.transform.localPosition = Vector3.zero;
			_modelRightHandInstance.transform.localRotation = Quaternion.identity;
            _modelRightHandInstance.transform.localScale = _rightHandScale;
            if (player)
            {
                SetRenderQueue(_modelRightHandInstance.transform, _playerRightHandRenderQueue);
            }
            else
            {
                SetRenderQueue(_modelRightHandInstance.transform, _enemyRightHandRenderQueue);
            }
		}

        // Both shadow prefabs are required; with only one set, neither is spawned. The shadows are
        // not parented here; BlobShadow.Init gets the foot transform and this object's world
        // height taken at spawn time.
        if (_modelLeftBlobShadow != null && _modelRightBlobShadow != null)
        {
            _modelLeftBlobShadowInstance = Instantiate(_modelLeftBlobShadow) as GameObject;
            _modelLeftBlobShadowInstance.GetComponent<BlobShadow>().Init(GetNode("L_Foot").transform, gameObject.transform.position.y);
            _modelLeftBlobShadowInstance.transform.localScale = _leftBlobShadowScale;

            _modelRightBlobShadowInstance = Instantiate(_modelRightBlobShadow) as GameObject;
            _modelRightBlobShadowInstance.GetComponent<BlobShadow>().Init(GetNode("R_Foot").transform, gameObject.transform.position.y);
            _modelRightBlobShadowInstance.transform.localScale = _rightBlobShadowScale;
        }

        // AnimationUtil is added to the body instance and handed out later through
        // GetAnimationUtil.
        _animationUtil = _modelBodyInstance.AddComponent<AnimationUtil>();
    }

    public void InitEnemy(EnemyData.EnemyVisualData enemyVisualData)
    {
        _modelBody = enemyVisualData.EnemyBody;
        _modelHead = enemyVisualData.EnemyHelmet;
        _modelLeftHand = enemyVisualData.EnemyLeftHand;
        _modelRightHand = enemyVisualData.EnemyRightHand;
        _modelLeftBlobShadow = enemyVisualData.EnemyLeftBlobShadow;
        _modelRightBlobShadow = enemyVisualData.EnemyRightBlobShadow;
        _bodyScale = enemyVisualData.BodyScale;
        _helmetScale = enemyVisualData.HelmetScale;
        _leftHandScale = enemyVisualData.LeftHandScale;
        _rightHandScale = enemyVisualData.RightHandScale;
        _leftBlobShadowScale = enemyVisualData.LeftBlobShadowScale;
        _rightBlobShadowScale = enemyVisualData.RightBlobShadowScale;
        Init(false);
    }

    public void InitPlayer(PlayerConfig.PlayerVisual playerVisualData)
    {
        _modelBody = playerVisualData.ModelBody;
        _modelHead = playerVisualData.ModelHead;
        _modelLeftHand = playerVisualData.ModelLeftHand;
        _modelRightHand = playerVisualData.ModelRightHand;
        _modelLeftBlobShadow = playerVisualData.ModelLeftBlobShadow;
        _modelRightBlobShadow = playerVisualData.ModelRightBlobShadow;

        _bodyScale = playerVisualData.BodyScale;
        _helmetScale = playerVisualData.HeadScale;
        _leftHandScale = playerVisualData.LeftHandScale;
        _rightHandScale = playerVisualData.RightHandScale;
        _leftBlobShadowScale = playerVisualData.LeftBlobShadowScale;
        _rightBlobShadowScale = playerVisualData.RightBlobShadowScale;

        Init(true);
    }

    /// <summary>
    /// Scans the root and all its descendants in hierarchy order and returns the first match,
    /// skipping the root itself even if its name matches; inactive children are not searched
    /// because GetComponentsInChildren is called without includeInactive. Returns null for a null
    /// root or no match.
    /// </summary>
    public GameObject GetNode(string nodeName, GameObject rootNode)
    {
        if (rootNode == null)
            return null;
        
        Transform[] transforms = rootNode.GetComponentsInChildren<Transform>();

	    foreach (Transform transform in transforms)
	    {
		    if (transform.gameObject != rootNode && transform.gameObject.name == nodeName)
		    {
			    return transform.gameObject;
		    }
	    }
	        
		return null;
    }
	
	public GameObject GetNode(string nodeName)
    {	 
		//Search with the specified rootNode
        return GetNode(nodeName, this.gameObject);
    }
	
    public GameObject GetLeftHandNode()
    {
        return GetNode(_leftHandNode);
    }

    /// <summary>
    /// Searches only beneath the left-hand node; if that node is missing, the null root makes the
    /// inner call return null.
    /// </summary>
    public GameObject GetLeftHandNode(string nodeName)
    {
        GameObject node = GetNode(_leftHandNode);
        return GetNode(nodeName, node);
    }

    public GameObject GetRightHandNode()
    {
        return GetNode(_rightHandNode);
    }

    /// <summary>
    /// Same as the left-hand overload, restricted to the right-hand node.
    /// </summary>
    public GameObject GetRightHandNode(string nodeName)
    {
        GameObject node = GetNode(_rightHandNode);
        return GetNode(nodeName, node);
    }

    /// <summary>
    /// Tries the first gore head name, then the second, so a model may use either name; null if
    /// neither exists.
    /// </summary>
    public GameObject GetGoreHeadLostNode()
    {
        GameObject nodeFound = GetNode(_goreHeadLost);

        if (nodeFound == null)
        {
            nodeFound = GetNode(_goreHeadLost2);
        }

        return nodeFound;
    }

    public GameObject GetGoreHeadBreakNode()
    {        
        return GetNode(_goreHeadBreak);
    }

    public GameObject GetNeckBloodNode()
    {
        return GetNode(_neckBlood);
    }

    public GameObject GetLeftHandFloorNode()
    {
        return GetNode(_leftHandFloorPoint);
    }

    public GameObject GetRightHandFloorNode()
    {
        return GetNode(_rightHandFloorPoint);
    }
}
