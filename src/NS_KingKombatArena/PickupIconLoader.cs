/*
 * Shows a pickup's icon sprite in a UI Image or RawImage, using one loader component per
 * GameObject that GetOrAdd finds or creates. Show skips a request whose icon id matches the last
 * one, then Load either starts an addressable load of the icon or applies the pickup's direct icon
 * at once. A version counter shared between Load and its callbacks discards sprites from requests
 * that were superseded. Release resets the held reference before each new load and when the
 * component is destroyed.
 */
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace NS_KingKombatArena
{
    public class PickupIconLoader : MonoBehaviour
    {
        private AssetOrDirectReference<Sprite> m_iconRef;
        /// <summary>
        /// Shared by both Show overloads and set before loading finishes, so a request still in
        /// flight already counts as the loaded id.
        /// </summary>
        private string m_loadedId;
        /// <summary>
        /// Raised on each Load; a callback applies its sprite only if its captured copy still
        /// equals this.
        /// </summary>
        private int m_version;

        public static PickupIconLoader GetOrAdd(GameObject target)
        {
            PickupIconLoader loader = target.GetComponent<PickupIconLoader>();
            if (!loader)
            {
                loader = target.AddComponent<PickupIconLoader>();
            }

            return loader;
        }

        public static bool HasAddressableIcon(PickupDef pickupDef)
        {
            AssetReferenceT<Sprite> iconReference = pickupDef == null ? null : pickupDef.GetIconReference();
            return iconReference != null && iconReference.RuntimeKeyIsValid();
        }

        public void Show(Image image, PickupDef pickupDef)
        {
            if (!image || pickupDef == null)
            {
                return;
            }

            string iconId = GetIconId(pickupDef);
            if (m_loadedId == iconId)
            {
                return;
            }

            m_loadedId = iconId;
            image.type = Image.Type.Simple;
            image.preserveAspect = true;
            // Clearing the sprite keeps the previous pickup's icon from showing while the new one
            // loads.
            image.sprite = null;

            Load(pickupDef, (Sprite sprite) =>
            {
                if (image && sprite)
                {
                    image.sprite = sprite;
                }
            });
        }

        public void Show(RawImage rawImage, PickupDef pickupDef)
        {
            if (!rawImage || pickupDef == null)
            {
                return;
            }

            string iconId = GetIconId(pickupDef);
            if (m_loadedId == iconId)
            {
                return;
            }

            m_loadedId = iconId;
            rawImage.enabled = true;

            Load(pickupDef, (Sprite sprite) =>
            {
                ApplySprite(rawImage, sprite);
            });
        }

        private static void ApplySprite(RawImage rawImage, Sprite sprite)
        {
            if (!rawImage || !sprite || !sprite.texture)
            {
                return;
            }

            rawImage.texture = sprite.texture;

            // For a 64x64 sprite at (128, 0) in a 512x256 texture, uvRect becomes (0.25, 0, 0.125,
            // 0.25), so only that region is drawn.
            Rect sourceRect = sprite.textureRect;
            float textureWidth = sprite.texture.width;
            float textureHeight = sprite.texture.height;
            if (textureWidth <= 0f || textureHeight <= 0f)
            {
                return;
            }

            rawImage.uvRect = new Rect(
                sourceRect.x / textureWidth,
                sourceRect.y / textureHeight,
                sourceRect.width / textureWidth,
                sourceRect.height / textureHeight);
        }

        private static string GetIconId(PickupDef pickupDef)
        {
            // Uses the pickup index text when internalName is null or empty.
            return string.IsNullOrEmpty(pickupDef.internalName)
                ? pickupDef.pickupIndex.ToString()
                : pickupDef.internalName;
        }

        private void Load(PickupDef pickupDef, System.Action<Sprite> apply)
        {
            int version = ++m_version;
            Release();

            AssetReferenceT<Sprite> iconReference = pickupDef.GetIconReference();
            if (iconReference != null && iconReference.RuntimeKeyIsValid())
            {
                m_iconRef = new AssetOrDirectReference<Sprite>();
                m_iconRef.loadOnAssigned = true;
                m_iconRef.onValidReferenceDiscovered += (sprite) =>
                {
                    // A newer Load has replaced this request, so its sprite is dropped.
                    if (version != m_version)
                    {
                        return;
                    }

                    apply(sprite);
                };
                // The handler is attached before this assignment, which starts loading because
                // loadOnAssigned is set.
                m_iconRef.address = iconReference;
                return;
            }

            // Without a valid addressable key, the direct icon is applied immediately, and nothing
            // is applied if it is missing.
            Sprite directIcon = pickupDef.GetIcon();
            if (directIcon)
            {
                apply(directIcon);
            }
        }

        private void OnDestroy()
        {
            Release();
        }

        private void Release()
        {
            if (m_iconRef == null)
            {
                return;
            }

            m_iconRef.Reset();
            m_iconRef = null;
        }
    }
}
