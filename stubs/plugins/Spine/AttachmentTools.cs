// Stand-in for the Spine runtime's attachment tools: attachments made from sprites and skins repacked onto one
// texture. Regions and sizes are kept as data; the repacked texture is a blank one of the packed size.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity.AttachmentTools
{
    public static class AttachmentRegionExtensions
    {
        /// <summary>A region the size of the sprite on a blank texture of its own, named after the sprite.</summary>
        public static AtlasRegion ToAtlasRegionPMAClone(this Sprite s, Material materialPropertySource, TextureFormat textureFormat = TextureFormat.RGBA32)
        {
            int w = Math.Max(1, (int)s.rect.width), h = Math.Max(1, (int)s.rect.height);
            return new AtlasRegion { name = s.name, width = w, height = h, texture = new Texture2D(w, h, textureFormat, false) { name = s.name } };
        }

        public static RegionAttachment ToRegionAttachment(this AtlasRegion region, string attachmentName, float scale)
        {
            return new RegionAttachment(attachmentName) { Region = region, Width = region.width * scale, Height = region.height * scale };
        }

        /// <summary>A copy of the attachment showing the sprite instead, at the same scale.</summary>
        public static Attachment GetRemappedClone(this Attachment o, Sprite sprite, Material sourceMaterial)
        {
            Attachment copy = o.Copy();
            if (copy is RegionAttachment r)
            {
                float scale = r.Region != null && r.Region.width > 0 ? r.Width / r.Region.width : 0.01f;
                r.Region = sprite.ToAtlasRegionPMAClone(sourceMaterial);
                r.Width = r.Region.width * scale;
                r.Height = r.Region.height * scale;
            }
            return copy;
        }

        /// <summary>A skin with the same attachments, their regions laid side by side on one new texture, and a
        /// material for that texture copied from materialPropertySource.</summary>
        public static Skin GetRepackedSkin(this Skin o, string newName, Material materialPropertySource, out Material outputMaterial, out Texture2D outputTexture)
        {
            var skin = new Skin(newName);
            var regions = new List<RegionAttachment>();
            foreach (var kv in o.Entries)
            {
                Attachment a = kv.Value.Copy();
                if (a is RegionAttachment r && r.Region != null) regions.Add(r);
                skin.SetAttachment(kv.Key.Key, kv.Key.Value, a);
            }
            int width = 0, height = 1;
            foreach (RegionAttachment r in regions)
            {
                width += r.Region.width;
                height = Math.Max(height, r.Region.height);
            }
            outputTexture = new Texture2D(Math.Max(1, width), height) { name = newName };
            int x = 0;
            foreach (RegionAttachment r in regions)
            {
                r.Region = new AtlasRegion { name = r.Region.name, x = x, y = 0, width = r.Region.width, height = r.Region.height, texture = outputTexture };
                x += r.Region.width;
            }
            outputMaterial = materialPropertySource != null ? new Material(materialPropertySource) : new Material(Shader.Find("Spine/Skeleton"));
            outputMaterial.name = newName;
            outputMaterial.mainTexture = outputTexture;
            return skin;
        }
    }
}
