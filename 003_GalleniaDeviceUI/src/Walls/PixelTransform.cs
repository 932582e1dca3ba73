/*
 * Encodes and decodes binary messages carrying GPU wall scenes and video previews, each framed as
 * a 4-byte type code and a 4-byte payload length ahead of the payload. Writer.Write gives each
 * image an id by object identity and sends its pixels only when the image first appears.
 * Reader.Read caches those pixels by id and resolves later references from the cache. Both sides
 * forget any image the latest scene no longer uses, so they stay in step only if each scene Writer
 * produces is read once, in order, by the same Reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Gallenia.Device.UI.Walls;

public sealed class GpuTile
{
    public int X;
    public int Y;
    public int Width;
    public int Height;
    public string Source = "";
    public int Rotation;
    public bool Mirror;
    public bool Flip;
    public bool OriginalAspect;
    public PixelImage? Still;
    public PixelImage? Chip;
    public int ChipX;
    public int ChipY;
    public uint FrameColor;
    public int FrameThickness;
    public PixelImage? Banner;
}

public sealed class GpuScene
{
    public int Serial;
    public GpuTile[] Tiles = [];
    public string[] Held = [];
    public PixelImage? Badge;
    public int BadgeX;
    public int BadgeY;
}

/// <summary>GPU wall frame protocol.</summary>
public static class GpuWallProtocol
{
    public const int Scene = 1, Snapshot = 2, Quit = 3, Preview = 4;

    public static byte[] PreviewMessage(string path, int width, int height, int fps)
    {
        using var ms = new MemoryStream();
        // The writer leaves ms open (last argument true), so ms can still be read after the writer
        // is flushed and disposed.
        using (var w = new BinaryWriter(ms, System.Text.Encoding.UTF8, true))
        {
            w.Write(width);
            w.Write(height);
            w.Write(fps);
            // The path goes last as a length-prefixed UTF-8 string. ReadPreview reads the fields
            // back in this order and expects the payload without the 8-byte frame header.
            w.Write(path);
        }
        // GetBuffer can be longer than the data written, so only the first Length bytes are
        // framed.
        return Writer.Frame(Preview, ms.GetBuffer().AsSpan(0, (int)ms.Length));
    }
    public static (string path, int width, int height, int fps) ReadPreview(byte[] payload)
    {
        using var r = new BinaryReader(new MemoryStream(payload), System.Text.Encoding.UTF8);
        int width = r.ReadInt32(), height = r.ReadInt32(), fps = r.ReadInt32();
        return (r.ReadString(), width, height, fps);
    }

    public sealed class Writer
    {
        /// <summary>
        /// Ids of the images used in the previous scene, compared by reference so that two separate
        /// images with identical pixels still get separate ids.
        /// </summary>
        Dictionary<PixelImage, int> _ids = new(ReferenceEqualityComparer.Instance);
        int _next = 1;
        public byte[] Write(GpuScene scene)
        {
            var used = new Dictionary<PixelImage, int>(ReferenceEqualityComparer.Instance);
            var fresh = new List<(int id, PixelImage image)>();       // not in _ids = first seen here
            // Returns 0 for no image, the same id for a repeat within this scene, or the previous
            // scene's id if there was one; otherwise it assigns a new id and queues the image in
            // fresh. E.g. scene 1 uses A and B (ids 1 and 2, both sent); scene 2 uses B and C, so
            // B keeps 2, only C is sent as 3, and A is forgotten.
            int Id(PixelImage? image)
            {
                if (image == null) return 0;
                if (used.TryGetValue(image, out int id)) return id;
                if (!_ids.TryGetValue(image, out id))
                {
                    id = _next++;
                    fresh.Add((id, image));
                }
                return used[image] = id;
            }
            // The body goes into its own stream first because fresh fills only while tile and
            // badge ids are assigned, yet the image list must come before the body in the message.
            using var body = new MemoryStream();
            using (var w = new BinaryWriter(body, System.Text.Encoding.UTF8, true))
            {
                w.Write(scene.Tiles.Length);
                foreach (var t in scene.Tiles)
                {
                    w.Write(t.X); w.Write(t.Y); w.Write(t.Width); w.Write(t.Height); w.Write(t.Source);
                    w.Write(t.Rotation); w.Write(t.Mirror); w.Write(t.Flip); w.Write(t.OriginalAspect);
                    w.Write(Id(t.Still)); w.Write(Id(t.Chip)); w.Write(t.ChipX); w.Write(t.ChipY);
                    w.Write(Id(t.Banner));   // the badge layer — 0 when the tile is unnumbered
                    w.Write(t.FrameColor); w.Write(t.FrameThickness);
                }
                w.Write(scene.Held.Length);
                foreach (var h in scene.Held) w.Write(h);
                w.Write(Id(scene.Badge)); w.Write(scene.BadgeX); w.Write(scene.BadgeY);
            }
            using var message = new MemoryStream();
            using (var w = new BinaryWriter(message, System.Text.Encoding.UTF8, true))
            {
                w.Write(scene.Serial);
                w.Write(fresh.Count);
                foreach (var (id, image) in fresh)
                {
                    // Pixels are written raw with no length prefix, and Reader reads back exactly
                    // width*height*4 bytes.
                    w.Write(id); w.Write(image.Width); w.Write(image.Height); w.Write(image.Pixels);
                }
                w.Write(body.GetBuffer(), 0, (int)body.Length);
            }
            _ids = used;                             // the new holdings: unused ids are freed
            return Frame(Scene, message.GetBuffer().AsSpan(0, (int)message.Length));
        }

        public static byte[] Frame(int type, ReadOnlySpan<byte> payload)
        {
            var bytes = new byte[8 + payload.Length];
            // Type and length use BitConverter's machine byte order.
            BitConverter.TryWriteBytes(bytes.AsSpan(0, 4), type);
            BitConverter.TryWriteBytes(bytes.AsSpan(4, 4), payload.Length);
            payload.CopyTo(bytes.AsSpan(8));
            return bytes;
        }
    }

    public sealed class Reader
    {
        Dictionary<int, PixelImage> _images = new();
        public GpuScene Read(byte[] payload, out List<PixelImage> dropped)
        {
            using var r = new BinaryReader(new MemoryStream(payload), System.Text.Encoding.UTF8);
            var scene = new GpuScene { Serial = r.ReadInt32() };
            for (int created = r.ReadInt32(); created > 0; created--)
            {
                int id = r.ReadInt32();
                int width = r.ReadInt32(), height = r.ReadInt32();
                // checked makes an overflowing size throw instead of reading a wrapped byte count;
                // a repeated id replaces the cached image.
                _images[id] = new PixelImage(width, height, r.ReadBytes(checked(width * height * 4)));
            }
            var used = new Dictionary<int, PixelImage>();
            // Id 0 or an id missing from the cache gives null; each image found is recorded as
            // used in this scene.
            PixelImage? Get(int id) => id != 0 && _images.TryGetValue(id, out var image) ? used[id] = image : null;
            scene.Tiles = new GpuTile[r.ReadInt32()];
            // Fields are read in exactly the order Writer.Write writes them, so a change on one
            // side must be made on the other.
            for (int i = 0; i < scene.Tiles.Length; i++)
                scene.Tiles[i] = new GpuTile
                {
                    X = r.ReadInt32(), Y = r.ReadInt32(), Width = r.ReadInt32(), Height = r.ReadInt32(),
                    Source = r.ReadString(), Rotation = r.ReadInt32(),
                    Mirror = r.ReadBoolean(), Flip = r.ReadBoolean(), OriginalAspect = r.ReadBoolean(),
                    Still = Get(r.ReadInt32()), Chip = Get(r.ReadInt32()), ChipX = r.ReadInt32(), ChipY = r.ReadInt32(), Banner = Get(r.ReadInt32()),
                    FrameColor = r.ReadUInt32(), FrameThickness = r.ReadInt32()
                };
            scene.Held = new string[r.ReadInt32()];
            for (int i = 0; i < scene.Held.Length; i++) scene.Held[i] = r.ReadString();
            scene.Badge = Get(r.ReadInt32()); scene.BadgeX = r.ReadInt32(); scene.BadgeY = r.ReadInt32();
            // Cached images this scene never referenced are returned in dropped and removed from
            // the cache, just as the Writer forgets them.
            dropped = _images.Where(p => !used.ContainsKey(p.Key)).Select(p => p.Value).ToList();
            _images = used;
            return scene;
        }
    }
}
