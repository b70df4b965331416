// Stand-in for Mirror's NetworkReader, Reader<T> and NetworkReaderExtensions: own code, written from the calls of
// src/Mirror/GeneratedNetworkCode.cs. Each read is the mirror of its NetworkWriterExtensions write.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;
using UnityEngine;

namespace Mirror
{
    public static class Reader<T>
    {
        public static Func<NetworkReader, T> read;
    }

    public class NetworkReader
    {
        readonly ArraySegment<byte> buffer;
        int position;

        public NetworkReader(byte[] bytes) : this(new ArraySegment<byte>(bytes)) { }
        public NetworkReader(ArraySegment<byte> segment) { buffer = segment; }

        public int Position { get => position; set => position = value; }
        internal int Length => buffer.Count;
        public int Remaining => Length - position;

        internal ArraySegment<byte> TakeSegment(int count)
        {
            if (count < 0 || Remaining < count) throw new EndOfStreamException("ReadBytes can't read " + count + " bytes because it would read past the end of the stream. " + this);
            ArraySegment<byte> segment = new ArraySegment<byte>(buffer.Array, buffer.Offset + position, count);
            position += count;
            return segment;
        }
        internal ReadOnlySpan<byte> Take(int count) => TakeSegment(count).AsSpan();
        internal byte[] ReadBytes(int count) => Take(count).ToArray();

        public T Read<T>()
        {
            Func<NetworkReader, T> reader = Reader<T>.read;
            if (reader == null) throw new InvalidOperationException("No reader found for " + typeof(T) + ". Use a type supported by Mirror or define a custom reader extension for " + typeof(T) + ".");
            return reader(this);
        }

        public override string ToString() => "[" + BitConverter.ToString(buffer.Array ?? Array.Empty<byte>(), buffer.Offset, buffer.Count) + " @ " + position + "/" + Length + "]";
    }

    public static class NetworkReaderExtensions
    {
        static readonly UTF8Encoding encoding = new UTF8Encoding(false, true);

        static T? ReadNullable<T>(NetworkReader reader, Func<NetworkReader, T> read) where T : struct => reader.ReadBool() ? read(reader) : default(T?);

        public static byte ReadByte(this NetworkReader reader) => reader.Take(1)[0];
        public static byte? ReadByteNullable(this NetworkReader reader) => ReadNullable(reader, ReadByte);
        public static sbyte ReadSByte(this NetworkReader reader) => (sbyte)reader.ReadByte();
        public static sbyte? ReadSByteNullable(this NetworkReader reader) => ReadNullable(reader, ReadSByte);
        public static char ReadChar(this NetworkReader reader) => (char)reader.ReadUShort();
        public static char? ReadCharNullable(this NetworkReader reader) => ReadNullable(reader, ReadChar);
        public static bool ReadBool(this NetworkReader reader) => reader.ReadByte() != 0;
        public static bool? ReadBoolNullable(this NetworkReader reader) => ReadNullable(reader, ReadBool);
        public static short ReadShort(this NetworkReader reader) => BinaryPrimitives.ReadInt16LittleEndian(reader.Take(2));
        public static short? ReadShortNullable(this NetworkReader reader) => ReadNullable(reader, ReadShort);
        public static ushort ReadUShort(this NetworkReader reader) => BinaryPrimitives.ReadUInt16LittleEndian(reader.Take(2));
        public static ushort? ReadUShortNullable(this NetworkReader reader) => ReadNullable(reader, ReadUShort);
        public static int ReadInt(this NetworkReader reader) => BinaryPrimitives.ReadInt32LittleEndian(reader.Take(4));
        public static int? ReadIntNullable(this NetworkReader reader) => ReadNullable(reader, ReadInt);
        public static uint ReadUInt(this NetworkReader reader) => BinaryPrimitives.ReadUInt32LittleEndian(reader.Take(4));
        public static uint? ReadUIntNullable(this NetworkReader reader) => ReadNullable(reader, ReadUInt);
        public static long ReadLong(this NetworkReader reader) => BinaryPrimitives.ReadInt64LittleEndian(reader.Take(8));
        public static long? ReadLongNullable(this NetworkReader reader) => ReadNullable(reader, ReadLong);
        public static ulong ReadULong(this NetworkReader reader) => BinaryPrimitives.ReadUInt64LittleEndian(reader.Take(8));
        public static ulong? ReadULongNullable(this NetworkReader reader) => ReadNullable(reader, ReadULong);
        public static float ReadFloat(this NetworkReader reader) => BinaryPrimitives.ReadSingleLittleEndian(reader.Take(4));
        public static float? ReadFloatNullable(this NetworkReader reader) => ReadNullable(reader, ReadFloat);
        public static double ReadDouble(this NetworkReader reader) => BinaryPrimitives.ReadDoubleLittleEndian(reader.Take(8));
        public static double? ReadDoubleNullable(this NetworkReader reader) => ReadNullable(reader, ReadDouble);
        public static decimal ReadDecimal(this NetworkReader reader) => new decimal(new[] { reader.ReadInt(), reader.ReadInt(), reader.ReadInt(), reader.ReadInt() });
        public static decimal? ReadDecimalNullable(this NetworkReader reader) => ReadNullable(reader, ReadDecimal);

        public static string ReadString(this NetworkReader reader)
        {
            ushort size = reader.ReadUShort();
            return size == 0 ? null : encoding.GetString(reader.Take(size - 1));
        }

        public static byte[] ReadBytesAndSize(this NetworkReader reader)
        {
            uint count = reader.ReadUInt();
            return count == 0 ? null : reader.ReadBytes(checked((int)(count - 1)));
        }
        public static ArraySegment<byte> ReadBytesAndSizeSegment(this NetworkReader reader)
        {
            uint count = reader.ReadUInt();
            return count == 0 ? default : reader.TakeSegment(checked((int)(count - 1)));
        }

        public static Vector2 ReadVector2(this NetworkReader reader) => new Vector2(reader.ReadFloat(), reader.ReadFloat());
        public static Vector2? ReadVector2Nullable(this NetworkReader reader) => ReadNullable(reader, ReadVector2);
        public static Vector3 ReadVector3(this NetworkReader reader) => new Vector3(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Vector3? ReadVector3Nullable(this NetworkReader reader) => ReadNullable(reader, ReadVector3);
        public static Vector4 ReadVector4(this NetworkReader reader) => new Vector4(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Vector4? ReadVector4Nullable(this NetworkReader reader) => ReadNullable(reader, ReadVector4);
        public static Vector2Int ReadVector2Int(this NetworkReader reader) => new Vector2Int(reader.ReadInt(), reader.ReadInt());
        public static Vector2Int? ReadVector2IntNullable(this NetworkReader reader) => ReadNullable(reader, ReadVector2Int);
        public static Vector3Int ReadVector3Int(this NetworkReader reader) => new Vector3Int(reader.ReadInt(), reader.ReadInt(), reader.ReadInt());
        public static Vector3Int? ReadVector3IntNullable(this NetworkReader reader) => ReadNullable(reader, ReadVector3Int);
        public static Color ReadColor(this NetworkReader reader) => new Color(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Color? ReadColorNullable(this NetworkReader reader) => ReadNullable(reader, ReadColor);
        public static Color32 ReadColor32(this NetworkReader reader) => new Color32(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
        public static Color32? ReadColor32Nullable(this NetworkReader reader) => ReadNullable(reader, ReadColor32);
        public static Quaternion ReadQuaternion(this NetworkReader reader) => new Quaternion(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Quaternion? ReadQuaternionNullable(this NetworkReader reader) => ReadNullable(reader, ReadQuaternion);
        public static Rect ReadRect(this NetworkReader reader) => new Rect(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Rect? ReadRectNullable(this NetworkReader reader) => ReadNullable(reader, ReadRect);
        /// <summary>
        /// Mirror reads a plane with new Plane(normal, distance), and that constructor normalizes
        /// the normal. Setting the field directly here keeps the normal exactly as read.
        /// </summary>
        public static Plane ReadPlane(this NetworkReader reader) { Plane p = default; p.normal = reader.ReadVector3(); p.distance = reader.ReadFloat(); return p; }
        public static Plane? ReadPlaneNullable(this NetworkReader reader) => ReadNullable(reader, ReadPlane);
        public static Ray ReadRay(this NetworkReader reader) => new Ray(reader.ReadVector3(), reader.ReadVector3());
        public static Ray? ReadRayNullable(this NetworkReader reader) => ReadNullable(reader, ReadRay);
        /// <summary>
        /// Unity's single-index accessor on Matrix4x4 is column-major (index 1 is m10), so this
        /// reads m00, m10, m20, m30, m01 and so on. Mirror's reader fills m00, m01, m02, m03, m10
        /// row by row.
        /// </summary>
        public static Matrix4x4 ReadMatrix4x4(this NetworkReader reader) { Matrix4x4 m = default; for (int i = 0; i < 16; i++) m[i] = reader.ReadFloat(); return m; }
        public static Matrix4x4? ReadMatrix4x4Nullable(this NetworkReader reader) => ReadNullable(reader, ReadMatrix4x4);
        public static Guid ReadGuid(this NetworkReader reader) => new Guid(reader.Take(16));
        public static Guid? ReadGuidNullable(this NetworkReader reader) => ReadNullable(reader, ReadGuid);

        public static NetworkIdentity ReadNetworkIdentity(this NetworkReader reader)
        {
            uint netId = reader.ReadUInt();
            return netId != 0 && NetworkClient.spawned.TryGetValue(netId, out NetworkIdentity identity) ? identity : null;
        }
        public static NetworkBehaviour ReadNetworkBehaviour(this NetworkReader reader)
        {
            uint netId = reader.ReadUInt();
            if (netId == 0) return null;
            byte index = reader.ReadByte();
            if (!NetworkClient.spawned.TryGetValue(netId, out NetworkIdentity identity) || identity == null) return null;
            NetworkBehaviour[] behaviours = identity.NetworkBehaviours;
            return index < behaviours.Length ? behaviours[index] : null;
        }
        public static T ReadNetworkBehaviour<T>(this NetworkReader reader) where T : NetworkBehaviour => reader.ReadNetworkBehaviour() as T;
        public static NetworkBehaviour.NetworkBehaviourSyncVar ReadNetworkBehaviourSyncVar(this NetworkReader reader)
        {
            uint netId = reader.ReadUInt();
            return netId == 0 ? default : new NetworkBehaviour.NetworkBehaviourSyncVar(netId, reader.ReadByte());
        }
        public static Transform ReadTransform(this NetworkReader reader) { NetworkIdentity identity = reader.ReadNetworkIdentity(); return identity != null ? identity.transform : null; }
        public static GameObject ReadGameObject(this NetworkReader reader) { NetworkIdentity identity = reader.ReadNetworkIdentity(); return identity != null ? identity.gameObject : null; }

        public static Uri ReadUri(this NetworkReader reader) { string s = reader.ReadString(); return string.IsNullOrWhiteSpace(s) ? null : new Uri(s); }

        /// <summary>
        /// Mirror builds a new Texture2D from its size and its Color32 pixels. This stub reads it
        /// through NetworkWriterExtensions.ReadAsset instead.
        /// </summary>
        public static Texture2D ReadTexture2D(this NetworkReader reader) => NetworkWriterExtensions.ReadAsset(reader) as Texture2D;
        /// <summary>
        /// Mirror builds a Sprite with Sprite.Create from a texture, rect and pivot that it reads.
        /// This stub takes it from NetworkWriterExtensions.ReadAsset instead.
        /// </summary>
        public static Sprite ReadSprite(this NetworkReader reader) => NetworkWriterExtensions.ReadAsset(reader) as Sprite;
    }
}
