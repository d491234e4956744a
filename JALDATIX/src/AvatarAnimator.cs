/*
 * Dresses a Spine skeleton with the avatar stored for the player. Avatar scans the avatar table to
 * pick the worn clothes, hair and adornments, then builds a slot-to-sprite map in which null means
 * remove. SlotAvatar applies that map to a custom skin that is kept between calls, recording
 * custom attachment names in slotMap. If clothes are worn, their atlas is loaded and TextureAvatar
 * rebuilds the skeleton around it before the skin is applied. Otherwise RepackSkin applies the
 * skin at once, optionally repacked with the default skin into one runtime atlas and material.
 */
using JALDATIX;
using JALDATIX.Framework;
using Games.Scripts;
using Games.Scripts.Ad;
using Spine;
using Spine.Unity;
using Spine.Unity.AttachmentTools;
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class AvatarAnimator : MonoBehaviour
{
    [Header("Avatar")]
    public SpriteAssets m_AvatarAssets;
    public Material sourceMaterial;
    public SkeletonMecanim m_SkeletonAnimator;

    [Header("Do not assign")]
    public Texture2D runtimeAtlas;
    public Material runtimeMaterial;

    public bool m_IsRepack;

    /// <summary>
    /// Created on the first SlotAvatar call and reused, so later calls replace or remove
    /// attachments in the same skin.
    /// </summary>
    private Skin customSkin;

    void Start()
    {
    }

    /// <summary>
    /// Maps a slot name to the attachment name its custom sprite was stored under. RepackSkin
    /// re-sets these after the setup-pose reset, and SlotAvatar reuses them for slots that have no
    /// setup attachment.
    /// </summary>
    private Dictionary<string, string> slotMap = new Dictionary<string, string>();
    public void Avatar()
    {
        var storage             = SingletonPersistent<StorageManager>.Instance.GetStorage();
        var avatar              = storage.avatar;
        TableAvatar clothes     = null;
        TableAvatar hairStyle   = null;
        var adorns              = new System.Collections.Generic.List<TableAvatar>();
        var avatarList          = TableManager.GetAvatarList();
        Dictionary<string, Sprite> slotSprites;
        
        // A single pass over the table picks one clothes row by stored id, one hair row and every
        // adornment whose id is in the stored list. Rows of other types are ignored.
        for (int i = 0; i < avatarList.Count; i++)
        {
            switch ((AvatarType)avatarList[i].avatarType)
            {
                case AvatarType.Clothes:
                    if (avatarList[i].id == avatar.clothes)
                        clothes = avatarList[i];
                    break;
                case AvatarType.HairStyle:
                    // The stored hair id wins over a default. With rows [A default, B stored], A
                    // is taken first and then B replaces it. With [B stored, A default], B is
                    // taken and A is skipped because hairStyle is no longer null.
                    if (avatarList[i].id == avatar.hair)
                    {
                        hairStyle = avatarList[i];
                    }
                    else if (hairStyle == null  && avatarList[i].isDefault == 1)
                    {
                        hairStyle = avatarList[i];
                    }
                    break;
                case AvatarType.Adornment:
                    var moble = avatar.adorns.Contains(avatarList[i].id);
                    if (moble)
                        adorns.Push(avatarList[i]);
                    break;
            }
        }

        // 将正在使用的饰品，头型放入
        slotSprites = new Dictionary<string, Sprite>();
        // Hair sprites go in first with Add. Adornments below use AddOrModify, so an adornment
        // sprite on the same slot overrides the hair.
        if (hairStyle != null)
        {
            for (int i = 0; i < hairStyle.slotSprites.Count; i++)
            {
                slotSprites.Add(hairStyle.slotSprites[i].slot, m_AvatarAssets.GetSprite(hairStyle.slotSprites[i].sprite));
            }
        }
            

        // Each adornment writes its sprites and then its exclusions, so its own exclusion beats
        // its own sprite and any earlier adornment on that slot. A later adornment's sprite can
        // fill an excluded slot again.
        for (int i = 0; i < adorns.Count; i++)
        {
            var tableAvatar = adorns[i];
            //slot sprite replace
            for (int j = 0; j < tableAvatar.slotSprites.Count; j++)
            {
                slotSprites.AddOrModify(tableAvatar.slotSprites[j].slot, m_AvatarAssets.GetSprite(tableAvatar.slotSprites[j].sprite));
            }

            //slot exclusion
            if (tableAvatar.exclusions != null && tableAvatar.exclusions.Length > 0)
            {
                for (int j = 0; j < tableAvatar.exclusions.Length; j++)
                {
                    // An excluded slot maps to null, which SlotAvatar treats as removing that
                    // slot's custom attachment.
                    if (!string.IsNullOrEmpty(tableAvatar.exclusions[j]))
                        if (slotSprites.ContainsKey(tableAvatar.exclusions[j]))
                            slotSprites[tableAvatar.exclusions[j]] = null;
                        else
                            slotSprites.Add(tableAvatar.exclusions[j], null);
                }
            }
        }

        SlotAvatar(slotSprites, m_SkeletonAnimator);

        // With clothes, the slot edits are made first and the atlas load calls back into
        // TextureAvatar, which repacks at its end. Without clothes, the skin is applied to the
        // existing skeleton.
        if(clothes != null)
            ResourceManager.LoadAvatarClothes(clothes.assetName, TextureAvatar);
        else
            RepackSkin();
    }

    void TextureAvatar(TextAsset atlasText, Texture2D texture)
    {
        // Must allow reading of textures when building source atlas.
        var texturesToImport = new Texture2D[1] { texture };

        // Builds a runtime atlas asset from the loaded atlas text and texture, using the same
        // material as the custom attachments.
        SpineAtlasAsset atlas = SpineAtlasAsset.CreateRuntimeInstance(atlasText, texturesToImport, sourceMaterial, true);

        // Clear old atlas
        var skeletonData = m_SkeletonAnimator.SkeletonDataAsset.atlasAssets;
        if (skeletonData!= null)
        {
            for (int i = 0; i < skeletonData.Length; ++i)
            {
                if (skeletonData[i] != null)
                {
                    skeletonData[i].Clear();
                }
            }
        }

        // Clearing the data asset makes it reload against the new atlas. Initialize(true) then
        // rebuilds the skeleton, so RepackSkin must run afterwards to put the custom skin on the
        // new one.
        m_SkeletonAnimator.SkeletonDataAsset.Clear();

        m_SkeletonAnimator.SkeletonDataAsset.atlasAssets = new SpineAtlasAsset[] { atlas };
        m_SkeletonAnimator.Initialize(true);

        RepackSkin();
    }

    void SlotAvatar(Dictionary<string, Sprite> slots, SkeletonMecanim skeletonAnimator)
    {
        // Unknown slot names are skipped. Every other entry either adds or replaces a custom
        // attachment or removes one.
        customSkin = customSkin ?? new Spine.Skin("custom skin");
        var skeleton = skeletonAnimator.Skeleton;

        foreach (var entry in slots)
        {
            var slotName = entry.Key;
            var sprite = entry.Value;

            var slot = skeleton.FindSlot(slotName);
            if (slot == null) continue;
            string attachmentName = slot.Data.AttachmentName;
            int slotIndex = skeleton.FindSlotIndex(slotName);
            // Without a setup attachment, the slot falls back to the name recorded earlier in
            // slotMap, or to the empty name.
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

            Attachment attachment = null;

            if (sprite != null)
            {
                // Create and add the new custom attachment for the slot from the equipment sprite.
                var newAttachment = customSkin.GetAttachment(slotIndex, attachmentName);

                // If the skin already holds an attachment under that name, it is cloned with the
                // new sprite's region and stored under the same name, keeping its placement.
                if (newAttachment != null)
                {
                    attachment = newAttachment.GetRemappedClone(sprite, sourceMaterial);
                    customSkin.SetAttachment(slotIndex, attachmentName, attachment);
                }
                else
                {
                    // Important: scale is 1f / PixelsPerUnit.
                    var scale = skeletonAnimator.SkeletonDataAsset.scale;

                    // Create AtlasRegion out of sprite input. There are many ways to do this. This is one of the simplest way.
                    var equipmentRegion = sprite.ToAtlasRegionPMAClone(sourceMaterial, TextureFormat.RGBA32);
                    attachment = equipmentRegion.ToRegionAttachment(equipmentRegion.name, scale);
                    // A fresh attachment is stored under the sprite's name. slotMap keeps the
                    // first name recorded for the slot, and that name is what RepackSkin shows.
                    attachmentName = sprite.name;
                    customSkin.SetAttachment(slotIndex, attachmentName, attachment);
                    if (!slotMap.ContainsKey(slotName))
                        slotMap.Add(slotName, attachmentName);
                }
            }
            else
            { //removing objects
                // Removal also drops the slotMap entry, so RepackSkin no longer forces an
                // attachment onto that slot.
                customSkin.RemoveAttachment(slotIndex, attachmentName);
                slotMap.Remove(slotName);
            }
        }
    }

    void RepackSkin()
    {
        // Nothing to apply until SlotAvatar has created the custom skin.
        if (customSkin == null) return;

        var skeleton = m_SkeletonAnimator.Skeleton;

        if (m_IsRepack)
        {
            Skin repackedSkin = new Skin("repacked skin");

            repackedSkin.Append(skeleton.Data.DefaultSkin);  // Include default skin. Careful; This is a heavy method.
            repackedSkin.Append(customSkin);            // Include our custom skin.

            // Writes the packed texture and its material into runtimeAtlas and runtimeMaterial.
            repackedSkin = repackedSkin.GetRepackedSkin("repacked skin", sourceMaterial, out runtimeMaterial, out runtimeAtlas /* <--these are the key part*/);
            // Note: You will probably want to cache these repacked skins after you generate them.

            skeleton.SetSkin(repackedSkin);    // Assign the repacked skin to the Skeleton.
        }
        else
        {
            skeleton.SetSkin(customSkin);
        }

        skeleton.SetSlotsToSetupPose();   // Important. Make the skeleton reset to show the slot attachments in the new custom skin.
        // Custom attachments stored under names that differ from the setup attachment would stay
        // hidden after the setup-pose reset, so each recorded slot is pointed at its custom name.
        foreach (var kvp in slotMap)
        {
            skeleton.SetAttachment(kvp.Key, kvp.Value);
        }
        skeleton.Update(0f);              // Calling Update isn't necessary. It's just for making the changes visible right away in-editor; reducing flicker.
    }
}
