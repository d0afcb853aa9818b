using System;
using UnityEngine;

namespace LanteTra.UI
{
    /// <summary>
    /// A rectangle drawn with a texture (or a plain colour): a quad mesh of the element's box
    /// (vertices 0,0 to width,height in GUI pixels, y down) with the UVs of an atlas sprite or of a
    /// whole texture. SetSprite with textureAndSize (the default) also takes the sprite's size.
    /// </summary>
    public class TexturedRect : MeshRendererElement
    {
        static readonly int[] quadTriangles = { 0, 1, 2, 2, 1, 3 };

        /// <summary>
        /// The texture drawn (null: plain colour).
        /// </summary>
        public Texture texture { get; private set; }

        /// <summary>
        /// The UV rectangle on the texture: left/right on u, top/bottom on v (top above bottom).
        /// </summary>
        public StyleRect uv { get; private set; }

        public AtlasSprite sprite { get; private set; }

        SpriteAnimator animator;

        public TexturedRect()
        {
            InitMaterial(null);
        }

        public TexturedRect(GUI owner) : base(owner)
        {
            InitMaterial(null);
        }

        /// <summary>
        /// A rectangle drawn with a material shared with others.
        /// </summary>
        public TexturedRect(Material sharedMaterial)
        {
            InitMaterial(sharedMaterial);
        }

        void InitMaterial(Material sharedMaterial)
        {
            uv = new StyleRect(0f, 1f, 1f, 0f, SUnit.uv);
            if (sharedMaterial != null)
            {
                material = sharedMaterial;
                materialIsShared = true;
            }
            else
            {
                material = GetMaterial(shaderNormal);
                materialIsShared = false;
            }

            if (cashedObject.meshRenderer != null)
                cashedObject.meshRenderer.sharedMaterial = material;
            RenderMode_Reset();
            RebuildMesh();
        }

        public TexturedRect SetSprite(AtlasSprite sprite)
        {
            return SetSprite(sprite, SpriteSetMode.textureAndSize);
        }

        /// <summary>
        /// Draws an atlas sprite; with textureAndSize the element takes the sprite's width and height.
        /// </summary>
        public TexturedRect SetSprite(AtlasSprite sprite, SpriteSetMode mode)
        {
            return SetSprite(sprite, mode, 0f, 0f);
        }

        /// <summary>
        /// As SetSprite(sprite, mode), the size grown by addWidth and addHeight pixels.
        /// </summary>
        public TexturedRect SetSprite(AtlasSprite sprite, SpriteSetMode mode, float addWidth, float addHeight)
        {
            if (removed)
                return this;
            if (sprite == null)
            {
                Debug.LogWarning("TexturedRect.SetSprite: no sprite");
                return this;
            }

            this.sprite = sprite;
            SetTexture(sprite.texture, sprite.uv);

            if (mode == SpriteSetMode.textureAndSize)
            {
                width = addWidth != 0f ? new Unit(sprite.width.ToPixels() + addWidth, SUnit.pixel) : sprite.width;
                height = addHeight != 0f ? new Unit(sprite.height.ToPixels() + addHeight, SUnit.pixel) : sprite.height;
            }

            return this;
        }

        /// <summary>
        /// Draws the whole texture.
        /// </summary>
        public TexturedRect SetTexture(Texture texture)
        {
            return SetTexture(texture, new StyleRect(0f, 1f, 1f, 0f, SUnit.uv));
        }

        /// <summary>
        /// Draws a part of a texture: uv in UV units, or in texture pixels (top-left origin) with
        /// SUnit.pixel.
        /// </summary>
        public TexturedRect SetTexture(Texture texture, StyleRect uvRect)
        {
            if (removed)
                return this;

            if (uvRect.unitType == SUnit.pixel && texture != null && texture.width > 0 && texture.height > 0)
            {
                float tw = texture.width, th = texture.height;
                uvRect = new StyleRect(uvRect.left / tw, 1f - uvRect.top / th, uvRect.right / tw, 1f - uvRect.bottom / th, SUnit.uv);
            }

            this.texture = texture;
            this.uv = uvRect;

            if (material != null && !materialIsShared)
                material.SetTexture("_MainTex", texture);

            RebuildMesh();
            return this;
        }

        /// <summary>
        /// A sprite animator playing on this rectangle (its frames set the UVs each frame).
        /// </summary>
        public TexturedRect PrepareAnimator(out SpriteAnimator spriteAnimator)
        {
            if (animator == null)
                animator = new SpriteAnimator(this);
            spriteAnimator = animator;
            return this;
        }

        public override Element SetSize(Vector2 v2NS)
        {
            base.SetSize(v2NS);
            RebuildMesh();
            return this;
        }

        public override void Update()
        {
            if (animator != null && !removed)
                animator.Update(Time.deltaTime);
            base.Update();
        }

        /// <summary>
        /// The quad: vertices top-left, top-right, bottom-left, bottom-right of the box.
        /// </summary>
        protected virtual void RebuildMesh()
        {
            if (cashedObject == null || cashedObject.mesh == null)
                return;

            var size = v2Size;
            var r = uv;
            var mesh = cashedObject.mesh;
            mesh.vertices = new[]
            {
                new Vector3(0f, 0f, 0f),
                new Vector3(size.x, 0f, 0f),
                new Vector3(0f, size.y, 0f),
                new Vector3(size.x, size.y, 0f)
            };
            mesh.uv = new[]
            {
                new Vector2(r.left, r.top),
                new Vector2(r.right, r.top),
                new Vector2(r.left, r.bottom),
                new Vector2(r.right, r.bottom)
            };
            mesh.triangles = quadTriangles;
            mesh.RecalculateBounds();
        }
    }
}
