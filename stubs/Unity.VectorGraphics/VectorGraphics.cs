// Stand-in for Unity Vector Graphics (SVG import): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

namespace Unity.VectorGraphics
{
    // An imported SVG: only its size in pixels (no shapes are parsed).
    public class Scene
    {
        public float Width;
        public float Height;
    }

    public class SceneInfo
    {
        public Scene Scene { get; internal set; }
    }

    public static class SVGParser
    {
        // Reads width, height and viewBox from the root <svg> element. A missing or relative (%)
        // width or height falls back to the viewBox size, then to 0.
        public static SceneInfo ImportSVG(TextReader textReader)
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (var reader = XmlReader.Create(textReader, settings))
            {
                reader.MoveToContent();
                if (reader.LocalName != "svg")
                {
                    throw new Exception("SVG root element not found");
                }
                float viewWidth = 0f, viewHeight = 0f;
                var viewBox = reader.GetAttribute("viewBox");
                if (viewBox != null)
                {
                    var parts = viewBox.Split(new[] { ' ', ',', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 4)
                    {
                        viewWidth = ParseFloat(parts[2]);
                        viewHeight = ParseFloat(parts[3]);
                    }
                }
                var scene = new Scene
                {
                    Width = ParseLength(reader.GetAttribute("width"), viewWidth),
                    Height = ParseLength(reader.GetAttribute("height"), viewHeight)
                };
                return new SceneInfo { Scene = scene };
            }
        }

        // A length in pixels: a plain number or px, pt, pc, in, cm, mm (96 pixels an inch).
        private static float ParseLength(string value, float fallback)
        {
            if (string.IsNullOrWhiteSpace(value) || value.Trim().EndsWith("%"))
            {
                return fallback;
            }
            value = value.Trim();
            var units = new Dictionary<string, float>
            {
                { "px", 1f }, { "pt", 96f / 72f }, { "pc", 16f }, { "in", 96f }, { "cm", 96f / 2.54f }, { "mm", 96f / 25.4f }
            };
            foreach (var unit in units)
            {
                if (value.EndsWith(unit.Key))
                {
                    return ParseFloat(value.Substring(0, value.Length - unit.Key.Length)) * unit.Value;
                }
            }
            return ParseFloat(value);
        }

        private static float ParseFloat(string s)
        {
            return float.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }

    public static class VectorUtils
    {
        public enum Alignment
        {
            Center
        }

        public class TessellationOptions
        {
            public float StepDistance { get; set; }
            public float MaxCordDeviation { get; set; }
            public float MaxTanAngleDeviation { get; set; }
            public float SamplingStepSize { get; set; }
        }

        // Tessellated output: here one piece holding the scene's size.
        public class Geometry
        {
            public float Width;
            public float Height;
        }

        public static List<Geometry> TessellateScene(Scene scene, TessellationOptions tessellationOptions)
        {
            return new List<Geometry> { new Geometry { Width = scene.Width, Height = scene.Height } };
        }

        // A sprite whose rect is the SVG's width and height in pixels, on a blank texture of that size.
        public static Sprite BuildSprite(List<Geometry> geoms, float svgPixelsPerUnit, Alignment alignment, Vector2 customPivot, ushort gradientResolution, bool flipYAxis = false)
        {
            float width = 0f, height = 0f;
            foreach (var geom in geoms)
            {
                width = Math.Max(width, geom.Width);
                height = Math.Max(height, geom.Height);
            }
            var texture = new Texture2D(Math.Max(1, (int)Math.Ceiling(width)), Math.Max(1, (int)Math.Ceiling(height)), TextureFormat.RGBA32, false);
            return Sprite.Create(texture, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f));
        }
    }
}
