// Stand-in for Mirror's NetworkWriter, Writer<T> and NetworkWriterExtensions: own code, written from the calls of
// src/Mirror/GeneratedNetworkCode.cs. A little-endian binary encoding; NetworkReader reads each value back.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Mirror
{
    public static class Writer<T>
    {
        public static Action<NetworkWriter, T> write;
    }

    public class NetworkWriter
    {
        byte[] buffer = new byte[1500];
        int position;

        public int Position { get => position; set { Reserve(value); position = value; } }
        public byte[] ToArray() { byte[] result = new byte[position]; Array.Copy(buffer, result, position); return result; }

        void Reserve(int size) { if (size > buffer.Length) Array.Resize(ref buffer, Math.Max(size, buffer.Length * 2)); }
        internal Span<byte> Take(int count)
        {
            Reserve(position + count);
            Span<byte> span = new Span<byte>(buffer, position, count);
            position += count;
            return span;
        }
        internal void WriteBytes(byte[] array, int offset, int count) => new ReadOnlySpan<byte>(array, offset, count).CopyTo(Take(count));

        /// <summary>
        /// A type with no registered writer throws InvalidOperationException here, unlike Mirror,
        /// which logs an error and writes nothing for that value.
        /// </summary>
        public void Write<T>(T value)
        {
            Action<NetworkWriter, T> writer = Writer<T>.write;
            if (writer == null) throw new InvalidOperationException("No writer found for " + typeof(T) + ". Use a type supported by Mirror or define a custom writer extension for " + typeof(T) + ".");
            writer(this, value);
        }
    }

    public static class NetworkWriterExtensions
    {
        static readonly UTF8Encoding encoding = new UTF8Encoding(false, true);

        static void WriteNullable<T>(NetworkWriter writer, T? value, Action<NetworkWriter, T> write) where T : struct
        {
            writer.WriteBool(value.HasValue);
            if (value.HasValue) write(writer, value.Value);
        }

        public static void WriteByte(this NetworkWriter writer, byte value) => writer.Take(1)[0] = value;
        public static void WriteByteNullable(this NetworkWriter writer, byte? value) => WriteNullable(writer, value, WriteByte);
        public static void WriteSByte(this NetworkWriter writer, sbyte value) => writer.WriteByte((byte)value);
        public static void WriteSByteNullable(this NetworkWriter writer, sbyte? value) => WriteNullable(writer, value, WriteSByte);
        public static void WriteChar(this NetworkWriter writer, char value) => writer.WriteUShort(value);
        public static void WriteCharNullable(this NetworkWriter writer, char? value) => WriteNullable(writer, value, WriteChar);
        public static void WriteBool(this NetworkWriter writer, bool value) => writer.WriteByte((byte)(value ? 1 : 0));
        public static void WriteBoolNullable(this NetworkWriter writer, bool? value) => WriteNullable(writer, value, WriteBool);
        public static void WriteShort(this NetworkWriter writer, short value) => BinaryPrimitives.WriteInt16LittleEndian(writer.Take(2), value);
        public static void WriteShortNullable(this NetworkWriter writer, short? value) => WriteNullable(writer, value, WriteShort);
        public static void WriteUShort(this NetworkWriter writer, ushort value) => BinaryPrimitives.WriteUInt16LittleEndian(writer.Take(2), value);
        public static void WriteUShortNullable(this NetworkWriter writer, ushort? value) => WriteNullable(writer, value, WriteUShort);
        public static void WriteInt(this NetworkWriter writer, int value) => BinaryPrimitives.WriteInt32LittleEndian(writer.Take(4), value);
        public static void WriteIntNullable(this NetworkWriter writer, int? value) => WriteNullable(writer, value, WriteInt);
        public static void WriteUInt(this NetworkWriter writer, uint value) => BinaryPrimitives.WriteUInt32LittleEndian(writer.Take(4), value);
        public static void WriteUIntNullable(this NetworkWriter writer, uint? value) => WriteNullable(writer, value, WriteUInt);
        public static void WriteLong(this NetworkWriter writer, long value) => BinaryPrimitives.WriteInt64LittleEndian(writer.Take(8), value);
        public static void WriteLongNullable(this NetworkWriter writer, long? value) => WriteNullable(writer, value, WriteLong);
        public static void WriteULong(this NetworkWriter writer, ulong value) => BinaryPrimitives.WriteUInt64LittleEndian(writer.Take(8), value);
        public static void WriteULongNullable(this NetworkWriter writer, ulong? value) => WriteNullable(writer, value, WriteULong);
        public static void WriteFloat(this NetworkWriter writer, float value) => BinaryPrimitives.WriteSingleLittleEndian(writer.Take(4), value);
        public static void WriteFloatNullable(this NetworkWriter writer, float? value) => WriteNullable(writer, value, WriteFloat);
        public static void WriteDouble(this NetworkWriter writer, double value) => BinaryPrimitives.WriteDoubleLittleEndian(writer.Take(8), value);
        public static void WriteDoubleNullable(this NetworkWriter writer, double? value) => WriteNullable(writer, value, WriteDouble);
        public static void WriteDecimal(this NetworkWriter writer, decimal value) { foreach (int part in decimal.GetBits(value)) writer.WriteInt(part); }
        public static void WriteDecimalNullable(this NetworkWriter writer, decimal? value) => WriteNullable(writer, value, WriteDecimal);

        // size as ushort (0 = null, else byte count + 1), then UTF-8 bytes
        public static void WriteString(this NetworkWriter writer, string value)
        {
            if (value == null) { writer.WriteUShort(0); return; }
            int size = encoding.GetByteCount(value);
            if (size >= ushort.MaxValue) throw new IndexOutOfRangeException("NetworkWriter.WriteString - Value too long: " + size + " bytes. Limit: " + (ushort.MaxValue - 1) + " bytes");
            writer.WriteUShort((ushort)(size + 1));
            encoding.GetBytes(value, writer.Take(size));
        }

        // count as uint (0 = null, else count + 1), then the bytes
        public static void WriteBytesAndSize(this NetworkWriter writer, byte[] value)
        {
            if (value == null) { writer.WriteUInt(0); return; }
            writer.WriteUInt(checked((uint)value.Length + 1));
            writer.WriteBytes(value, 0, value.Length);
        }
        public static void WriteBytesAndSizeSegment(this NetworkWriter writer, ArraySegment<byte> value)
        {
            if (value.Array == null) { writer.WriteUInt(0); return; }
            writer.WriteUInt(checked((uint)value.Count + 1));
            writer.WriteBytes(value.Array, value.Offset, value.Count);
        }

        public static void WriteVector2(this NetworkWriter writer, Vector2 value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); }
        public static void WriteVector2Nullable(this NetworkWriter writer, Vector2? value) => WriteNullable(writer, value, WriteVector2);
        public static void WriteVector3(this NetworkWriter writer, Vector3 value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.z); }
        public static void WriteVector3Nullable(this NetworkWriter writer, Vector3? value) => WriteNullable(writer, value, WriteVector3);
        public static void WriteVector4(this NetworkWriter writer, Vector4 value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.z); writer.WriteFloat(value.w); }
        public static void WriteVector4Nullable(this NetworkWriter writer, Vector4? value) => WriteNullable(writer, value, WriteVector4);
        public static void WriteVector2Int(this NetworkWriter writer, Vector2Int value) { writer.WriteInt(value.x); writer.WriteInt(value.y); }
        public static void WriteVector2IntNullable(this NetworkWriter writer, Vector2Int? value) => WriteNullable(writer, value, WriteVector2Int);
        public static void WriteVector3Int(this NetworkWriter writer, Vector3Int value) { writer.WriteInt(value.x); writer.WriteInt(value.y); writer.WriteInt(value.z); }
        public static void WriteVector3IntNullable(this NetworkWriter writer, Vector3Int? value) => WriteNullable(writer, value, WriteVector3Int);
        public static void WriteColor(this NetworkWriter writer, Color value) { writer.WriteFloat(value.r); writer.WriteFloat(value.g); writer.WriteFloat(value.b); writer.WriteFloat(value.a); }
        public static void WriteColorNullable(this NetworkWriter writer, Color? value) => WriteNullable(writer, value, WriteColor);
        public static void WriteColor32(this NetworkWriter writer, Color32 value) { writer.WriteByte(value.r); writer.WriteByte(value.g); writer.WriteByte(value.b); writer.WriteByte(value.a); }
        public static void WriteColor32Nullable(this NetworkWriter writer, Color32? value) => WriteNullable(writer, value, WriteColor32);
        public static void WriteQuaternion(this NetworkWriter writer, Quaternion value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.z); writer.WriteFloat(value.w); }
        public static void WriteQuaternionNullable(this NetworkWriter writer, Quaternion? value) => WriteNullable(writer, value, WriteQuaternion);
        public static void WriteRect(this NetworkWriter writer, Rect value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.width); writer.WriteFloat(value.height); }
        public static void WriteRectNullable(this NetworkWriter writer, Rect? value) => WriteNullable(writer, value, WriteRect);
        public static void WritePlane(this NetworkWriter writer, Plane value) { writer.WriteVector3(value.normal); writer.WriteFloat(value.distance); }
        public static void WritePlaneNullable(this NetworkWriter writer, Plane? value) => WriteNullable(writer, value, WritePlane);
        public static void WriteRay(this NetworkWriter writer, Ray value) { writer.WriteVector3(value.origin); writer.WriteVector3(value.direction); }
        public static void WriteRayNullable(this NetworkWriter writer, Ray? value) => WriteNullable(writer, value, WriteRay);
        public static void WriteMatrix4x4(this NetworkWriter writer, Matrix4x4 value) { for (int i = 0; i < 16; i++) writer.WriteFloat(value[i]); }
        public static void WriteMatrix4x4Nullable(this NetworkWriter writer, Matrix4x4? value) => WriteNullable(writer, value, WriteMatrix4x4);
        public static void WriteGuid(this NetworkWriter writer, Guid value) { if (!value.TryWriteBytes(writer.Take(16))) throw new InvalidOperationException("Guid"); }
        public static void WriteGuidNullable(this NetworkWriter writer, Guid? value) => WriteNullable(writer, value, WriteGuid);

        // network objects go as their netId (0 = null or not spawned); the reader looks them up in NetworkClient.spawned
        public static void WriteNetworkIdentity(this NetworkWriter writer, NetworkIdentity value) => writer.WriteUInt(value != null ? value.netId : 0);
        public static void WriteNetworkBehaviour(this NetworkWriter writer, NetworkBehaviour value)
        {
            uint netId = value != null ? value.netId : 0;
            writer.WriteUInt(netId);
            if (netId != 0) writer.WriteByte(value.ComponentIndex);
        }
        public static void WriteTransform(this NetworkWriter writer, Transform value) => writer.WriteNetworkIdentity(value != null ? IdentityOf(value.gameObject) : null);
        public static void WriteGameObject(this NetworkWriter writer, GameObject value) => writer.WriteNetworkIdentity(value != null ? IdentityOf(value) : null);
        static NetworkIdentity IdentityOf(GameObject go)
        {
            NetworkIdentity identity = go.GetComponent<NetworkIdentity>();
            if (identity == null) Debug.LogWarning("NetworkWriter " + go + " has no NetworkIdentity");
            return identity;
        }

        public static void WriteUri(this NetworkWriter writer, Uri value) => writer.WriteString(value?.OriginalString);

        // Textures and sprites hold no pixels in the engine stand-in: in one process they go as an index into a
        // table of the objects written so far (-1 = null), and are read back as the same object.
        static readonly List<UnityEngine.Object> assets = new List<UnityEngine.Object>();
        static readonly Dictionary<UnityEngine.Object, int> assetIndex = new Dictionary<UnityEngine.Object, int>(ReferenceEqualityComparer.Instance);
        /// <summary>
        /// The lookup goes by reference identity, so writing the same object twice gives the same
        /// index, and the table only grows until ResetAssets empties it.
        /// </summary>
        static void WriteAsset(NetworkWriter writer, UnityEngine.Object value)
        {
            if (value == null) { writer.WriteInt(-1); return; }
            if (!assetIndex.TryGetValue(value, out int index)) { index = assets.Count; assets.Add(value); assetIndex[value] = index; }
            writer.WriteInt(index);
        }
        /// <summary>
        /// After ResetAssets, an index written earlier throws here unless new objects have refilled
        /// the table past it, in which case it gives whichever object now holds that slot.
        /// </summary>
        internal static UnityEngine.Object ReadAsset(NetworkReader reader)
        {
            int index = reader.ReadInt();
            if (index == -1) return null;
            if (index < 0 || index >= assets.Count) throw new InvalidOperationException("NetworkReader: unknown asset index " + index);
            return assets[index];
        }
        internal static void ResetAssets() { assets.Clear(); assetIndex.Clear(); }
        /// <summary>
        /// Mirror writes a texture's pixel data and size so that a receiver can build a new
        /// texture; this stub writes a four-byte table index, which only ReadAsset in the same
        /// process can turn back into the texture.
        /// </summary>
        public static void WriteTexture2D(this NetworkWriter writer, Texture2D value) => WriteAsset(writer, value);
        /// <summary>
        /// Mirror writes a sprite as its texture, rect and pivot; this stub writes a four-byte
        /// table index instead, and ReadAsset gives back the same Sprite object rather than a new
        /// one built from those parts.
        /// </summary>
        public static void WriteSprite(this NetworkWriter writer, Sprite value) => WriteAsset(writer, value);
    }
}
