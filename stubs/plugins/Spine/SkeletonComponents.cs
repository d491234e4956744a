// Stand-in for the Spine runtime's Unity side: the skeleton assets (SkeletonDataAsset, atlas assets) and the
// components that hold a skeleton (SkeletonGraphic for UI, SkeletonMecanim driven by an Animator). Nothing is
// drawn; a component with no skeleton data gets a blank placeholder asset.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>Marks a string field as the name of an animation of the skeleton in dataField.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : PropertyAttribute
    {
        public string startsWith;
        public string dataField;
        public SpineAnimation(string startsWith = "", string dataField = "")
        {
            this.startsWith = startsWith;
            this.dataField = dataField;
        }
    }

    public abstract class AtlasAssetBase : ScriptableObject
    {
        public abstract Material PrimaryMaterial { get; }
        public abstract void Clear();
    }

    public class SpineAtlasAsset : AtlasAssetBase
    {
        public Material[] materials;

        public override Material PrimaryMaterial { get { return materials != null && materials.Length > 0 ? materials[0] : null; } }
        /// <summary>The atlas text is never read (nothing is drawn), so there is nothing to drop.</summary>
        public override void Clear() { }

        /// <summary>An atlas asset made at run time: one material per page texture, copied from the given material.</summary>
        public static SpineAtlasAsset CreateRuntimeInstance(TextAsset atlasText, Texture2D[] textures, Material materialPropertySource, bool initialize)
        {
            var atlas = CreateInstance<SpineAtlasAsset>();
            atlas.name = atlasText != null ? atlasText.name : "runtime atlas";
            int count = textures != null ? textures.Length : 0;
            atlas.materials = new Material[count];
            for (int i = 0; i < count; i++)
            {
                Material m = materialPropertySource != null ? new Material(materialPropertySource) : new Material(Shader.Find("Spine/Skeleton"));
                m.mainTexture = textures[i];
                atlas.materials[i] = m;
            }
            return atlas;
        }
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAssetBase[] atlasAssets = new AtlasAssetBase[0];
        public float scale = 0.01f;
        SkeletonData m_Data;

        /// <summary>Drops the loaded skeleton data, so components made or initialized later read it again.</summary>
        public void Clear() { m_Data = null; }

        /// <summary>The skeleton data: a blank skeleton (no slots; every animation one placeholder length).</summary>
        internal SkeletonData GetSkeletonData()
        {
            if (m_Data == null) m_Data = new SkeletonData { Name = name };
            return m_Data;
        }

        internal static SkeletonDataAsset Placeholder(string name)
        {
            var asset = CreateInstance<SkeletonDataAsset>();
            asset.name = name + "_SkeletonData";
            asset.atlasAssets = new AtlasAssetBase[] { SpineAtlasAsset.CreateRuntimeInstance(null, new[] { new Texture2D(4, 4) { name = name } }, null, true) };
            return asset;
        }
    }

    /// <summary>What the skeleton components share: the data asset and a skeleton made from it.</summary>
    public abstract class SkeletonComponentBase : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        Skeleton m_Skeleton;

        public SkeletonDataAsset SkeletonDataAsset
        {
            get
            {
                if (skeletonDataAsset == null) skeletonDataAsset = SkeletonDataAsset.Placeholder(name);
                return skeletonDataAsset;
            }
            set { skeletonDataAsset = value; }
        }

        public Skeleton Skeleton { get { Initialize(false); return m_Skeleton; } }
        public Skeleton skeleton { get { return Skeleton; } }

        /// <summary>Builds the skeleton (and animation state) from the data asset; overwrite builds them anew.</summary>
        public void Initialize(bool overwrite)
        {
            if (m_Skeleton != null && !overwrite) return;
            SkeletonData data = SkeletonDataAsset.GetSkeletonData();
            m_Skeleton = new Skeleton(data);
            OnInitialized(data);
        }

        protected virtual void OnInitialized(SkeletonData data) { }
    }

    /// <summary>A skeleton in the UI, animated by its AnimationState each frame.</summary>
    public class SkeletonGraphic : SkeletonComponentBase
    {
        [SerializeField] Color m_Color = Color.white;
        AnimationState m_State;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Texture OverrideTexture { get; set; }
        public AnimationState AnimationState { get { Initialize(false); return m_State; } }

        protected override void OnInitialized(SkeletonData data) { m_State = new AnimationState(data); }

        /// <summary>The frame's update: advances the animations by Time.deltaTime.</summary>
        public void Update()
        {
            if (m_State == null) return;
            m_State.Advance(Time.deltaTime, Time.frameCount);
            Skeleton.Update(Time.deltaTime);
        }

        public void Update(float deltaTime)
        {
            AnimationState.Update(deltaTime);
            Skeleton.Update(deltaTime);
        }
    }

    /// <summary>A skeleton whose pose an Animator drives; here it only holds the skeleton.</summary>
    public class SkeletonMecanim : SkeletonComponentBase
    {
        public void Update()
        {
            Skeleton.Update(Time.deltaTime);
        }
    }
}
