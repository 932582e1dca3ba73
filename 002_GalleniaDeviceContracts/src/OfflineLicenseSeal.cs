/*
 * Seals a signed license payload so that only one holder of a P-256 device key, given one device
 * id and one USB serial, can read it, and opens such packages again. Seal signs the payload with
 * RSA-PSS, pads it, and encrypts it with AES-GCM under a key from an ephemeral ECDH agreement run
 * through HKDF. It then signs the header, ciphertext and GCM tag a second time. Parse splits raw
 * bytes into an Envelope. Open checks the outer signature, then the USB tag, then decrypts and
 * checks the inner signature, in that order.
 */
using System;
using System.Buffers.Binary;
using System.Security.Cryptography;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Version 2 encrypts the license payload for one installed device and one
/// USB stick.
/// </summary>
public static class OfflineLicenseSeal
{
    /// <summary>
    /// Written at byte 8 of every header; Parse rejects any other value.
    /// </summary>
    public const byte Version = 2;

    /// <summary>
    /// Upper bound both on a finished sealed license and on the ciphertext length that Parse
    /// accepts.
    /// </summary>
    public const int MaxBytes = 60 * 1024;

    private const int SaltLength = 16;

    /// <summary>
    /// 32 bytes serves as the HMAC-SHA256 USB tag size, the P-256 coordinate size in ExportPoint,
    /// and the AES-256 key size from HKDF.
    /// </summary>
    private const int TagLength = 32;

    /// <summary>
    /// An uncompressed P-256 point is one 0x04 prefix byte followed by two 32-byte coordinates.
    /// </summary>
    private const int PointLength = 65;

    private const int NonceLength = 12;

    private const int GcmTagLength = 16;

    /// <summary>
    /// Worked out as 8 magic + 1 version + 16 salt + 32 USB tag + 65 point + 12 nonce + 4
    /// ciphertext length = 138.
    /// </summary>
    private const int HeaderLength = 138;

    /// <summary>
    /// Payloads are padded to this granularity before sealing so the ciphertext
    /// length does not reveal the exact length of the JSON payload.
    /// </summary>
    private const int PadBlock = 1024;

    /// <summary>
    /// The first eight bytes of every header, checked byte for byte by Parse.
    /// </summary>
    private static readonly byte[] Magic = [0xC7, 0x5E, 0x91, 0x0B, 0xA4, 0x2D, 0xF3, 0x68];
    /// <summary>
    /// Each label is prepended to its input so that a USB tag, an HKDF key, an inner signature and
    /// an outer signature each come from differently prefixed data and cannot stand in for one
    /// another.
    /// </summary>
    private static readonly byte[] UsbTagLabel = System.Text.Encoding.ASCII.GetBytes("gallenia-usb-tag-v2\0");
    private static readonly byte[] KeyLabel = System.Text.Encoding.ASCII.GetBytes("gallenia-offline-v2-key\0");
    private static readonly byte[] InnerLabel = System.Text.Encoding.ASCII.GetBytes("gallenia-offline-v2-inner\0");
    private static readonly byte[] OuterLabel = System.Text.Encoding.ASCII.GetBytes("gallenia-offline-v2-outer\0");

    /// <summary>
    /// Seal and Open both apply this, so ids that differ only in surrounding whitespace or letter
    /// case derive the same key.
    /// </summary>
    public static string NormalizeDeviceId(string deviceId)
    {
        return deviceId.Trim().ToUpperInvariant();
    }

    /// <summary>
    /// Only trims, so the USB serial stays case-sensitive in both the tag and the key.
    /// </summary>
    public static string NormalizeUsbSerial(string usbSerial)
    {
        return usbSerial.Trim();
    }

    public static byte[] Seal(ReadOnlySpan<byte> payload, RSA cloudPrivateKey, string deviceSealKeySpkiBase64, string deviceId, string usbSerial)
    {
        deviceId = NormalizeDeviceId(deviceId);
        usbSerial = NormalizeUsbSerial(usbSerial);
        // The check runs after normalisation, so an all-whitespace id or serial is rejected too.
        if (deviceId.Length == 0 || usbSerial.Length == 0)
        {
            throw new ArgumentException("Device id and USB serial are required.");
        }

        // Throws unless the key is P-256; the exported point becomes part of the HKDF info.
        using var deviceSealKey = ImportSealPublicKey(deviceSealKeySpkiBase64);
        byte[] devicePoint = ExportPoint(deviceSealKey);

        byte[] innerSignature = cloudPrivateKey.SignData(Concat(InnerLabel, payload), HashAlgorithmName.SHA256, RSASignaturePadding.Pss);
        // Rounds 4-byte length + payload + 2-byte signature length + signature up to whole 1 KiB
        // blocks, then adds one more block half the time. For example, a 500-byte payload with a
        // 256-byte signature needs 762 bytes, so the plaintext becomes 1024 or 2048 bytes.
        var paddedLength = ((4 + payload.Length + 2 + innerSignature.Length + PadBlock - 1) / PadBlock) * PadBlock
                           + (PadBlock * RandomNumberGenerator.GetInt32(0, 2));
        var plaintext = new byte[paddedLength];
        try
        {
            // Filling the buffer with random bytes first leaves the padding after the signature
            // random rather than zero.
            RandomNumberGenerator.Fill(plaintext);
            BinaryPrimitives.WriteInt32BigEndian(plaintext, payload.Length);
            payload.CopyTo(plaintext.AsSpan(4));
            // The layout is [int32 payload length][payload][uint16 signature length][inner
            // signature][padding], which Open reads back the same way.
            BinaryPrimitives.WriteUInt16BigEndian(plaintext.AsSpan(4 + payload.Length), (ushort)innerSignature.Length);
            innerSignature.CopyTo(plaintext.AsSpan(6 + payload.Length));

            byte[] salt = RandomNumberGenerator.GetBytes(16);
            byte[] nonce = RandomNumberGenerator.GetBytes(NonceLength);
            using var ephemeralKey = ECDiffieHellman.Create(ECCurve.NamedCurves.nistP256);
            byte[] ephemeralPoint = ExportPoint(ephemeralKey);
            // The header carries the plaintext length, which equals the ciphertext length because
            // GCM does not change the size.
            byte[] header = BuildHeader(salt, UsbTag(salt, usbSerial), ephemeralPoint, nonce, plaintext.Length);
            // HKDF ties the key to the shared secret, the salt, the device id, the USB serial and
            // both public points, so decryption needs all of them to match.
            byte[] key = DeriveKey(ephemeralKey.DeriveRawSecretAgreement(deviceSealKey.PublicKey), salt, deviceId, usbSerial, ephemeralPoint, devicePoint);
            var ciphertext = new byte[plaintext.Length];
            var tag = new byte[GcmTagLength];
            try
            {
                using var gcm = new AesGcm(key, GcmTagLength);
                // The header is passed as associated data, so any change to the salt, USB tag,
                // point, nonce or length makes the tag check fail in Open.
                gcm.Encrypt(nonce, plaintext, ciphertext, tag, header);
            }
            finally
            {
                CryptographicOperations.ZeroMemory(key);
            }

            // The outer signature covers everything Parse later puts into Envelope.Signed: the
            // header, ciphertext and GCM tag.
            byte[] signed = Concat(header, ciphertext, tag);
            byte[] outerSignature = cloudPrivateKey.SignData(Concat(OuterLabel, signed), HashAlgorithmName.SHA256, RSASignaturePadding.Pss);
            // The signature is appended after a 2-byte big-endian length.
            var result = new byte[signed.Length + 2 + outerSignature.Length];
            signed.CopyTo(result, 0);
            BinaryPrimitives.WriteUInt16BigEndian(result.AsSpan(signed.Length), (ushort)outerSignature.Length);
            outerSignature.CopyTo(result, signed.Length + 2);
            // The size is checked only after the whole result is built, so an oversized payload
            // still costs both signatures before it throws.
            if (result.Length > MaxBytes)
            {
                throw new InvalidOperationException("Sealed license is too large.");
            }

            return result;
        }
        finally
        {
            CryptographicOperations.ZeroMemory(plaintext);
        }
    }

    /// <summary>
    /// Checks only the structure; it verifies no signature and decrypts nothing.
    /// </summary>
    public static Envelope Parse(ReadOnlySpan<byte> data)
    {
        // The minimum size is the header, the GCM tag and the 2-byte signature length.
        if (data.Length < HeaderLength + GcmTagLength + 2
            || !data.Slice(0, 8).SequenceEqual(Magic)
            || data[8] != Version)
        {
            throw new CryptographicException("Not a Gallenia license.");
        }

        int offset = 9;
        byte[] salt = Copy(data, SaltLength, ref offset);
        byte[] usbTag = Copy(data, TagLength, ref offset);
        byte[] ephemeralPublic = Copy(data, PointLength, ref offset);
        byte[] nonce = Copy(data, NonceLength, ref offset);
        int ctLength = BinaryPrimitives.ReadInt32BigEndian(data.Slice(offset, 4));
        offset += 4;
        // The ciphertext length must be a positive multiple of PadBlock, no more than MaxBytes,
        // and fit in the remaining data before the tag and signature length.
        if (ctLength <= 0 || ctLength % PadBlock != 0 || ctLength > MaxBytes || offset + ctLength + GcmTagLength + 2 > data.Length)
        {
            throw new CryptographicException("Gallenia license is damaged.");
        }

        byte[] ciphertext = Copy(data, ctLength, ref offset);
        byte[] tag = Copy(data, GcmTagLength, ref offset);
        // Everything up to here is what the outer signature covers.
        int signedEnd = offset;
        int signatureLength = BinaryPrimitives.ReadUInt16BigEndian(data.Slice(offset, 2));
        offset += 2;
        // A signature length from 256 to 1024 bytes is accepted, which fits RSA keys of 2048 to
        // 8192 bits.
        if (signatureLength < 256 || signatureLength > 1024 || offset + signatureLength > data.Length)
        {
            throw new CryptographicException("Gallenia license is damaged.");
        }

        byte[] signature = Copy(data, signatureLength, ref offset);

        // Length is the offset after the signature, i.e. how many bytes of the input the envelope
        // occupies.
        return new Envelope(
            data.Slice(0, HeaderLength).ToArray(),
            salt,
            usbTag,
            ephemeralPublic,
            nonce,
            ciphertext,
            tag,
            data.Slice(0, signedEnd).ToArray(),
            signature,
            offset);
    }

    /// <summary>
    /// Any CryptographicException raised by verification is reported as false rather than thrown.
    /// </summary>
    public static bool IsAuthentic(Envelope envelope, RSA cloudPublicKey)
    {
        try
        {
            return cloudPublicKey.VerifyData(
                Concat(OuterLabel, envelope.Signed),
                envelope.Signature,
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pss);
        }
        catch (CryptographicException)
        {
            return false;
        }
    }

    /// <summary>
    /// Recomputes the salted HMAC for the given serial and compares it in constant time, so the
    /// target stick can be checked without the device key.
    /// </summary>
    public static bool IsForUsb(Envelope envelope, string usbSerial)
    {
        return CryptographicOperations.FixedTimeEquals(UsbTag(envelope.Salt, NormalizeUsbSerial(usbSerial)), envelope.UsbTag);
    }

    /// <summary>
    /// The deviceSealKey must hold the private half of the key whose SPKI was given to Seal.
    /// </summary>
    public static byte[] Open(Envelope envelope, ECDiffieHellman deviceSealKey, string deviceId, string usbSerial, RSA cloudPublicKey)
    {
        deviceId = NormalizeDeviceId(deviceId);
        usbSerial = NormalizeUsbSerial(usbSerial);

        // Both cheap checks run before any ECDH or decryption work on the envelope contents.
        if (!IsAuthentic(envelope, cloudPublicKey))
        {
            throw new CryptographicException("License signature is not valid.");
        }

        if (!IsForUsb(envelope, usbSerial))
        {
            throw new CryptographicException("License belongs to another USB stick.");
        }

        // Rejects anything that is not a valid 65-byte uncompressed P-256 point.
        using var ephemeralKey = ImportPoint(envelope.EphemeralPublic);
        byte[] devicePoint = ExportPoint(deviceSealKey);
        byte[] key = DeriveKey(deviceSealKey.DeriveRawSecretAgreement(ephemeralKey.PublicKey), envelope.Salt, deviceId, usbSerial, envelope.EphemeralPublic, devicePoint);
        var plaintext = new byte[envelope.Ciphertext.Length];
        try
        {
            using var gcm = new AesGcm(key, GcmTagLength);
            try
            {
                // A wrong device key or device id gives a wrong AES key, and a tampered header
                // fails too; both surface here as a tag mismatch.
                gcm.Decrypt(envelope.Nonce, envelope.Ciphertext, envelope.GcmTag, plaintext, envelope.Header);
            }
            catch (AuthenticationTagMismatchException ex)
            {
                // The GCM tag is the functional device-lock test.
                throw new CryptographicException("License was sealed for another device.", ex);
            }

            // Decryption alone does not prove the layout, so each length is bounded against the
            // plaintext before it is sliced.
            int payloadLength = BinaryPrimitives.ReadInt32BigEndian(plaintext);
            if (payloadLength <= 0 || 4 + payloadLength + 2 > plaintext.Length)
            {
                throw new CryptographicException("License content is damaged.");
            }

            // The payload is copied out, so it survives the zeroing of plaintext in the finally
            // block.
            byte[] payload = plaintext.AsSpan(4, payloadLength).ToArray();
            int signatureLength = BinaryPrimitives.ReadUInt16BigEndian(plaintext.AsSpan(4 + payloadLength));
            if (4 + payloadLength + 2 + signatureLength > plaintext.Length)
            {
                throw new CryptographicException("License content is damaged.");
            }

            ReadOnlySpan<byte> innerSignature = plaintext.AsSpan(6 + payloadLength, signatureLength);
            // The inner signature covers the payload alone, separate from the outer signature over
            // the encrypted form.
            if (!cloudPublicKey.VerifyData(Concat(InnerLabel, payload), innerSignature, HashAlgorithmName.SHA256, RSASignaturePadding.Pss))
            {
                throw new CryptographicException("License content signature is not valid.");
            }

            return payload;
        }
        finally
        {
            // Runs on every path, so neither the AES key nor the decrypted buffer stays in memory
            // after a failure.
            CryptographicOperations.ZeroMemory(key);
            CryptographicOperations.ZeroMemory(plaintext);
        }
    }

    /// <summary>
    /// Returns a canonical base64 SPKI string after the same P-256 check that Seal applies.
    /// </summary>
    public static string NormalizeSealPublicKey(string spkiBase64)
    {
        using var key = ImportSealPublicKey(spkiBase64);
        return Convert.ToBase64String(key.ExportSubjectPublicKeyInfo());
    }

    /// <summary>
    /// The caller owns and must dispose the returned key; on any failure it is disposed here before
    /// the exception propagates.
    /// </summary>
    public static ECDiffieHellman ImportSealPublicKey(string spkiBase64)
    {
        var key = ECDiffieHellman.Create();
        try
        {
            key.ImportSubjectPublicKeyInfo(Convert.FromBase64String(spkiBase64.Trim()), out _);
            ECCurve curve = key.ExportParameters(false).Curve;

            // Accepts the curve if its OID is the P-256 OID or its friendly name is any of the
            // listed aliases, since platforms report the name differently.
            bool isP256 = curve.IsNamed
                          && (curve.Oid.Value == "1.2.840.10045.3.1.7"
                              || curve.Oid.FriendlyName is "nistP256" or "ECDH_P256" or "ECDSA_P256" or "prime256v1" or "secp256r1");
            if (!isP256)
            {
                throw new CryptographicException("Seal key must be P-256.");
            }

            return key;
        }
        catch
        {
            key.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Gives the same tag IsForUsb compares against, as uppercase hex, for a given salt and serial.
    /// </summary>
    public static string UsbTagHex(byte[] salt, string usbSerial) => Convert.ToHexString(UsbTag(salt, NormalizeUsbSerial(usbSerial)));

    /// <summary>
    /// HMAC-SHA256 keyed by the per-license salt, so the same serial yields a different tag in each
    /// license.
    /// </summary>
    private static byte[] UsbTag(byte[] salt, string usbSerial)
    {
        return HMACSHA256.HashData(salt, Concat(UsbTagLabel, System.Text.Encoding.UTF8.GetBytes(usbSerial)));
    }

    private static byte[] DeriveKey(byte[] shared, byte[] salt, string deviceId, string usbSerial, byte[] ephemeralPoint, byte[] devicePoint)
    {
        try
        {
            // The zero bytes separate the two strings, so a device id "AB" with serial "C" does
            // not give the same info as "A" with "BC".
            byte[] info = Concat(
                KeyLabel,
                System.Text.Encoding.UTF8.GetBytes(deviceId),
                [0x00],
                System.Text.Encoding.UTF8.GetBytes(usbSerial),
                [0x00],
                ephemeralPoint,
                devicePoint);
            // The output is a 32-byte AES-256 key; the shared secret is zeroed afterwards whether
            // derivation succeeds or throws.
            return HKDF.DeriveKey(HashAlgorithmName.SHA256, shared, TagLength, salt, info);
        }
        finally
        {
            CryptographicOperations.ZeroMemory(shared);
        }
    }

    private static byte[] BuildHeader(byte[] salt, byte[] usbTag, byte[] ephemeralPoint, byte[] nonce, int ctLength)
    {
        var header = new byte[HeaderLength];
        var span = header.AsSpan();
        Magic.CopyTo(span);
        span[8] = Version;
        int offset = 9;
        // The parts are written in the order Parse reads them; their lengths must add up to
        // HeaderLength minus the magic, version and 4-byte length.
        foreach (byte[] part in new[] { salt, usbTag, ephemeralPoint, nonce })
        {
            part.CopyTo(span[offset..]);
            offset += part.Length;
        }

        BinaryPrimitives.WriteInt32BigEndian(span[offset..], ctLength);
        return header;
    }

    /// <summary>
    /// Produces 0x04 followed by X and Y, and rejects any key whose coordinates are not 32 bytes
    /// each.
    /// </summary>
    private static byte[] ExportPoint(ECDiffieHellman key)
    {
        ECPoint point = key.ExportParameters(false).Q;
        if (point.X is null || point.X.Length != TagLength || point.Y is null || point.Y.Length != TagLength)
        {
            throw new CryptographicException("Seal key must be P-256.");
        }

        byte[] uncompressed = [0x04, .. point.X, .. point.Y];
        return uncompressed;
    }

    /// <summary>
    /// Splits bytes 1 to 32 into X and bytes 33 to 64 into Y.
    /// </summary>
    private static ECDiffieHellman ImportPoint(byte[] point)
    {
        if (point.Length != PointLength || point[0] != 0x04)
        {
            throw new CryptographicException("Gallenia license is damaged.");
        }

        var key = ECDiffieHellman.Create();
        try
        {
            key.ImportParameters(new ECParameters
            {
                Curve = ECCurve.NamedCurves.nistP256,
                Q = new ECPoint { X = point[1..33], Y = point[33..] },
            });
            return key;
        }
        catch (Exception ex) when (ex is not CryptographicException)
        {
            key.Dispose();
            throw new CryptographicException("Gallenia license is damaged.", ex);
        }
        catch
        {
            key.Dispose();
            throw;
        }
    }

    /// <summary>
    /// Sizes the buffer in a first pass and copies in a second, so it allocates once.
    /// </summary>
    private static byte[] Concat(params ReadOnlySpan<byte[]> parts)
    {
        int length = 0;
        foreach (byte[] part in parts)
        {
            length += part.Length;
        }

        var result = new byte[length];
        int offset = 0;
        foreach (byte[] part in parts)
        {
            part.CopyTo(result, offset);
            offset += part.Length;
        }

        return result;
    }

    /// <summary>
    /// Builds label followed by data, the form in which every signed or HMAC input is prefixed.
    /// </summary>
    private static byte[] Concat(byte[] label, ReadOnlySpan<byte> data)
    {
        var result = new byte[label.Length + data.Length];
        label.CopyTo(result, 0);
        data.CopyTo(result.AsSpan(label.Length));
        return result;
    }

    /// <summary>
    /// Returns a copy of the next length bytes and moves offset past them, so successive calls walk
    /// the buffer in order.
    /// </summary>
    private static byte[] Copy(ReadOnlySpan<byte> source, int length, ref int offset)
    {
        var result = source.Slice(offset, length).ToArray();
        offset += length;
        return result;
    }

    /// <summary>
    /// Parse fills this; Header is the GCM associated data, Signed is the outer-signed bytes, and
    /// Length is the number of input bytes consumed.
    /// </summary>
    public sealed record Envelope(
        byte[] Header,
        byte[] Salt,
        byte[] UsbTag,
        byte[] EphemeralPublic,
        byte[] Nonce,
        byte[] Ciphertext,
        byte[] GcmTag,
        byte[] Signed,
        byte[] Signature,
        int Length);
}
