// Stand-in for the CanvasLib Android plug-in (renders question, text and timer cards): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.obbedex.canvaslib
{
    // What a Draw* call returns: a blank PNG of the card's size, the layout JSON and, for
    // questions, one blank PNG per choice.
    public class CanvasResult
    {
        public byte[] image;
        public string json;
        public object[] choices;
    }

    // Lays text out in a fixed-width font: a character is 0.55 em wide, a line 1.4 em high, with
    // one em of padding. Question and wrapped text cards are 440 px wide.
    public static class CanvasLib
    {
        private const int CardWidth = 440;
        private const double PixelsToMeters = 0.001363635;

        public static CanvasResult DrawQuestion(android.content.Context context, string json)
        {
            var input = JObject.Parse(json);
            double em = FontSize(input);
            int pad = (int)Math.Round(em);
            int y = TextHeight(Text(input["txt"]), CardWidth, em);
            var rects = new List<object>();
            var images = new List<object>();
            var choices = input["choices"] as JArray ?? new JArray();
            foreach (var choice in choices)
            {
                int h = TextHeight(Text(choice), CardWidth - 2 * pad, em);
                rects.Add(new { height = h, centerx = CardWidth / 2, centery = y + h / 2 });
                images.Add(Png.Blank(CardWidth - 2 * pad, h));
                y += h + pad / 2;
            }
            int height = y + pad / 2;
            return new CanvasResult
            {
                image = Png.Blank(CardWidth, height),
                json = JsonConvert.SerializeObject(new
                {
                    width = CardWidth,
                    height,
                    centerx = CardWidth / 2,
                    centery = height / 2,
                    choiceRects = rects
                }),
                choices = images.ToArray()
            };
        }

        public static CanvasResult DrawText(android.content.Context context, string json)
        {
            var input = JObject.Parse(json);
            double em = FontSize(input);
            string text = Text(input["txt"]);
            int width = Math.Min(CardWidth, LineWidth(text, em));
            return Card(width, TextHeight(text, width, em));
        }

        // A "bar" timer takes the bar size it is given (metres; 300x40 px when 0); other styles fit the time text.
        public static CanvasResult DrawTimer(android.content.Context context, string json)
        {
            var input = JObject.Parse(json);
            double em = FontSize(input);
            string style = Text(input["timerStyle"] ?? (input["style"] as JObject)?["timerStyle"]);
            if (style == "bar")
            {
                double w = input.Value<double?>("barWidth") ?? 0, h = input.Value<double?>("barHeight") ?? 0;
                return Card(w > 0 ? (int)Math.Round(w / PixelsToMeters) : 300, h > 0 ? (int)Math.Round(h / PixelsToMeters) : 40);
            }
            string time = Text(input["time"]);
            return Card(LineWidth(time.Length == 0 ? "00:00" : time, em), TextHeight("0", CardWidth, em));
        }

        private static CanvasResult Card(int width, int height)
        {
            return new CanvasResult
            {
                image = Png.Blank(width, height),
                json = JsonConvert.SerializeObject(new { width, height, centerx = width / 2, centery = height / 2 })
            };
        }

        // style.fontSize: a number (px) or "18pt" / "24px"; 18pt when missing.
        private static double FontSize(JObject input)
        {
            string size = Text((input["style"] as JObject)?["fontSize"]).Trim().ToLowerInvariant();
            double scale = size.EndsWith("pt") ? 4.0 / 3.0 : 1.0;
            double value;
            if (!double.TryParse(size.Replace("pt", "").Replace("px", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out value) || value <= 0)
            {
                return 24.0;
            }
            return value * scale;
        }

        // The longest paragraph on one line, plus padding.
        private static int LineWidth(string text, double em)
        {
            int longest = 1;
            foreach (var line in text.Split('\n'))
            {
                longest = Math.Max(longest, line.Length);
            }
            return (int)Math.Ceiling(longest * 0.55 * em) + 2 * (int)Math.Round(em);
        }

        // Lines after wrapping into the width, times the line height, plus padding.
        private static int TextHeight(string text, int width, double em)
        {
            int pad = (int)Math.Round(em);
            int perLine = Math.Max(1, (int)((width - 2 * pad) / (0.55 * em) + 1e-6));
            int lines = 0;
            foreach (var line in text.Split('\n'))
            {
                lines += Math.Max(1, (line.Length + perLine - 1) / perLine);
            }
            return (int)Math.Ceiling(lines * 1.4 * em) + 2 * pad;
        }

        private static string Text(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? "" : token.ToString();
        }
    }

    // A minimal PNG writer: 8-bit RGBA, every pixel transparent.
    internal static class Png
    {
        private static readonly uint[] CrcTable = MakeCrcTable();

        public static byte[] Blank(int width, int height)
        {
            width = Math.Max(1, width);
            height = Math.Max(1, height);
            // Each row: filter byte 0, then width * 4 zero bytes.
            var raw = new byte[height * (1 + width * 4)];
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var header = new MemoryStream();
            WriteInt(header, width);
            WriteInt(header, height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", header.ToArray());
            Chunk(png, "IDAT", Zlib(raw));
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte[] Zlib(byte[] data)
        {
            var z = new MemoryStream();
            z.WriteByte(0x78);
            z.WriteByte(0x9C);
            using (var deflate = new DeflateStream(z, CompressionMode.Compress, true))
            {
                deflate.Write(data, 0, data.Length);
            }
            uint a = 1, b = 0;
            foreach (byte x in data)
            {
                a = (a + x) % 65521;
                b = (b + a) % 65521;
            }
            WriteInt(z, (int)((b << 16) | a));
            return z.ToArray();
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            WriteInt(s, data.Length);
            var typeBytes = Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte x in typeBytes)
            {
                crc = CrcTable[(crc ^ x) & 0xFF] ^ (crc >> 8);
            }
            foreach (byte x in data)
            {
                crc = CrcTable[(crc ^ x) & 0xFF] ^ (crc >> 8);
            }
            WriteInt(s, (int)(crc ^ 0xFFFFFFFF));
        }

        private static void WriteInt(Stream s, int v)
        {
            s.WriteByte((byte)(v >> 24));
            s.WriteByte((byte)(v >> 16));
            s.WriteByte((byte)(v >> 8));
            s.WriteByte((byte)v);
        }

        private static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }
}
