/*
 * Swaps skins on a Spine SkeletonGraphic. RepackSkin either merges the default skin and adornSkin
 * into one repacked skin with a runtime atlas, or applies adornSkin directly. It then restores the
 * slotMap attachments. Awake records the data asset's atlas assets so OnDestroy can put them back.
 */
using JALDATIX.Framework;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine.Unity.AttachmentTools;

/// <summary>
/// 处理spine换肤
/// </summary>
public class SpineGraphic : MonoBehaviour
{
  public SkeletonGraphic m_Graphic;

  // 原材质
  public Material sourceMaterial;

  [Header("Do not assign")]
  public Texture2D runtimeAtlas;

  public Material runtimeMaterial;

  public bool m_IsRepack = true;

  public SpriteAssets m_AvatarAtlas;

  protected AtlasAssetBase[] defaultAtlasAssets;
  protected Spine.Skin adornSkin;
  protected Spine.Skin collectedSkin;
  protected Dictionary<string, string> slotMap = new Dictionary<string, string>();

  protected virtual void Awake()
  {
    defaultAtlasAssets = m_Graphic.SkeletonDataAsset.atlasAssets;

    // When no material is assigned in the inspector, the first atlas asset's primary material
    // becomes the repack source.
    if (sourceMaterial == null)
    {
      sourceMaterial = m_Graphic.SkeletonDataAsset.atlasAssets[0].PrimaryMaterial;
    }
  }

  protected virtual void OnDestroy()
  {
    // 还原SkeletonDataAsset，必须还原。防止被共享
    m_Graphic.SkeletonDataAsset.atlasAssets = defaultAtlasAssets;
    slotMap.Clear();
  }

  public virtual void PlayAnimation(string animationName, bool isLoop = false, string nextAnimation = null, bool isNextLoop = true, float delay = 0)
  {
    if (m_Graphic != null && m_Graphic.AnimationState != null)
    {
      m_Graphic.AnimationState.SetAnimation(0, animationName, isLoop);
      if (!string.IsNullOrEmpty(nextAnimation))
      {
        m_Graphic.AnimationState.AddAnimation(0, nextAnimation, isNextLoop, delay);
      }
    }
  }

  /// <summary>
  /// Without an adornSkin, no skin changes; only the setup pose and slot overrides are reapplied.
  /// </summary>
  protected virtual void RepackSkin()
  {
    var skeleton = m_Graphic.Skeleton;
    if (adornSkin != null)
    {
      if (m_IsRepack)
      {
        // collectedSkin is reused across calls and cleared right after repacking, so each repack
        // starts from just the default skin plus adornSkin.
        collectedSkin = collectedSkin ?? new Spine.Skin("collected skin");
        collectedSkin.Append(skeleton.Data.DefaultSkin);
        collectedSkin.Append(adornSkin);
        var newSkin = collectedSkin.GetRepackedSkin("repacked skin", sourceMaterial, out runtimeMaterial, out runtimeAtlas);
        collectedSkin.Clear(); // performance optimization: only clear the temporary skin.
        skeleton.Skin = newSkin;
        m_Graphic.OverrideTexture = runtimeAtlas;
      }
      else
      {
        skeleton.SetSkin(adornSkin);
      }
    }

    // The setup pose resets attachments, so slotMap entries (slot name to attachment name) must be
    // applied after it or they are lost.
    skeleton.SetSlotsToSetupPose();
    foreach (var pair in slotMap)
    {
      skeleton.SetAttachment(pair.Key, pair.Value);
    }

    // Unity does not update the new texture without this line.
    m_Graphic.Update(0f);
  }

  public void SetSpineColor(Color color)
  {
    m_Graphic.color = color;
  }
}
