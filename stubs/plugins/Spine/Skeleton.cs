// Stand-in for the Spine runtime's skeleton model (Skeleton, SkeletonData, Slot, Skin, attachments) as plain
// data. Skeleton art is not in the data, so a skeleton comes blank: no slots, and every animation asked for by
// name exists with the fixed length SkeletonData.PlaceholderAnimationDuration.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public string Name { get; private set; }
        public float Duration { get; private set; }
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public override string ToString() { return Name; }
    }

    public class SlotData
    {
        public int Index { get; private set; }
        public string Name { get; private set; }
        /// <summary>The attachment shown in the setup pose, or null for none.</summary>
        public string AttachmentName { get; set; }
        public SlotData(int index, string name) { Index = index; Name = name; }
    }

    public class SkeletonData
    {
        /// <summary>Length in seconds of every animation of a blank skeleton.</summary>
        public const float PlaceholderAnimationDuration = 1f;

        readonly Dictionary<string, Animation> m_Animations = new Dictionary<string, Animation>();
        public string Name { get; set; }
        public List<SlotData> Slots { get; private set; } = new List<SlotData>();
        public Skin DefaultSkin { get; set; } = new Skin("default");

        public SlotData FindSlot(string slotName) { return Slots.Find(s => s.Name == slotName); }

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException("animationName");
            if (!m_Animations.TryGetValue(animationName, out Animation a))
            {
                a = new Animation(animationName, PlaceholderAnimationDuration);
                m_Animations[animationName] = a;
            }
            return a;
        }
    }

    public class Slot
    {
        public SlotData Data { get; private set; }
        public Attachment Attachment { get; set; }
        public Slot(SlotData data) { Data = data; }
    }

    public class Skeleton
    {
        public SkeletonData Data { get; private set; }
        public List<Slot> Slots { get; private set; } = new List<Slot>();
        public Skin Skin { get; set; }
        public float ScaleX { get; set; } = 1f;
        public float Time { get; private set; }

        /// <summary>Mirrors the skeleton: the sign of ScaleX.</summary>
        public bool FlipX
        {
            get { return ScaleX < 0f; }
            set { ScaleX = Math.Abs(ScaleX) * (value ? -1f : 1f); }
        }

        public Skeleton(SkeletonData data)
        {
            Data = data;
            foreach (SlotData sd in data.Slots) Slots.Add(new Slot(sd));
            SetSlotsToSetupPose();
        }

        public Slot FindSlot(string slotName) { return Slots.Find(s => s.Data.Name == slotName); }
        public int FindSlotIndex(string slotName) { return Slots.FindIndex(s => s.Data.Name == slotName); }

        /// <summary>Uses the skin's attachments for the setup pose from now on; null goes back to the default skin.</summary>
        public void SetSkin(Skin newSkin)
        {
            Skin = newSkin;
            SetSlotsToSetupPose();
        }

        public void SetSlotsToSetupPose()
        {
            foreach (Slot slot in Slots)
            {
                string name = slot.Data.AttachmentName;
                slot.Attachment = name == null ? null : GetAttachment(slot.Data.Index, name);
            }
        }

        public Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            Attachment a = Skin != null ? Skin.GetAttachment(slotIndex, attachmentName) : null;
            return a ?? Data.DefaultSkin?.GetAttachment(slotIndex, attachmentName);
        }

        /// <summary>Shows the named attachment (from the skin, else the default skin) on the slot; null clears it.</summary>
        public void SetAttachment(string slotName, string attachmentName)
        {
            Slot slot = FindSlot(slotName);
            if (slot == null) throw new ArgumentException("Slot not found: " + slotName);
            if (attachmentName == null)
            {
                slot.Attachment = null;
                return;
            }
            Attachment a = GetAttachment(slot.Data.Index, attachmentName);
            if (a == null) throw new Exception("Attachment not found: " + attachmentName + ", for slot: " + slotName);
            slot.Attachment = a;
        }

        public void Update(float delta) { Time += delta; }
    }

    public class Skin
    {
        readonly Dictionary<KeyValuePair<int, string>, Attachment> m_Attachments = new Dictionary<KeyValuePair<int, string>, Attachment>();
        public string Name { get; private set; }
        public Skin(string name) { Name = name; }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            m_Attachments.TryGetValue(new KeyValuePair<int, string>(slotIndex, name), out Attachment a);
            return a;
        }

        public void SetAttachment(int slotIndex, string name, Attachment attachment)
        {
            m_Attachments[new KeyValuePair<int, string>(slotIndex, name)] = attachment;
        }

        public void RemoveAttachment(int slotIndex, string name)
        {
            m_Attachments.Remove(new KeyValuePair<int, string>(slotIndex, name));
        }

        /// <summary>Adds every attachment of the other skin, replacing those under the same slot and name.</summary>
        public void Append(Skin skin)
        {
            if (skin == null) return;
            foreach (var kv in skin.m_Attachments) m_Attachments[kv.Key] = kv.Value;
        }

        public void Clear() { m_Attachments.Clear(); }

        internal IEnumerable<KeyValuePair<KeyValuePair<int, string>, Attachment>> Entries { get { return m_Attachments; } }
    }

    public abstract class Attachment
    {
        public string Name { get; private set; }
        protected Attachment(string name) { Name = name; }
        public abstract Attachment Copy();
        public override string ToString() { return Name; }
    }

    /// <summary>An image on a slot: a region of an atlas texture, at a size in skeleton units.</summary>
    public class RegionAttachment : Attachment
    {
        public AtlasRegion Region { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public RegionAttachment(string name) : base(name) { }
        public override Attachment Copy() { return new RegionAttachment(Name) { Region = Region, Width = Width, Height = Height }; }
    }

    /// <summary>A named rectangle of an atlas page texture.</summary>
    public class AtlasRegion
    {
        public string name;
        public int x, y, width, height;
        public Texture2D texture;
    }
}
