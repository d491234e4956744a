/*
 * Renders the dress-up avatar as a Spine skeleton and plays its idle, try-on and photo animations.
 * Clothes are swapped at the atlas level: a loaded atlas replaces the skeleton data's atlas and
 * the skeleton is reinitialised. Hair and adornments are swapped per slot: each change builds a
 * slot-to-sprite map in which null means empty the slot. ChangeSlotAttachment applies that map to
 * the runtime adornSkin and records each slot's attachment name in slotMap, so a later removal can
 * find it. Both paths end in RepackSkin.
 */
using System;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using Spine.Unity.AttachmentTools;
using UnityEngine;

public class AvatarGraphic : SpineGraphic
{
    #region 公共变量
    [SpineAnimation(dataField = "skeletonDataAsset")]
    public string m_AnimationStand;

    [SpineAnimation(dataField = "skeletonDataAsset")]
    public string[] m_AnimationAvatars;

    [SpineAnimation(dataField = "skeletonDataAsset")]
    public string[] m_AnimationPhotos;
    #endregion

    #region Functions
    protected override void Awake()
    {
        base.Awake();

        // The avatar is in the idle loop from the moment it is created.
        PlayIdle();
    }

    /// <summary>
    /// 空闲状态
    /// </summary>
    public void PlayIdle()
    {
        PlayAnimation(m_AnimationStand, true);
    }

    /// <summary>
    /// 试穿动画
    /// </summary>
    public void PlayAvatar()
    {
        if(m_AnimationAvatars == null || m_AnimationAvatars.Length == 0)
        {
            return;
        }

        // Random.Range with ints excludes the upper bound, so three animations give index 0, 1 or
        // 2.
        int index = UnityEngine.Random.Range(0, m_AnimationAvatars.Length);
        PlayAnimation(m_AnimationAvatars[index], false, m_AnimationStand);
    }

    /// <summary>
    /// 拍照动画
    /// </summary>
    public void PlayPhoto()
    {
        if (m_AnimationPhotos == null || m_AnimationPhotos.Length == 0)
        {
            return;
        }

        int index = UnityEngine.Random.Range(0, m_AnimationPhotos.Length);
        PlayAnimation(m_AnimationPhotos[index]);

        //强制更新一次，截图上次使用试穿动画
        m_Graphic.Update(1.0f);
    }
    #endregion

    /// <summary>
    /// 更换服装，Avatar
    /// </summary>
    /// <param name="table"></param>
    public void OnClothesChanged(TableAvatar table, Action callback)
    {
        // The atlas arrives asynchronously from the pool under the table's assetName; the callback
        // runs after the clothes are applied.
        Singleton<AvatarPool>.Instance.GetSpineAtlas(table.assetName, (TextAsset atlasText, Texture2D texture) =>
        {
            ChangeClothes(atlasText, texture);
            if (callback != null)
                callback();
        });
    }

    private void ChangeClothes(TextAsset atlasText, Texture2D texture)
    {
        // Returns early if the component was destroyed before the atlas arrived; the caller's
        // callback still runs afterwards.
        if (!this || !gameObject)
            return;

        Texture2D[] array = { texture };
        SpineAtlasAsset atlasAsset = SpineAtlasAsset.CreateRuntimeInstance(atlasText, array, sourceMaterial, true);

        // Clears the old atlas assets and the cached skeleton data before the new runtime atlas is
        // swapped in.
        AtlasAssetBase[] atlasAssets = m_Graphic.SkeletonDataAsset.atlasAssets;
        if (atlasAssets != null)
        {
            for (int i = 0; i < atlasAssets.Length; i++)
            {
                if (atlasAssets[i] != null)
                {
                    atlasAssets[i].Clear();
                }
            }
        }
        m_Graphic.SkeletonDataAsset.Clear();
        m_Graphic.OverrideTexture = texture;
        // The reinitialisation that follows rebuilds the skeleton from the new atlas, and the
        // repack after it has to come later than that rebuild.
        m_Graphic.SkeletonDataAsset.atlasAssets = new AtlasAssetBase[] { atlasAsset };

        //需要重新初始化骨骼
        m_Graphic.Initialize(true);

        //重新打包皮肤
        RepackSkin();
    }


    /// <summary>
    /// 更换配饰，Slot
    /// </summary>
    /// <param name="adornment"></param>
    public void OnAdornmentChanged(TableAvatar adornment, TableAvatar hair, bool isRemove, List<TableAvatar> boughts)
    {
        // The map is built in layers: hair sprites first, then the changed adornment, then the
        // exclusions of every worn adornment, each able to overwrite the one before.
        Dictionary<string, Sprite> slotAttachments = new Dictionary<string, Sprite>();

        //穿上发型
        if (hair != null)
        {
            for (int i = 0; i < hair.slotSprites.Count; ++i)
            {
                // An adornment that uses the same slot as a hair replaces it below; taking that
                // adornment off leaves the hair's sprite.
                slotAttachments.Add(hair.slotSprites[i].slot, m_AvatarAtlas.GetSprite(hair.slotSprites[i].sprite));
            }
        }

        if (adornment != null)
        {
            //穿上配饰
            for (int i = 0; i < adornment.slotSprites.Count; ++i)
            {
                // On removal, a slot the hair also uses keeps the hair sprite; any other slot of
                // the removed adornment is emptied.
                if (isRemove && slotAttachments.ContainsKey(adornment.slotSprites[i].slot))
                    continue;
                slotAttachments.AddOrModify(adornment.slotSprites[i].slot, isRemove ? null : m_AvatarAtlas.GetSprite(adornment.slotSprites[i].sprite));
            }
        }
        
        //装扮互斥
        for(int i = 0; i < boughts.Count; i++)
        {
            // Only exclusions of worn adornments are reapplied, not their sprites; a slot excluded
            // only by an adornment that is no longer in the list is not blanked here.
            TableAvatar table = boughts[i];
            if (table.exclusions == null || table.exclusions.Length == 0)
                continue;
            for(int j = 0; j < table.exclusions.Length; ++j)
            {
                if (string.IsNullOrEmpty(table.exclusions[j]))
                    continue;

                if (slotAttachments.ContainsKey(table.exclusions[j]))
                {
                    slotAttachments[table.exclusions[j]] = null;
                }
                else
                {
                    slotAttachments.Add(table.exclusions[j], null);
                }
            }
        }

        // Hair slots that no worn adornment excludes get their hair sprite back, because the hair
        // sprites were written first.
        ChangeSlotAttachment(slotAttachments);
    }

    public void OnAdornmentChanged(List<TableAvatar> tables)
    {
        Dictionary<string, Sprite> slotAttachments = new Dictionary<string, Sprite>();
        // Used for the initial load: each adornment's sprites go in, then its exclusions as empty
        // slots, in list order.
        for(int t = 0; t < tables.Count; ++t)
        {
            for (int i = 0; i < tables[t].slotSprites.Count; ++i)
            {
                slotAttachments.AddOrModify(tables[t].slotSprites[i].slot, m_AvatarAtlas.GetSprite(tables[t].slotSprites[i].sprite));
            }
            
            if (tables[t].exclusions == null || tables[t].exclusions.Length == 0)
                continue;
            for (int j = 0; j < tables[t].exclusions.Length; ++j)
            {
                if (string.IsNullOrEmpty(tables[t].exclusions[j]))
                    continue;
                
                slotAttachments.AddOrModify(tables[t].exclusions[j], null);
            }
        }

        ChangeSlotAttachment(slotAttachments);
    }

    /// <summary>
    /// 更新发型
    /// </summary>
    /// <param name="hair"></param>
    public void OnHairChanged(TableAvatar hair, List<string> exclusionSlots)
    {
        Dictionary<string, Sprite> slotAttachments = new Dictionary<string, Sprite>();
        for (int i = 0; i < hair.slotSprites.Count; ++i)
        {
            // A hair slot listed in exclusionSlots is sent as null, so it stays empty; each hair
            // slot must be unique for Dictionary.Add.
            if (exclusionSlots.Contains(hair.slotSprites[i].slot))
            {
                slotAttachments.Add(hair.slotSprites[i].slot, null);
            }
            else
            {
                slotAttachments.Add(hair.slotSprites[i].slot, m_AvatarAtlas.GetSprite(hair.slotSprites[i].sprite));
            }
        }

        ChangeSlotAttachment(slotAttachments);
    }

    private void ChangeSlotAttachment(Dictionary<string, Sprite> slotAttachments)
    {
        // The adornment skin is created on first use and reused afterwards; slots missing from the
        // skeleton are skipped.
        adornSkin = adornSkin ?? new Skin("adorn skin");
        Skeleton skeleton = m_Graphic.Skeleton;

        foreach (var slotAttachment in slotAttachments)
        {
            var slotName = slotAttachment.Key;
            Sprite sprite = slotAttachment.Value;

            Slot slot = skeleton.FindSlot(slotName);
            if (slot != null)
            {
                String attachmentName = slot.Data.AttachmentName;

                int index = skeleton.FindSlotIndex(slotName);

                // Without a setup-pose attachment name, the name recorded for this slot in slotMap
                // is used, or "" if none was recorded.
                if (attachmentName == null)
                {
                    if (slotMap.ContainsKey(slotName))
                    {
                        attachmentName = slotMap[slotName];
                    }
                    else
                    {
                        attachmentName = "";
                    }
                }

                Spine.Attachment attachment = null;
                if (sprite != null)
                {
                    //佩戴
                    if(adornSkin.GetAttachment(index, attachmentName) != null)
                    {
                        // An existing attachment under the resolved name is removed before the new
                        // one is added.
                        adornSkin.RemoveAttachment(index, attachmentName);
                    }

                    float scale = m_Graphic.SkeletonDataAsset.scale;
                    // The sprite becomes a region attachment through a PMA clone with the source
                    // material, scaled by the skeleton data's scale.
                    var atlasRegion = sprite.ToAtlasRegionPMAClone(sourceMaterial);
                    attachment = atlasRegion.ToRegionAttachment(atlasRegion.name, scale);

                    // The attachment is stored under the sprite's name, and slotMap records that
                    // name so a later removal can find it.
                    attachmentName = sprite.name;
                    adornSkin.SetAttachment(index, attachmentName, attachment);

                    if (!slotMap.ContainsKey(slotName))
                    {
                        slotMap.Add(slotName, attachmentName);
                    }
                    else
                    {
                        slotMap[slotName] = attachmentName;
                    }                    
                }
                else
                {
                    //脱下
                    adornSkin.RemoveAttachment(index, attachmentName);
                    // A null sprite removes the attachment and forgets the slot, so a later change
                    // falls back to the setup-pose name or "".
                    slotMap.Remove(slotName);
                }
            }
        }
        // The skin is repacked once, after every slot in the map has been changed.
        RepackSkin();
    }
}
