// Stand-in for the Unity engine (renderers, materials, sprites): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Draws nothing; holds the values set on it (Instantiate copies every field of a stand-in component).
    public class Renderer : Component
    {
        private Material shared;
        [NonSerialized] private bool instanced; // a clone makes its own copy again

        public bool enabled { get; set; } = true;

        // As in Unity: the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    shared = shared == null ? new Material() : new Material(shared);
                    instanced = true;
                }
                return shared;
            }
            set
            {
                shared = value;
                instanced = true;
            }
        }

        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        // World bounds: the mesh's (or skinned) local size around the object's position.
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(0f, 0f, 0f);
                var skinned = this as SkinnedMeshRenderer;
                var filter = GetComponent<MeshFilter>();
                if (skinned != null)
                {
                    size = skinned.localBounds.size;
                }
                else if (filter != null && filter.sharedMesh != null)
                {
                    size = filter.sharedMesh.bounds.size;
                }
                return new Bounds(transform.position, size);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Bounds localBounds { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public bool flipX { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    // Shader properties by name. Unset colours read white, unset floats 0, unset textures null.
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        // Stand-in only: Unity needs a Shader here; there are no shaders in the stand-in.
        public Material()
        {
            renderQueue = 2000;
        }

        public Material(Material source)
        {
            name = source.name;
            renderQueue = source.renderQueue;
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            floats = new Dictionary<string, float>(source.floats);
        }

        public int renderQueue { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Color GetColor(string name)
        {
            Color c;
            return colors.TryGetValue(name, out c) ? c : new Color(1f, 1f, 1f, 1f);
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture t;
            return textures.TryGetValue(name, out t) ? t : null;
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public float GetFloat(string name)
        {
            float f;
            return floats.TryGetValue(name, out f) ? f : 0f;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }
    }
}
