/*
 * Dresses a Spine UI skeleton at runtime. DoAvatar turns a list of slot/sprite pairs into a
 * slot-to-sprite map, then asks the AvatarPool singleton for the asset's atlas text and texture.
 * When they arrive, AvatarBatch rebuilds the skeleton data on that atlas and puts each sprite into
 * the shared adorn skin. Slots dressed by the previous call but missing from the new list are
 * carried as null, so they are undressed. The optional callback runs only after the skin is
 * repacked.
 */
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


using Spine;
using Spine.Unity.AttachmentTools;

public class AvatarGraphicLite : SpineGraphic
{
    /// <summary>
    /// Slot names and sprites applied by the last DoAvatar call; the next call uses only the keys,
    /// to clear slots it no longer lists.
    /// </summary>
    private Dictionary<string, Sprite> lastSlotAttachments = new Dictionary<string, Sprite>();

    protected override void OnDestroy()
    {
        base.OnDestroy();
        lastSlotAttachments.Clear();
    }

    public void DoAvatar(string assetName, List<SlotSpriteData> slotSprites, System.Action callback = null)
    {
        // A null value tells AvatarBatch to remove that slot's attachment.
        var slotAttachments = new Dictionary<string, Sprite>();

        // Example: the last call dressed hat and hair, and this one lists only hair with a new
        // sprite, so the map ends as hat to null and hair to the new sprite.
        foreach (var pair in lastSlotAttachments)
        {
            slotAttachments.Add(pair.Key, null);
        }
        lastSlotAttachments.Clear();
        if (slotSprites != null)
        {
            for (int i = 0; i < slotSprites.Count; i++)
            {
                slotAttachments.AddOrModify(slotSprites[i].slot, this.m_AvatarAtlas.GetSprite(slotSprites[i].sprite));
                // Add throws on a repeated key, so slotSprites must not name the same slot twice.
                lastSlotAttachments.Add(slotSprites[i].slot, this.m_AvatarAtlas.GetSprite(slotSprites[i].sprite));
            }
        }
        Singleton<AvatarPool>.Instance.GetSpineAtlas(assetName, (TextAsset atlasText, Texture2D texture) =>
        {
            // The atlas can arrive after this object is destroyed. Unity's bool check on
            // this component skips the rebuild in that case.
            if (this)
            {
                AvatarBatch(assetName, atlasText, texture, slotAttachments, callback);
            }
        });
    }

    void AvatarBatch(string assetName, TextAsset atlasText, Texture2D texture, Dictionary<string, Sprite> slotAttachments, System.Action callback)
    {
        var textures = new [] { texture };
        // Builds a runtime atlas from the atlas text and the one texture, with sourceMaterial as
        // the material template.
        Spine.Unity.SpineAtlasAsset atlasAsset = Spine.Unity.SpineAtlasAsset.CreateRuntimeInstance(atlasText, textures, sourceMaterial, true);

        // The old atlas assets and skeleton data are cleared before the new atlas is swapped in,
        // so that Initialize(true) rebuilds the skeleton from the new atlas.
        var atlasAssets = m_Graphic.SkeletonDataAsset.atlasAssets;
        if(atlasAssets != null)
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
        m_Graphic.SkeletonDataAsset.atlasAssets = new[] { atlasAsset };

        m_Graphic.Initialize(true);

        // The adorn skin is created once and reused, so attachments from earlier calls stay until
        // a null entry or a new sprite replaces them.
        adornSkin = adornSkin ?? new Skin("adorn skin");
        var skeleton = m_Graphic.Skeleton;
        foreach (var item in slotAttachments)
        {
            var slotName = item.Key;
            var texture2D = item.Value;
            var slot = skeleton.FindSlot(slotName);
            if (slot != null)
            {
                string attachmentName = slot.Data.AttachmentName;
                var slotIndex = skeleton.FindSlotIndex(slotName);
                // A slot with no setup attachment falls back to the name stored in slotMap by an
                // earlier call, else to an empty name.
                if(attachmentName == null)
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
                if (texture2D != null)
                {
                    // An attachment stored under the resolved name is removed; the new one is then
                    // stored under the sprite's own name.
                    if (adornSkin.GetAttachment(slotIndex, attachmentName) != null)
                    {
                        adornSkin.RemoveAttachment(slotIndex, attachmentName);
                    }

                    float spineScale = m_Graphic.SkeletonDataAsset.scale;
                    // The sprite becomes a premultiplied-alpha region clone, then a region
                    // attachment scaled by the skeleton data's scale.
                    var region = texture2D.ToAtlasRegionPMAClone(sourceMaterial);
                    attachment = region.ToRegionAttachment(region.name, spineScale);
                    attachmentName = texture2D.name;
                    adornSkin.SetAttachment(slotIndex, attachmentName, attachment);
                    // slotMap keeps the sprite name for each slot so that a later null entry can
                    // find and remove this attachment.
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
                    // A null sprite removes the attachment under the resolved name and forgets the
                    // slot. Slots the skeleton lacks were skipped above.
                    adornSkin.RemoveAttachment(slotIndex, attachmentName);
                    slotMap.Remove(slotName);
                }
            }
        }
        RepackSkin();
        if (callback != null)
        {
            callback.Invoke();
        }
    }
    
}
