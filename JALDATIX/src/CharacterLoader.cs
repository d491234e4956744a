/*
 * Holds inspector-set skeleton, atlas, texture, material and hat values; Start and Update are
 * empty, so it does no work.
 */
using UnityEngine;
using Spine.Unity;

using Spine;
using Spine.Unity.AttachmentTools;

public class CharacterLoader : MonoBehaviour
{

	public TextAsset skeletonJson;

	public Material materialPropertySource;

    public TextAsset atlasText;
    public Texture2D[] textures;
    public Material sourceMaterial;

    public string m_HatSlot;
    public Sprite m_Hat;

    void Start()
	{
	}

	void Update()
	{
	}
}
