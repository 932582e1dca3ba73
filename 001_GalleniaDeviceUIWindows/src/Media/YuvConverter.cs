using System;
using System.Runtime.CompilerServices;
using System.Runtime.Intrinsics;
using System.Runtime.Intrinsics.X86;

namespace Gallenia.Device.UI.Windows.Media;

/// <summary>I420 → RGBA for the one surface the decoder writes.
///
/// The arithmetic is BT.709 in an integer Q8 form, with one table set for the
/// limited range real streams carry and one for full-range ones: eight pixels a
/// step where the processor allows it, the chroma bytes loaded once, the chroma
/// terms added to each luma separately so the vector path gives the scalar
/// loop's result.</summary>
internal static class YuvConverter
{
    /// <summary>Headroom on either side of 0..255 in the clip table.</summary>
    private const int ClipOffset = 512;

    /// <summary>Which path <see cref="I420ToRgba"/> takes: <c>"avx2"</c> when the
    /// processor supports AVX2, <c>"scalar"</c> otherwise.</summary>
    public static string Path => Avx2.IsSupported ? "avx2" : "scalar";

    private static readonly Tables Limited = new(full: false);

    private static readonly Tables Full = new(full: true);

    private static readonly byte[] Clip = BuildClip();

    private static byte[] BuildClip()
    {
        // Indices cover sums of −512..1023 after the shift. Limited range reaches −289 (blue, Y=0,
        // U=0) and 547 (blue, Y=255, U=255), so every clip[r >> 8] stays in bounds.
        var clip = new byte[ClipOffset + 512 + ClipOffset];
        for (var i = 0; i < clip.Length; i++) clip[i] = (byte)Math.Clamp(i - ClipOffset, 0, 255);
        return clip;
    }

    private sealed class Tables
    {
        public readonly int[] Y = new int[256], Rv = new int[256], Gu = new int[256], Gv = new int[256], Bu = new int[256];

        public Tables(bool full)
        {
            for (var i = 0; i < 256; i++)
            {
                var c = i - 128;
                if (full)
                {
                    // full range
                    Y[i] = (i << 8) + 128;
                    Rv[i] = 403 * c;
                    Gu[i] = 48 * c;
                    Gv[i] = 120 * c;
                    Bu[i] = 475 * c;
                }
                else
                {
                    // limited range
                    Y[i] = 298 * (i - 16) + 128;
                    Rv[i] = 459 * c;
                    Gu[i] = 55 * c;
                    Gv[i] = 136 * c;
                    Bu[i] = 541 * c;
                }
            }
        }
    }

    /// <summary>I420 → RGBA, eight pixels a step when the processor reports
    /// <see cref="Avx2"/>, the scalar loop otherwise.</summary>
    public static unsafe void I420ToRgba(
        byte* y, int yStride, byte* u, int uStride, byte* v, int vStride,
        byte* dst, int dstStride, int width, int height, bool fullRange)
    {
        if (Avx2.IsSupported)
        {
            I420ToRgbaAvx2(y, yStride, u, uStride, v, vStride, dst, dstStride, width, height, fullRange);
            return;
        }
        I420ToRgbaScalar(y, yStride, u, uStride, v, vStride, dst, dstStride, width, height, fullRange);
    }

    /// <summary>Eight pixels a step: luma widened to int32 lanes, the four chroma
    /// bytes of each plane loaded as one dword and spread to their pairs by a lane
    /// permute, the same sums as the scalar tables, clamped to 0..255 and packed to
    /// RGBA. A width that is not a multiple of eight finishes through the scalar
    /// loop.</summary>
    private static unsafe void I420ToRgbaAvx2(
        byte* y, int yStride, byte* u, int uStride, byte* v, int vStride,
        byte* dst, int dstStride, int width, int height, bool fullRange)
    {
        // The offset folds the limited table's luma into one multiply-add: 298·(i−16)+128 = 298·i
        // − 4640. Full range is 256·i + 128, the same as (i << 8) + 128 in the table.
        var (ya, offset, rv, gu, gv, bu) = fullRange
            ? (256, 128, 403, 48, 120, 475)
            : (298, -4640, 459, 55, 136, 541);

        var vYa = Vector256.Create(ya);
        var vOffset = Vector256.Create(offset);
        var vRv = Vector256.Create(rv);
        var vGu = Vector256.Create(gu);
        var vGv = Vector256.Create(gv);
        var vBu = Vector256.Create(bu);
        var bias = Vector256.Create(128);
        var max = Vector256.Create(255);
        var opaque = Vector256.Create(unchecked((int)0xFF000000));
        // Lanes 0..7 take chroma samples 0,0,1,1,2,2,3,3, so each sample serves two neighbouring
        // pixels, as in the scalar pair loop.
        var pairs = Vector256.Create(0, 0, 1, 1, 2, 2, 3, 3);
        // For example, width 1366 gives 1360 vector pixels and six for the scalar tail.
        var wide = width & ~7;

        for (var row = 0; row < height; row++)
        {
            var yp = y + row * yStride;
            // Each chroma row serves two luma rows.
            var up = u + (row >> 1) * uStride;
            var vp = v + (row >> 1) * vStride;
            var d = (uint*)(dst + row * dstStride);
            var x = 0;
            for (; x < wide; x += 8)
            {
                var yv = Avx2.ConvertToVector256Int32(yp + x);
                // Four bytes from each chroma plane cover the eight pixels. Since x + 8 ≤ width,
                // the read ends within the chroma row.
                var uw = *(int*)(up + (x >> 1));
                var vw = *(int*)(vp + (x >> 1));
                var uv = Avx2.ConvertToVector256Int32(Vector128.CreateScalar(uw).AsByte()) - bias;
                var vv = Avx2.ConvertToVector256Int32(Vector128.CreateScalar(vw).AsByte()) - bias;
                uv = Avx2.PermuteVar8x32(uv, pairs);
                vv = Avx2.PermuteVar8x32(vv, pairs);

                var t = Avx2.MultiplyLow(yv, vYa) + vOffset;
                var r = Avx2.ShiftRightArithmetic(t + Avx2.MultiplyLow(vv, vRv), 8);
                var g = Avx2.ShiftRightArithmetic(t - Avx2.MultiplyLow(uv, vGu) - Avx2.MultiplyLow(vv, vGv), 8);
                var b = Avx2.ShiftRightArithmetic(t + Avx2.MultiplyLow(uv, vBu), 8);
                // Arithmetic shift then min/max gives the same values as the scalar loop's >> 8
                // and clip table.
                r = Avx2.Min(Avx2.Max(r, Vector256<int>.Zero), max);
                g = Avx2.Min(Avx2.Max(g, Vector256<int>.Zero), max);
                b = Avx2.Min(Avx2.Max(b, Vector256<int>.Zero), max);

                // R in the low byte, then G and B, alpha in the top byte: RGBA in memory on a
                // little-endian processor.
                var pixel = r | (Avx2.ShiftLeftLogical(g, 8) | Avx2.ShiftLeftLogical(b, 16)) | opaque;
                Avx.Store((int*)d + x, pixel);
            }
            // x is a multiple of eight here, so x >> 1 is the tail's first chroma sample. Height 1
            // keeps the scalar loop on this row's already offset pointers.
            if (x < width)
                I420ToRgbaScalar(yp + x, yStride, up + (x >> 1), uStride, vp + (x >> 1), vStride,
                    (byte*)(d + x), dstStride, width - x, 1, fullRange);
        }
    }

    private static unsafe void I420ToRgbaScalar(
        byte* y, int yStride, byte* u, int uStride, byte* v, int vStride,
        byte* dst, int dstStride, int width, int height, bool fullRange)
    {
        var t = fullRange ? Full : Limited;
        fixed (int* lumaTable = t.Y, rvTable = t.Rv, guTable = t.Gu, gvTable = t.Gv, buTable = t.Bu)
        fixed (byte* clip = Clip)
        {
            // c points at the entry for 0, so negative indices down to −512 are valid.
            byte* c = clip + ClipOffset;
            for (var row = 0; row < height; row++)
            {
                var yp = y + row * yStride;
                var up = u + (row >> 1) * uStride;
                var vp = v + (row >> 1) * vStride;
                var d = (uint*)(dst + row * dstStride);
                var x = 0;
                for (; x + 1 < width; x += 2)
                {
                    // The chroma terms are shared by the pair; each is added to
                    // each luma separately.
                    var cb = up[x >> 1];
                    var cr = vp[x >> 1];
                    var rChroma = rvTable[cr];
                    var gChroma = guTable[cb] + gvTable[cr];
                    var bChroma = buTable[cb];
                    var lum = lumaTable[yp[x]];
                    d[x] = Pack(c, lum + rChroma, lum - gChroma, lum + bChroma);
                    lum = lumaTable[yp[x + 1]];
                    d[x + 1] = Pack(c, lum + rChroma, lum - gChroma, lum + bChroma);
                }
                // An odd width leaves one last pixel, whose chroma sample is at x >> 1.
                if (x < width)
                {
                    var cb = up[x >> 1];
                    var cr = vp[x >> 1];
                    var lum = lumaTable[yp[x]];
                    d[x] = Pack(c, lum + rvTable[cr], lum - guTable[cb] - gvTable[cr], lum + buTable[cb]);
                }
            }
        }
    }

    /// <summary>One pixel from its Q8 sums: each channel shifted down by 8,
    /// clamped through the clip table, with alpha opaque.</summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static unsafe uint Pack(byte* clip, int r, int g, int b) =>
        (uint)(clip[r >> 8] | clip[g >> 8] << 8 | clip[b >> 8] << 16) | 0xFF000000u;
}
