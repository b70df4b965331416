/*
 * Registers one encoder and one decoder per supported type in the static per-type slots
 * Writer<T>.write and Reader<T>.read, and supplies the hand-laid encoders and decoders for
 * Mirror's message structs and this game's enums and gun assets. Built-in and Unity value types
 * are pointed at the library's NetworkWriterExtensions and NetworkReaderExtensions. The message
 * and game types are pointed at the _Write_ and _Read_ pairs further down. The stream carries no
 * field names or tags, so each _Read_ method must consume exactly the fields, widths and order its
 * _Write_ partner produced. Enums travel as a cast int or byte, and the two asset types lead with
 * a presence bool.
 */
using System;
using Mirror;
using UnityEngine;

namespace Mirror
{
    /// <summary>
    /// Static holder for the registration method and every custom encoder and decoder; it keeps no
    /// state of its own beyond what it assigns into the Writer&lt;T&gt; and Reader&lt;T&gt; slots.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public static class GeneratedNetworkCode
    {
        /// <summary>
        /// Unity calls this once before the first scene loads, so all slots are filled before any
        /// scene object can send or receive data. Anything that serializes a type before this has
        /// run finds its slot unassigned.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void InitReadWriters()
        {
            // Each nullable type gets its own entry because Writer<int> and Writer<int?> are
            // distinct closed generic types with separate static slots; filling one never fills
            // the other.
            Writer<byte>.write = Mirror.NetworkWriterExtensions.WriteByte;
            Writer<byte?>.write = Mirror.NetworkWriterExtensions.WriteByteNullable;
            Writer<sbyte>.write = Mirror.NetworkWriterExtensions.WriteSByte;
            Writer<sbyte?>.write = Mirror.NetworkWriterExtensions.WriteSByteNullable;
            Writer<char>.write = Mirror.NetworkWriterExtensions.WriteChar;
            Writer<char?>.write = Mirror.NetworkWriterExtensions.WriteCharNullable;
            Writer<bool>.write = Mirror.NetworkWriterExtensions.WriteBool;
            Writer<bool?>.write = Mirror.NetworkWriterExtensions.WriteBoolNullable;
            Writer<short>.write = Mirror.NetworkWriterExtensions.WriteShort;
            Writer<short?>.write = Mirror.NetworkWriterExtensions.WriteShortNullable;
            Writer<ushort>.write = Mirror.NetworkWriterExtensions.WriteUShort;
            Writer<ushort?>.write = Mirror.NetworkWriterExtensions.WriteUShortNullable;
            Writer<int>.write = Mirror.NetworkWriterExtensions.WriteInt;
            Writer<int?>.write = Mirror.NetworkWriterExtensions.WriteIntNullable;
            Writer<uint>.write = Mirror.NetworkWriterExtensions.WriteUInt;
            Writer<uint?>.write = Mirror.NetworkWriterExtensions.WriteUIntNullable;
            Writer<long>.write = Mirror.NetworkWriterExtensions.WriteLong;
            Writer<long?>.write = Mirror.NetworkWriterExtensions.WriteLongNullable;
            Writer<ulong>.write = Mirror.NetworkWriterExtensions.WriteULong;
            Writer<ulong?>.write = Mirror.NetworkWriterExtensions.WriteULongNullable;
            Writer<float>.write = Mirror.NetworkWriterExtensions.WriteFloat;
            Writer<float?>.write = Mirror.NetworkWriterExtensions.WriteFloatNullable;
            Writer<double>.write = Mirror.NetworkWriterExtensions.WriteDouble;
            Writer<double?>.write = Mirror.NetworkWriterExtensions.WriteDoubleNullable;
            Writer<decimal>.write = Mirror.NetworkWriterExtensions.WriteDecimal;
            Writer<decimal?>.write = Mirror.NetworkWriterExtensions.WriteDecimalNullable;
            Writer<string>.write = Mirror.NetworkWriterExtensions.WriteString;
            // Both the segment and the array form map to the library's size-prefixed byte writers.
            // A segment written here can be read back as either form, because Reader<byte[]> and
            // Reader<ArraySegment<byte>> are both registered against the same encoding family
            // below.
            Writer<ArraySegment<byte>>.write = Mirror.NetworkWriterExtensions.WriteBytesAndSizeSegment;
            Writer<byte[]>.write = Mirror.NetworkWriterExtensions.WriteBytesAndSize;
            Writer<UnityEngine.Vector2>.write = Mirror.NetworkWriterExtensions.WriteVector2;
            Writer<UnityEngine.Vector2?>.write = Mirror.NetworkWriterExtensions.WriteVector2Nullable;
            Writer<UnityEngine.Vector3>.write = Mirror.NetworkWriterExtensions.WriteVector3;
            Writer<UnityEngine.Vector3?>.write = Mirror.NetworkWriterExtensions.WriteVector3Nullable;
            Writer<UnityEngine.Vector4>.write = Mirror.NetworkWriterExtensions.WriteVector4;
            Writer<UnityEngine.Vector4?>.write = Mirror.NetworkWriterExtensions.WriteVector4Nullable;
            Writer<UnityEngine.Vector2Int>.write = Mirror.NetworkWriterExtensions.WriteVector2Int;
            Writer<UnityEngine.Vector2Int?>.write = Mirror.NetworkWriterExtensions.WriteVector2IntNullable;
            Writer<UnityEngine.Vector3Int>.write = Mirror.NetworkWriterExtensions.WriteVector3Int;
            Writer<UnityEngine.Vector3Int?>.write = Mirror.NetworkWriterExtensions.WriteVector3IntNullable;
            Writer<UnityEngine.Color>.write = Mirror.NetworkWriterExtensions.WriteColor;
            Writer<UnityEngine.Color?>.write = Mirror.NetworkWriterExtensions.WriteColorNullable;
            Writer<UnityEngine.Color32>.write = Mirror.NetworkWriterExtensions.WriteColor32;
            Writer<UnityEngine.Color32?>.write = Mirror.NetworkWriterExtensions.WriteColor32Nullable;
            Writer<UnityEngine.Quaternion>.write = Mirror.NetworkWriterExtensions.WriteQuaternion;
            Writer<UnityEngine.Quaternion?>.write = Mirror.NetworkWriterExtensions.WriteQuaternionNullable;
            Writer<UnityEngine.Rect>.write = Mirror.NetworkWriterExtensions.WriteRect;
            Writer<UnityEngine.Rect?>.write = Mirror.NetworkWriterExtensions.WriteRectNullable;
            Writer<UnityEngine.Plane>.write = Mirror.NetworkWriterExtensions.WritePlane;
            Writer<UnityEngine.Plane?>.write = Mirror.NetworkWriterExtensions.WritePlaneNullable;
            Writer<UnityEngine.Ray>.write = Mirror.NetworkWriterExtensions.WriteRay;
            Writer<UnityEngine.Ray?>.write = Mirror.NetworkWriterExtensions.WriteRayNullable;
            Writer<UnityEngine.Matrix4x4>.write = Mirror.NetworkWriterExtensions.WriteMatrix4x4;
            Writer<UnityEngine.Matrix4x4?>.write = Mirror.NetworkWriterExtensions.WriteMatrix4x4Nullable;
            Writer<System.Guid>.write = Mirror.NetworkWriterExtensions.WriteGuid;
            Writer<System.Guid?>.write = Mirror.NetworkWriterExtensions.WriteGuidNullable;
            // Scene objects and components are not expanded field by field here; the library
            // extensions decide how a reference to them is encoded.
            Writer<NetworkIdentity>.write = Mirror.NetworkWriterExtensions.WriteNetworkIdentity;
            Writer<NetworkBehaviour>.write = Mirror.NetworkWriterExtensions.WriteNetworkBehaviour;
            Writer<Transform>.write = Mirror.NetworkWriterExtensions.WriteTransform;
            Writer<GameObject>.write = Mirror.NetworkWriterExtensions.WriteGameObject;
            Writer<System.Uri>.write = Mirror.NetworkWriterExtensions.WriteUri;
            Writer<Texture2D>.write = Mirror.NetworkWriterExtensions.WriteTexture2D;
            Writer<Sprite>.write = Mirror.NetworkWriterExtensions.WriteSprite;
            // From here on, entries point at the methods in this class. A message whose writer
            // body is empty adds no bytes of its own to the stream.
            Writer<ReadyMessage>.write = _Write_ReadyMessage;
            Writer<NotReadyMessage>.write = _Write_NotReadyMessage;
            Writer<AddPlayerMessage>.write = _Write_AddPlayerMessage;
            Writer<SceneMessage>.write = _Write_SceneMessage;
            // SceneOperation has its own slot as well as being written inline inside SceneMessage,
            // so it can also be sent on its own through the generic path.
            Writer<SceneOperation>.write = _Write_SceneOperation;
            Writer<CommandMessage>.write = _Write_CommandMessage;
            Writer<RpcMessage>.write = _Write_RpcMessage;
            Writer<SpawnMessage>.write = _Write_SpawnMessage;
            Writer<ChangeOwnerMessage>.write = _Write_ChangeOwnerMessage;
            Writer<ObjectSpawnStartedMessage>.write = _Write_ObjectSpawnStartedMessage;
            Writer<ObjectSpawnFinishedMessage>.write = _Write_ObjectSpawnFinishedMessage;
            Writer<ObjectDestroyMessage>.write = _Write_ObjectDestroyMessage;
            Writer<ObjectHideMessage>.write = _Write_ObjectHideMessage;
            Writer<EntityStateMessage>.write = _Write_EntityStateMessage;
            Writer<NetworkPingMessage>.write = _Write_NetworkPingMessage;
            Writer<NetworkPongMessage>.write = _Write_NetworkPongMessage;
            Writer<global::Team>.write = _Write_Team;
            // GroundPlayerSystem has no dedicated writer; the base NetworkBehaviour writer is
            // assigned through method-group parameter contravariance, which compiles only because
            // GroundPlayerSystem converts to NetworkBehaviour.
            Writer<global::GroundPlayerSystem>.write = Mirror.NetworkWriterExtensions.WriteNetworkBehaviour;
            // The game's enum types each go through a small cast-to-int method pair defined below
            // rather than a library routine.
            Writer<global::AIIneractShip.TypeSlot>.write = _Write_AIIneractShipTypeSlot;
            // Gun and GunSight are the only types here that are serialized member by member with a
            // leading null marker; see _Write_Gun and _Read_Gun.
            Writer<global::Gun>.write = _Write_Gun;
            Writer<global::GunType>.write = _Write_GunType;
            Writer<global::GunCategorie>.write = _Write_GunCategorie;
            Writer<global::GunSight>.write = _Write_GunSight;
            // NetworkPlayer is sent the same way as GroundPlayerSystem: as a NetworkBehaviour
            // reference, not by its fields.
            Writer<global::NetworkPlayer>.write = Mirror.NetworkWriterExtensions.WriteNetworkBehaviour;
            Writer<global::PlayerInteractShip.TypeSlot>.write = _Write_PlayerInteractShipTypeSlot;
            Writer<global::PlayerState>.write = _Write_PlayerState;
            Writer<global::GroundPlayerHitboxType>.write = _Write_GroundPlayerHitboxType;
            // Decoders mirror the encoder list above. Registration order does not matter, but each
            // Reader<T> must decode exactly what the matching Writer<T> encodes.
            Reader<byte>.read = Mirror.NetworkReaderExtensions.ReadByte;
            Reader<byte?>.read = Mirror.NetworkReaderExtensions.ReadByteNullable;
            Reader<sbyte>.read = Mirror.NetworkReaderExtensions.ReadSByte;
            Reader<sbyte?>.read = Mirror.NetworkReaderExtensions.ReadSByteNullable;
            Reader<char>.read = Mirror.NetworkReaderExtensions.ReadChar;
            Reader<char?>.read = Mirror.NetworkReaderExtensions.ReadCharNullable;
            Reader<bool>.read = Mirror.NetworkReaderExtensions.ReadBool;
            Reader<bool?>.read = Mirror.NetworkReaderExtensions.ReadBoolNullable;
            Reader<short>.read = Mirror.NetworkReaderExtensions.ReadShort;
            Reader<short?>.read = Mirror.NetworkReaderExtensions.ReadShortNullable;
            Reader<ushort>.read = Mirror.NetworkReaderExtensions.ReadUShort;
            Reader<ushort?>.read = Mirror.NetworkReaderExtensions.ReadUShortNullable;
            Reader<int>.read = Mirror.NetworkReaderExtensions.ReadInt;
            Reader<int?>.read = Mirror.NetworkReaderExtensions.ReadIntNullable;
            Reader<uint>.read = Mirror.NetworkReaderExtensions.ReadUInt;
            Reader<uint?>.read = Mirror.NetworkReaderExtensions.ReadUIntNullable;
            Reader<long>.read = Mirror.NetworkReaderExtensions.ReadLong;
            Reader<long?>.read = Mirror.NetworkReaderExtensions.ReadLongNullable;
            Reader<ulong>.read = Mirror.NetworkReaderExtensions.ReadULong;
            Reader<ulong?>.read = Mirror.NetworkReaderExtensions.ReadULongNullable;
            Reader<float>.read = Mirror.NetworkReaderExtensions.ReadFloat;
            Reader<float?>.read = Mirror.NetworkReaderExtensions.ReadFloatNullable;
            Reader<double>.read = Mirror.NetworkReaderExtensions.ReadDouble;
            Reader<double?>.read = Mirror.NetworkReaderExtensions.ReadDoubleNullable;
            Reader<decimal>.read = Mirror.NetworkReaderExtensions.ReadDecimal;
            Reader<decimal?>.read = Mirror.NetworkReaderExtensions.ReadDecimalNullable;
            Reader<string>.read = Mirror.NetworkReaderExtensions.ReadString;
            // The array and the segment decoders read the same size-prefixed layout; they differ
            // only in the type they hand back.
            Reader<byte[]>.read = Mirror.NetworkReaderExtensions.ReadBytesAndSize;
            Reader<ArraySegment<byte>>.read = Mirror.NetworkReaderExtensions.ReadBytesAndSizeSegment;
            Reader<UnityEngine.Vector2>.read = Mirror.NetworkReaderExtensions.ReadVector2;
            Reader<UnityEngine.Vector2?>.read = Mirror.NetworkReaderExtensions.ReadVector2Nullable;
            Reader<UnityEngine.Vector3>.read = Mirror.NetworkReaderExtensions.ReadVector3;
            Reader<UnityEngine.Vector3?>.read = Mirror.NetworkReaderExtensions.ReadVector3Nullable;
            Reader<UnityEngine.Vector4>.read = Mirror.NetworkReaderExtensions.ReadVector4;
            Reader<UnityEngine.Vector4?>.read = Mirror.NetworkReaderExtensions.ReadVector4Nullable;
            Reader<UnityEngine.Vector2Int>.read = Mirror.NetworkReaderExtensions.ReadVector2Int;
            Reader<UnityEngine.Vector2Int?>.read = Mirror.NetworkReaderExtensions.ReadVector2IntNullable;
            Reader<UnityEngine.Vector3Int>.read = Mirror.NetworkReaderExtensions.ReadVector3Int;
            Reader<UnityEngine.Vector3Int?>.read = Mirror.NetworkReaderExtensions.ReadVector3IntNullable;
            Reader<UnityEngine.Color>.read = Mirror.NetworkReaderExtensions.ReadColor;
            Reader<UnityEngine.Color?>.read = Mirror.NetworkReaderExtensions.ReadColorNullable;
            Reader<UnityEngine.Color32>.read = Mirror.NetworkReaderExtensions.ReadColor32;
            Reader<UnityEngine.Color32?>.read = Mirror.NetworkReaderExtensions.ReadColor32Nullable;
            Reader<UnityEngine.Quaternion>.read = Mirror.NetworkReaderExtensions.ReadQuaternion;
            Reader<UnityEngine.Quaternion?>.read = Mirror.NetworkReaderExtensions.ReadQuaternionNullable;
            Reader<UnityEngine.Rect>.read = Mirror.NetworkReaderExtensions.ReadRect;
            Reader<UnityEngine.Rect?>.read = Mirror.NetworkReaderExtensions.ReadRectNullable;
            Reader<UnityEngine.Plane>.read = Mirror.NetworkReaderExtensions.ReadPlane;
            Reader<UnityEngine.Plane?>.read = Mirror.NetworkReaderExtensions.ReadPlaneNullable;
            Reader<UnityEngine.Ray>.read = Mirror.NetworkReaderExtensions.ReadRay;
            Reader<UnityEngine.Ray?>.read = Mirror.NetworkReaderExtensions.ReadRayNullable;
            Reader<UnityEngine.Matrix4x4>.read = Mirror.NetworkReaderExtensions.ReadMatrix4x4;
            Reader<UnityEngine.Matrix4x4?>.read = Mirror.NetworkReaderExtensions.ReadMatrix4x4Nullable;
            Reader<System.Guid>.read = Mirror.NetworkReaderExtensions.ReadGuid;
            Reader<System.Guid?>.read = Mirror.NetworkReaderExtensions.ReadGuidNullable;
            Reader<NetworkIdentity>.read = Mirror.NetworkReaderExtensions.ReadNetworkIdentity;
            Reader<NetworkBehaviour>.read = Mirror.NetworkReaderExtensions.ReadNetworkBehaviour;
            // The NetworkBehaviourSyncVar form is registered only on the read side in this method.
            Reader<NetworkBehaviour.NetworkBehaviourSyncVar>.read = Mirror.NetworkReaderExtensions.ReadNetworkBehaviourSyncVar;
            Reader<Transform>.read = Mirror.NetworkReaderExtensions.ReadTransform;
            Reader<GameObject>.read = Mirror.NetworkReaderExtensions.ReadGameObject;
            Reader<System.Uri>.read = Mirror.NetworkReaderExtensions.ReadUri;
            Reader<Texture2D>.read = Mirror.NetworkReaderExtensions.ReadTexture2D;
            Reader<Sprite>.read = Mirror.NetworkReaderExtensions.ReadSprite;
            // Message decoders, each paired with the _Write_ method registered for the same type
            // above.
            Reader<ReadyMessage>.read = _Read_ReadyMessage;
            Reader<NotReadyMessage>.read = _Read_NotReadyMessage;
            Reader<AddPlayerMessage>.read = _Read_AddPlayerMessage;
            Reader<SceneMessage>.read = _Read_SceneMessage;
            Reader<SceneOperation>.read = _Read_SceneOperation;
            Reader<CommandMessage>.read = _Read_CommandMessage;
            Reader<RpcMessage>.read = _Read_RpcMessage;
            Reader<SpawnMessage>.read = _Read_SpawnMessage;
            Reader<ChangeOwnerMessage>.read = _Read_ChangeOwnerMessage;
            Reader<ObjectSpawnStartedMessage>.read = _Read_ObjectSpawnStartedMessage;
            Reader<ObjectSpawnFinishedMessage>.read = _Read_ObjectSpawnFinishedMessage;
            Reader<ObjectDestroyMessage>.read = _Read_ObjectDestroyMessage;
            Reader<ObjectHideMessage>.read = _Read_ObjectHideMessage;
            Reader<EntityStateMessage>.read = _Read_EntityStateMessage;
            Reader<NetworkPingMessage>.read = _Read_NetworkPingMessage;
            Reader<NetworkPongMessage>.read = _Read_NetworkPongMessage;
            Reader<global::Team>.read = _Read_Team;
            // On the read side the generic ReadNetworkBehaviour<T> is used, so the slot returns
            // the derived component type rather than a base NetworkBehaviour.
            Reader<global::GroundPlayerSystem>.read = Mirror.NetworkReaderExtensions.ReadNetworkBehaviour<global::GroundPlayerSystem>;
            Reader<global::AIIneractShip.TypeSlot>.read = _Read_AIIneractShipTypeSlot;
            Reader<global::Gun>.read = _Read_Gun;
            Reader<global::GunType>.read = _Read_GunType;
            Reader<global::GunCategorie>.read = _Read_GunCategorie;
            Reader<global::GunSight>.read = _Read_GunSight;
            // Same pattern as GroundPlayerSystem: decoded as a NetworkBehaviour reference and
            // returned typed as NetworkPlayer.
            Reader<global::NetworkPlayer>.read = Mirror.NetworkReaderExtensions.ReadNetworkBehaviour<global::NetworkPlayer>;
            Reader<global::PlayerInteractShip.TypeSlot>.read = _Read_PlayerInteractShipTypeSlot;
            Reader<global::PlayerState>.read = _Read_PlayerState;
            Reader<global::GroundPlayerHitboxType>.read = _Read_GroundPlayerHitboxType;
        }

        /// <summary>
        /// An empty message: the decoder consumes no bytes and returns a default-constructed value.
        /// </summary>
        public static ReadyMessage _Read_ReadyMessage(Mirror.NetworkReader reader)
        {
            ReadyMessage message = new ReadyMessage();
            return message;
        }
        /// <summary>
        /// Writes nothing, matching a decoder that reads nothing; adding a field to one side
        /// without the other would shift every later read in the same buffer.
        /// </summary>
        public static void _Write_ReadyMessage(Mirror.NetworkWriter writer, ReadyMessage value)
        {
        }
        /// <summary>
        /// Same empty layout as ReadyMessage; the two differ only by type, not by any byte written
        /// here.
        /// </summary>
        public static NotReadyMessage _Read_NotReadyMessage(Mirror.NetworkReader reader)
        {
            NotReadyMessage message = new NotReadyMessage();
            return message;
        }
        public static void _Write_NotReadyMessage(Mirror.NetworkWriter writer, NotReadyMessage value)
        {
        }
        /// <summary>
        /// AddPlayerMessage is handled as an empty message: no bytes in, none out.
        /// </summary>
        public static AddPlayerMessage _Read_AddPlayerMessage(Mirror.NetworkReader reader)
        {
            AddPlayerMessage message = new AddPlayerMessage();
            return message;
        }
        public static void _Write_AddPlayerMessage(Mirror.NetworkWriter writer, AddPlayerMessage value)
        {
        }
        /// <summary>
        /// Field order is string, then one byte for the operation, then a bool; this has to match
        /// _Write_SceneMessage step for step.
        /// </summary>
        public static SceneMessage _Read_SceneMessage(Mirror.NetworkReader reader)
        {
            SceneMessage message = new SceneMessage
            {
                sceneName = reader.ReadString(),
                sceneOperation = _Read_SceneOperation(reader),
                customHandling = reader.ReadBool()
            };
            return message;
        }
        /// <summary>
        /// Any byte value is cast straight to SceneOperation without range checking, so a byte with
        /// no named member still comes back as that numeric enum value.
        /// </summary>
        public static SceneOperation _Read_SceneOperation(Mirror.NetworkReader reader)
        {
            return (SceneOperation)reader.ReadByte();
        }
        /// <summary>
        /// sceneName is written first; the string encoding is whatever the library's WriteString
        /// produces, and ReadString on the far side consumes the same.
        /// </summary>
        public static void _Write_SceneMessage(Mirror.NetworkWriter writer, SceneMessage value)
        {
            writer.WriteString(value.sceneName);
            _Write_SceneOperation(writer, value.sceneOperation);
            writer.WriteBool(value.customHandling);
        }
        /// <summary>
        /// The enum is narrowed to a single byte; the cast is unchecked, so a value above 255 would
        /// keep only its low eight bits and decode differently.
        /// </summary>
        public static void _Write_SceneOperation(Mirror.NetworkWriter writer, SceneOperation value)
        {
            writer.WriteByte((byte)value);
        }
        /// <summary>
        /// Layout is uint netId, one byte componentIndex, int functionHash, then a size-prefixed
        /// payload. Because componentIndex is a byte, only component positions 0 to 255 can be
        /// addressed.
        /// </summary>
        public static CommandMessage _Read_CommandMessage(Mirror.NetworkReader reader)
        {
            CommandMessage message = new CommandMessage
            {
                netId = reader.ReadUInt(),
                componentIndex = reader.ReadByte(),
                functionHash = reader.ReadInt(),
                payload = reader.ReadBytesAndSizeSegment()
            };
            return message;
        }
        /// <summary>
        /// Writes in the same order _Read_CommandMessage reads: netId, componentIndex,
        /// functionHash, payload.
        /// </summary>
        public static void _Write_CommandMessage(Mirror.NetworkWriter writer, CommandMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteByte(value.componentIndex);
            writer.WriteInt(value.functionHash);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        /// <summary>
        /// Same four-field layout as CommandMessage; nothing in these bytes tells the two apart,
        /// only the type they are decoded as.
        /// </summary>
        public static RpcMessage _Read_RpcMessage(Mirror.NetworkReader reader)
        {
            RpcMessage message = new RpcMessage
            {
                netId = reader.ReadUInt(),
                componentIndex = reader.ReadByte(),
                functionHash = reader.ReadInt(),
                payload = reader.ReadBytesAndSizeSegment()
            };
            return message;
        }
        /// <summary>
        /// Mirrors _Read_RpcMessage; reordering fields here without changing the reader would
        /// misread every RPC.
        /// </summary>
        public static void _Write_RpcMessage(Mirror.NetworkWriter writer, RpcMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteByte(value.componentIndex);
            writer.WriteInt(value.functionHash);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        /// <summary>
        /// Read order is netId, isLocalPlayer, isOwner, sceneId, assetId, position, rotation,
        /// scale, payload. The two bools come before the ulong sceneId, so swapping them on one
        /// side only would silently exchange ownership and local-player flags.
        /// </summary>
        public static SpawnMessage _Read_SpawnMessage(Mirror.NetworkReader reader)
        {
            SpawnMessage message = new SpawnMessage
            {
                netId = reader.ReadUInt(),
                isLocalPlayer = reader.ReadBool(),
                isOwner = reader.ReadBool(),
                sceneId = reader.ReadULong(),
                assetId = reader.ReadGuid(),
                position = reader.ReadVector3(),
                rotation = reader.ReadQuaternion(),
                scale = reader.ReadVector3(),
                payload = reader.ReadBytesAndSizeSegment()
            };
            return message;
        }
        /// <summary>
        /// Full transform goes with every spawn: position and scale as Vector3, rotation as a
        /// Quaternion, before the payload bytes.
        /// </summary>
        public static void _Write_SpawnMessage(Mirror.NetworkWriter writer, SpawnMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteBool(value.isLocalPlayer);
            writer.WriteBool(value.isOwner);
            writer.WriteULong(value.sceneId);
            writer.WriteGuid(value.assetId);
            writer.WriteVector3(value.position);
            writer.WriteQuaternion(value.rotation);
            writer.WriteVector3(value.scale);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        /// <summary>
        /// isOwner is read before isLocalPlayer here, while SpawnMessage puts isLocalPlayer first;
        /// each reader follows its own writer, so the two orders must not be copied across.
        /// </summary>
        public static ChangeOwnerMessage _Read_ChangeOwnerMessage(Mirror.NetworkReader reader)
        {
            ChangeOwnerMessage message = new ChangeOwnerMessage
            {
                netId = reader.ReadUInt(),
                isOwner = reader.ReadBool(),
                isLocalPlayer = reader.ReadBool()
            };
            return message;
        }
        /// <summary>
        /// Writes isOwner then isLocalPlayer, matching _Read_ChangeOwnerMessage.
        /// </summary>
        public static void _Write_ChangeOwnerMessage(Mirror.NetworkWriter writer, ChangeOwnerMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteBool(value.isOwner);
            writer.WriteBool(value.isLocalPlayer);
        }
        /// <summary>
        /// Another empty message with no bytes of its own.
        /// </summary>
        public static ObjectSpawnStartedMessage _Read_ObjectSpawnStartedMessage(Mirror.NetworkReader reader)
        {
            ObjectSpawnStartedMessage message = new ObjectSpawnStartedMessage();
            return message;
        }
        public static void _Write_ObjectSpawnStartedMessage(Mirror.NetworkWriter writer, ObjectSpawnStartedMessage value)
        {
        }
        /// <summary>
        /// Empty like ObjectSpawnStartedMessage; only the type distinguishes them.
        /// </summary>
        public static ObjectSpawnFinishedMessage _Read_ObjectSpawnFinishedMessage(Mirror.NetworkReader reader)
        {
            ObjectSpawnFinishedMessage message = new ObjectSpawnFinishedMessage();
            return message;
        }
        public static void _Write_ObjectSpawnFinishedMessage(Mirror.NetworkWriter writer, ObjectSpawnFinishedMessage value)
        {
        }
        /// <summary>
        /// Carries only the uint netId of the object concerned.
        /// </summary>
        public static ObjectDestroyMessage _Read_ObjectDestroyMessage(Mirror.NetworkReader reader)
        {
            ObjectDestroyMessage message = new ObjectDestroyMessage
            {
                netId = reader.ReadUInt()
            };
            return message;
        }
        public static void _Write_ObjectDestroyMessage(Mirror.NetworkWriter writer, ObjectDestroyMessage value)
        {
            writer.WriteUInt(value.netId);
        }
        /// <summary>
        /// Same single-uint layout as ObjectDestroyMessage.
        /// </summary>
        public static ObjectHideMessage _Read_ObjectHideMessage(Mirror.NetworkReader reader)
        {
            ObjectHideMessage message = new ObjectHideMessage
            {
                netId = reader.ReadUInt()
            };
            return message;
        }
        public static void _Write_ObjectHideMessage(Mirror.NetworkWriter writer, ObjectHideMessage value)
        {
            writer.WriteUInt(value.netId);
        }
        /// <summary>
        /// netId followed by a size-prefixed payload; the payload bytes are not interpreted here.
        /// </summary>
        public static EntityStateMessage _Read_EntityStateMessage(Mirror.NetworkReader reader)
        {
            EntityStateMessage message = new EntityStateMessage
            {
                netId = reader.ReadUInt(),
                payload = reader.ReadBytesAndSizeSegment()
            };
            return message;
        }
        /// <summary>
        /// Order netId then payload, matching _Read_EntityStateMessage.
        /// </summary>
        public static void _Write_EntityStateMessage(Mirror.NetworkWriter writer, EntityStateMessage value)
        {
            writer.WriteUInt(value.netId);
            writer.WriteBytesAndSizeSegment(value.payload);
        }
        /// <summary>
        /// A single double.
        /// </summary>
        public static NetworkPingMessage _Read_NetworkPingMessage(Mirror.NetworkReader reader)
        {
            NetworkPingMessage message = new NetworkPingMessage
            {
                clientTime = reader.ReadDouble()
            };
            return message;
        }
        public static void _Write_NetworkPingMessage(Mirror.NetworkWriter writer, NetworkPingMessage value)
        {
            writer.WriteDouble(value.clientTime);
        }
        /// <summary>
        /// Two doubles, clientTime first and serverTime second; reading them in the other order
        /// would swap the values without any error.
        /// </summary>
        public static NetworkPongMessage _Read_NetworkPongMessage(Mirror.NetworkReader reader)
        {
            NetworkPongMessage message = new NetworkPongMessage
            {
                clientTime = reader.ReadDouble(),
                serverTime = reader.ReadDouble()
            };
            return message;
        }
        /// <summary>
        /// Same order as the reader: clientTime, then serverTime.
        /// </summary>
        public static void _Write_NetworkPongMessage(Mirror.NetworkWriter writer, NetworkPongMessage value)
        {
            writer.WriteDouble(value.clientTime);
            writer.WriteDouble(value.serverTime);
        }
        /// <summary>
        /// The enum is sent as its int value. For example, a Team member with value 2 goes out as
        /// the int 2 and is cast back to Team on read; values with no named member pass through
        /// unchanged.
        /// </summary>
        public static void _Write_Team(Mirror.NetworkWriter writer, global::Team value)
        {
            writer.WriteInt((int)value);
        }
        /// <summary>
        /// No range check: any int read is cast to Team as is.
        /// </summary>
        public static global::Team _Read_Team(Mirror.NetworkReader reader)
        {
            return (global::Team)reader.ReadInt();
        }
        /// <summary>
        /// Same int-cast scheme as Team, for the AIIneractShip.TypeSlot enum.
        /// </summary>
        public static void _Write_AIIneractShipTypeSlot(Mirror.NetworkWriter writer, global::AIIneractShip.TypeSlot value)
        {
            writer.WriteInt((int)value);
        }
        /// <summary>
        /// Casts the read int back without checking that it names a TypeSlot member.
        /// </summary>
        public static global::AIIneractShip.TypeSlot _Read_AIIneractShipTypeSlot(Mirror.NetworkReader reader)
        {
            return (global::AIIneractShip.TypeSlot)reader.ReadInt();
        }
        /// <summary>
        /// Encodes a Gun asset by value: a presence bool, then every listed field in a fixed order.
        /// A null Gun costs a single false bool and nothing more. A non-null one writes true, then
        /// the fields from gunName through reloadSpeed, including a nested GunSight with its own
        /// presence bool.
        /// </summary>
        public static void _Write_Gun(Mirror.NetworkWriter writer, global::Gun value)
        {
            // ReferenceEquals tests only the managed reference. Unity's overloaded == would also
            // treat a destroyed object as null, so here a destroyed but still referenced Gun is
            // written as present, with its fields.
            if (ReferenceEquals(value, null)) { writer.WriteBool(false); return; } else { writer.WriteBool(true); }
            writer.WriteString(value.gunName);
            // type and categorie each go out as an int through their own helpers.
            _Write_GunType(writer, value.type);
            _Write_GunCategorie(writer, value.categorie);
            writer.WriteFloat(value.damage);
            writer.WriteFloat(value.shootDistance);
            // Ammo counts are full ints; current values come before their maximums, and _Read_Gun
            // assigns them in that same order.
            writer.WriteInt(value.curMagazineAmmo);
            writer.WriteInt(value.curAmmo);
            writer.WriteInt(value.maxMagazineAmmo);
            writer.WriteInt(value.maxAmmo);
            writer.WriteFloat(value.reloadTime);
            writer.WriteFloat(value.fireRate);
            writer.WriteInt(value.burstBullet);
            writer.WriteFloat(value.burstFireRate);
            // Recoil values come in a hip-fire set and then an ADS set of five each; _Read_Gun
            // reads them back in the same sequence.
            writer.WriteFloat(value.recoilX);
            writer.WriteFloat(value.recoilY);
            writer.WriteFloat(value.recoilZ);
            writer.WriteFloat(value.recoilSnappiness);
            writer.WriteFloat(value.recoilReturnSpeed);
            writer.WriteFloat(value.recoilXADS);
            writer.WriteFloat(value.recoilYADS);
            writer.WriteFloat(value.recoilZADS);
            writer.WriteFloat(value.recoilSnappinessADS);
            writer.WriteFloat(value.recoilReturnSpeedADS);
            writer.WriteFloat(value.curSpreadFactor);
            writer.WriteFloat(value.targetSpreadFactor);
            writer.WriteFloat(value.idleSpreadFactor);
            writer.WriteFloat(value.moveSpreadFactor);
            writer.WriteFloat(value.ADSSpreadFactor);
            writer.WriteFloat(value.spreadSnappiness);
            writer.WriteFloat(value.spreadSnappinessADS);
            writer.WriteFloat(value.bulletTracerSpeed);
            writer.WriteFloat(value.posSway);
            writer.WriteFloat(value.posMaxSway);
            writer.WriteFloat(value.posSpeedSway);
            writer.WriteFloat(value.rotSway);
            writer.WriteFloat(value.rotMaxSway);
            writer.WriteFloat(value.rotSpeedSway);
            writer.WriteFloat(value.posSwayADS);
            writer.WriteFloat(value.posMaxSwayADS);
            writer.WriteFloat(value.posSpeedSwayADS);
            writer.WriteFloat(value.rotSwayADS);
            writer.WriteFloat(value.rotMaxSwayADS);
            writer.WriteFloat(value.rotSpeedSwayADS);
            // Three bools sit in the middle of the float run; moving one would shift every later
            // field on read.
            writer.WriteBool(value.rotSwayX);
            writer.WriteBool(value.rotSwayY);
            writer.WriteBool(value.rotSwayZ);
            // Vector3 fields are written whole through WriteVector3 and read back whole through
            // ReadVector3.
            writer.WriteVector3(value.adsPosition);
            writer.WriteVector3(value.adsPositionTPS);
            writer.WriteFloat(value.adsSpeed);
            writer.WriteFloat(value.moveFactor);
            writer.WriteFloat(value.moveFactorADS);
            writer.WriteFloat(value.timeToShootAfterSprint);
            writer.WriteVector3(value.sprintPos);
            writer.WriteVector3(value.sprintRot);
            writer.WriteFloat(value.sprintMoveSpeed);
            writer.WriteFloat(value.sprintRotSpeed);
            writer.WriteFloat(value.gunKickX);
            writer.WriteFloat(value.gunKickY);
            writer.WriteFloat(value.gunKickZ);
            writer.WriteFloat(value.gunKickSnappiness);
            writer.WriteFloat(value.gunKickReturnSpeed);
            writer.WriteFloat(value.zoomFactor);
            writer.WriteFloat(value.timeToShootAfterADS);
            writer.WriteVector3(value.positionFPS);
            writer.WriteVector3(value.positionTPS);
            // The sight is nested inline with its own presence bool. For example, a Gun with no
            // sight writes true for the Gun, its fields up to positionTPS, then false for the
            // sight, then carries on with RightHintPosFPS.
            _Write_GunSight(writer, value.sight);
            // These hand-position vectors follow the sight, so the sight's bytes must be fully
            // consumed before they are read.
            writer.WriteVector3(value.RightHintPosFPS);
            writer.WriteVector3(value.LeftHintPosFPS);
            writer.WriteVector3(value.RightHintPosTPS);
            writer.WriteVector3(value.LeftHintPosTPS);
            writer.WriteVector3(value.reloadPos);
            // reloadSpeed is the last field; _Read_Gun returns right after reading it, so the next
            // value in the buffer starts immediately after it.
            writer.WriteFloat(value.reloadSpeed);
        }
        /// <summary>
        /// GunType is sent as an int, matching _Read_GunType.
        /// </summary>
        public static void _Write_GunType(Mirror.NetworkWriter writer, global::GunType value)
        {
            writer.WriteInt((int)value);
        }
        /// <summary>
        /// GunCategorie is sent as an int, matching _Read_GunCategorie.
        /// </summary>
        public static void _Write_GunCategorie(Mirror.NetworkWriter writer, global::GunCategorie value)
        {
            writer.WriteInt((int)value);
        }
        /// <summary>
        /// GunSight uses the same presence-bool scheme as Gun, and only accesoryName goes onto the
        /// wire.
        /// </summary>
        public static void _Write_GunSight(Mirror.NetworkWriter writer, global::GunSight value)
        {
            // Same reference-only null test as in _Write_Gun.
            if (ReferenceEquals(value, null)) { writer.WriteBool(false); return; } else { writer.WriteBool(true); }
            writer.WriteString(value.accesoryName);
        }
        /// <summary>
        /// A false presence bool returns null without consuming any further bytes, which matches
        /// the single bool a null Gun writes.
        /// </summary>
        public static global::Gun _Read_Gun(Mirror.NetworkReader reader)
        {
            if (reader.ReadBool() == false) { return null; }
            // Every decode builds a fresh instance with CreateInstance, so the result is never the
            // same object as an existing Gun asset, and a reference comparison against one is
            // false. Any Gun field not assigned below keeps whatever value CreateInstance gives
            // it.
            global::Gun value = ScriptableObject.CreateInstance<global::Gun>();
            value.gunName = reader.ReadString();
            value.type = _Read_GunType(reader);
            value.categorie = _Read_GunCategorie(reader);
            value.damage = reader.ReadFloat();
            value.shootDistance = reader.ReadFloat();
            // Assignment order here must stay identical to the write order in _Write_Gun, field by
            // field.
            value.curMagazineAmmo = reader.ReadInt();
            value.curAmmo = reader.ReadInt();
            value.maxMagazineAmmo = reader.ReadInt();
            value.maxAmmo = reader.ReadInt();
            value.reloadTime = reader.ReadFloat();
            value.fireRate = reader.ReadFloat();
            value.burstBullet = reader.ReadInt();
            value.burstFireRate = reader.ReadFloat();
            value.recoilX = reader.ReadFloat();
            value.recoilY = reader.ReadFloat();
            value.recoilZ = reader.ReadFloat();
            value.recoilSnappiness = reader.ReadFloat();
            value.recoilReturnSpeed = reader.ReadFloat();
            value.recoilXADS = reader.ReadFloat();
            value.recoilYADS = reader.ReadFloat();
            value.recoilZADS = reader.ReadFloat();
            value.recoilSnappinessADS = reader.ReadFloat();
            value.recoilReturnSpeedADS = reader.ReadFloat();
            value.curSpreadFactor = reader.ReadFloat();
            value.targetSpreadFactor = reader.ReadFloat();
            value.idleSpreadFactor = reader.ReadFloat();
            value.moveSpreadFactor = reader.ReadFloat();
            value.ADSSpreadFactor = reader.ReadFloat();
            value.spreadSnappiness = reader.ReadFloat();
            value.spreadSnappinessADS = reader.ReadFloat();
            value.bulletTracerSpeed = reader.ReadFloat();
            value.posSway = reader.ReadFloat();
            value.posMaxSway = reader.ReadFloat();
            value.posSpeedSway = reader.ReadFloat();
            value.rotSway = reader.ReadFloat();
            value.rotMaxSway = reader.ReadFloat();
            value.rotSpeedSway = reader.ReadFloat();
            value.posSwayADS = reader.ReadFloat();
            value.posMaxSwayADS = reader.ReadFloat();
            value.posSpeedSwayADS = reader.ReadFloat();
            value.rotSwayADS = reader.ReadFloat();
            value.rotMaxSwayADS = reader.ReadFloat();
            value.rotSpeedSwayADS = reader.ReadFloat();
            // The three bools are read at the same point in the sequence where _Write_Gun wrote
            // them.
            value.rotSwayX = reader.ReadBool();
            value.rotSwayY = reader.ReadBool();
            value.rotSwayZ = reader.ReadBool();
            value.adsPosition = reader.ReadVector3();
            value.adsPositionTPS = reader.ReadVector3();
            value.adsSpeed = reader.ReadFloat();
            value.moveFactor = reader.ReadFloat();
            value.moveFactorADS = reader.ReadFloat();
            value.timeToShootAfterSprint = reader.ReadFloat();
            value.sprintPos = reader.ReadVector3();
            value.sprintRot = reader.ReadVector3();
            value.sprintMoveSpeed = reader.ReadFloat();
            value.sprintRotSpeed = reader.ReadFloat();
            value.gunKickX = reader.ReadFloat();
            value.gunKickY = reader.ReadFloat();
            value.gunKickZ = reader.ReadFloat();
            value.gunKickSnappiness = reader.ReadFloat();
            value.gunKickReturnSpeed = reader.ReadFloat();
            value.zoomFactor = reader.ReadFloat();
            value.timeToShootAfterADS = reader.ReadFloat();
            value.positionFPS = reader.ReadVector3();
            value.positionTPS = reader.ReadVector3();
            // Delegates to _Read_GunSight, which consumes the sight's presence bool and, if
            // present, its name. The hand positions that follow are read only after that.
            value.sight = _Read_GunSight(reader);
            value.RightHintPosFPS = reader.ReadVector3();
            value.LeftHintPosFPS = reader.ReadVector3();
            value.RightHintPosTPS = reader.ReadVector3();
            value.LeftHintPosTPS = reader.ReadVector3();
            value.reloadPos = reader.ReadVector3();
            // Last field; must stay last to match _Write_Gun.
            value.reloadSpeed = reader.ReadFloat();
            return value;
        }
        /// <summary>
        /// Casts the read int to GunType without validation.
        /// </summary>
        public static global::GunType _Read_GunType(Mirror.NetworkReader reader)
        {
            return (global::GunType)reader.ReadInt();
        }
        /// <summary>
        /// Casts the read int to GunCategorie without validation.
        /// </summary>
        public static global::GunCategorie _Read_GunCategorie(Mirror.NetworkReader reader)
        {
            return (global::GunCategorie)reader.ReadInt();
        }
        /// <summary>
        /// Mirrors _Write_GunSight. A false bool returns null; otherwise a new GunSight is created
        /// and only accesoryName is filled in from the stream.
        /// </summary>
        public static global::GunSight _Read_GunSight(Mirror.NetworkReader reader)
        {
            if (reader.ReadBool() == false) { return null; }
            global::GunSight value = ScriptableObject.CreateInstance<global::GunSight>();
            value.accesoryName = reader.ReadString();
            return value;
        }
        /// <summary>
        /// Int-cast encoding, as for the other game enums.
        /// </summary>
        public static void _Write_PlayerInteractShipTypeSlot(Mirror.NetworkWriter writer, global::PlayerInteractShip.TypeSlot value)
        {
            writer.WriteInt((int)value);
        }
        /// <summary>
        /// Decodes the int and casts it back to PlayerInteractShip.TypeSlot as is.
        /// </summary>
        public static global::PlayerInteractShip.TypeSlot _Read_PlayerInteractShipTypeSlot(Mirror.NetworkReader reader)
        {
            return (global::PlayerInteractShip.TypeSlot)reader.ReadInt();
        }
        /// <summary>
        /// PlayerState is sent as its int value.
        /// </summary>
        public static void _Write_PlayerState(Mirror.NetworkWriter writer, global::PlayerState value)
        {
            writer.WriteInt((int)value);
        }
        /// <summary>
        /// Casts the read int back to PlayerState; undefined values are not rejected.
        /// </summary>
        public static global::PlayerState _Read_PlayerState(Mirror.NetworkReader reader)
        {
            return (global::PlayerState)reader.ReadInt();
        }
        /// <summary>
        /// Hitbox type is sent as an int, like the other game enums.
        /// </summary>
        public static void _Write_GroundPlayerHitboxType(Mirror.NetworkWriter writer, global::GroundPlayerHitboxType value)
        {
            writer.WriteInt((int)value);
        }
        /// <summary>
        /// Casts the read int back to GroundPlayerHitboxType with no range check.
        /// </summary>
        public static global::GroundPlayerHitboxType _Read_GroundPlayerHitboxType(Mirror.NetworkReader reader)
        {
            return (global::GroundPlayerHitboxType)reader.ReadInt();
        }
    }
}
