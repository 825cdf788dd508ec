/*
 * Describes one enemy as a ScriptableObject asset: combat stats, starting placement, visual part
 * prefabs with their scales, and an array of stage variations, each carrying timings, a transition
 * clip and camera/light settings. Asset references are stored twice, as an object field and a
 * hidden string id, and each public property passes both to AssetId.Resolve to get the asset. The
 * fight style follows the same pattern. The camera config and soundtrack are plain references
 * returned as they are.
 */
using UnityEngine;
using System;

public class EnemyData : ScriptableObject {

    [Serializable]
    public class EnemyStatsData
    {
        public float Score;

        [TextId]
        public string NameTextId;

        /// <summary>
        /// Defaults for a newly created asset; values set in the inspector replace them.
        /// </summary>
        public float HitPoints = 1000.00f;
        public float AttackPowerWeak = 100.00f;
        public float AttackPowerStrong = 200.00f;
        public float StaminaDrainWeak = 10.00f;
        public float StaminaDrainStrong = 20.00f;
        /// <summary>
        /// Default text kept until a rank is entered in the asset.
        /// </summary>
        public string EnemyRank = "Set Rank";
    }

    [Serializable]
    public class EnemyTransformData
    {
        /// <summary>
        /// Default placement is three units along Z, turned 180 degrees about the Y axis.
        /// </summary>
        public Vector3 Position = new Vector3(0f, 0f, 3f);
        public Vector3 EulerAngles = new Vector3(0f, 180f, 0f);
    }

    [Serializable]
    public class EnemyVisualData
    {
        /// <summary>
        /// Each visual part pairs an object field with a hidden id string. Read parts through their
        /// properties rather than the raw fields, since the properties hand both values to
        /// AssetId.Resolve.
        /// </summary>
        [LateAttribute]
        public GameObject _enemyBody;
        [HideInInspector]
        public string _enemyBodyId;
        [LateAttribute]
        public GameObject _enemyHelmet;
        [HideInInspector]
        public string _enemyHelmetId;
        public GameObject EnemyBody
        {
            get { return AssetId.Resolve<GameObject>(_enemyBody, _enemyBodyId); }
        }
        public GameObject EnemyHelmet {
            get { return AssetId.Resolve<GameObject>(_enemyHelmet, _enemyHelmetId); }
        }
        [LateAttribute]
        public GameObject _enemyLeftHand;
        [HideInInspector]
        public string _enemyLeftHandId;
        [LateAttribute]
        public GameObject _enemyRightHand;
        [HideInInspector]
        public string _enemyRightHandId;
        public GameObject EnemyLeftHand {
            get { return AssetId.Resolve<GameObject>(_enemyLeftHand, _enemyLeftHandId); }
        }
        public GameObject EnemyRightHand {
            get { return AssetId.Resolve<GameObject>(_enemyRightHand, _enemyRightHandId); }
        }

        [LateAttribute]
        public GameObject _enemyLeftBlobShadow;
        [HideInInspector]
        public string _enemyLeftBlobShadowId;
        [LateAttribute]
        public GameObject _enemyRightBlobShadow;
        [HideInInspector]
        public string _enemyRightBlobShadowId;

        public GameObject EnemyLeftBlobShadow {
            get { return AssetId.Resolve<GameObject>(_enemyLeftBlobShadow, _enemyLeftBlobShadowId); }
        }
        public GameObject EnemyRightBlobShadow {
            get { return AssetId.Resolve<GameObject>(_enemyRightBlobShadow, _enemyRightBlobShadowId); }
        }

        /// <summary>
        /// One scale vector per resolved part above, each defaulting to (1, 1, 1).
        /// </summary>
        public Vector3 BodyScale = new Vector3(1f, 1f, 1f);
        public Vector3 HelmetScale = new Vector3(1f, 1f, 1f);
        public Vector3 LeftHandScale = new Vector3(1f, 1f, 1f);
        public Vector3 RightHandScale = new Vector3(1f, 1f, 1f);

        public Vector3 LeftBlobShadowScale = new Vector3(1f, 1f, 1f);
        public Vector3 RightBlobShadowScale = new Vector3(1f, 1f, 1f);
    }

    [Serializable]
    public class EnemyStageVariationData
    {
        [LateAttribute]
        public EnemyStageData _enemyStageData;
        [HideInInspector]
        public string _enemyStageDataId;
        public EnemyStageData EnemyStage
        {
            get { return AssetId.Resolve<EnemyStageData>(_enemyStageData, _enemyStageDataId); }
        }

        public float HitPointsLostPercentage;
        public float Difficulty;

        public float IdleStateTime;

        /// <summary>
        /// Vulnerability durations are kept per stage variation, one for each outcome named in the
        /// field.
        /// </summary>
        public float VulnerableNotPerfectTime;
        public float VulnerablePerfectTime;
        public float VulnerableParryTime;
        public float VulnerableSpecialAttackDamageTime;
        public float VulnerableSpecialAttackStunTime;
        public float VulnerableSpecialAttackStunAndDamageTime;

        [LateAttribute]
        public AnimationClip _animStageTransition;
        [HideInInspector]
        public string _animStageTransitionId;
        public AnimationClip AnimStageTransition {
            get { return AssetId.Resolve<AnimationClip>(_animStageTransition, _animStageTransitionId); }
        }
        /// <summary>
        /// Set independently of AnimStageTransition; nothing here ties it to the clip's length.
        /// </summary>
        public float AnimStageTransitionTime;

        /// <summary>
        /// A direct reference, not resolved through an id like the clip above.
        /// </summary>
        public EnemyCameraAndLightData CameraAndLight;
    }

    public EnemyStatsData EnemyStats;
    public EnemyTransformData EnemyTransform;
    public EnemyVisualData EnemyVisual;

    public EnemyStageVariationData[] EnemyStageVariation;

    public CombatCameraConfig _cameraConfig;
    /// <summary>
    /// Returned as stored, with no id fallback, unlike EnemyFightStyle.
    /// </summary>
    public CombatCameraConfig CameraConfig
    {
        get { return _cameraConfig; }
    }
    
    [LateAttribute]
    public EnemyFightStyleData _enemyFightStyle;
    [UnityEngine.HideInInspector]
    public string _enemyFightStyleId;
    public EnemyFightStyleData EnemyFightStyle {
        get { return AssetId.Resolve<EnemyFightStyleData>(_enemyFightStyle, _enemyFightStyleId); }
    }
    public BGMData _soundTrack;
    /// <summary>
    /// Also a plain reference with no id resolution.
    /// </summary>
    public BGMData SoundTrack
    {
        get { return _soundTrack; }
    }
}
