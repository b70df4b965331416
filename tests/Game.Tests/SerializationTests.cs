// The readers and writers that GeneratedNetworkCode registers at start-up read back what they wrote.
using System;
using System.Linq;
using System.Reflection;
using Mirror;
using UnityEngine;
using Xunit;

public class SerializationTests : World
{
    /// <summary>
    /// Writes the value with the Writer&lt;T&gt; delegate into a fresh NetworkWriter, then reads it
    /// back with Reader&lt;T&gt; from the written bytes, so each assertion compares what was
    /// written with what a separate reader rebuilt from those bytes.
    /// </summary>
    static T RoundTrip<T>(T value)
    {
        NetworkWriter writer = new NetworkWriter();
        Writer<T>.write(writer, value);
        return Reader<T>.read(new NetworkReader(writer.ToArray()));
    }

    /// <summary>
    /// Gives each public float, int, bool and Vector3 field declared on Gun itself a different
    /// value taken from a running counter, so a reader that swapped two fields of the same type
    /// would show up. For example, if the first field is a float it gets 2.5f, and if it is a
    /// Vector3 it gets (2, -2, 4). Fields of other types keep their defaults, except the name, type
    /// and category set after the loop.
    /// </summary>
    static Gun FilledGun()
    {
        Gun gun = ScriptableObject.CreateInstance<Gun>();
        int i = 1;
        foreach (FieldInfo f in typeof(Gun).GetFields().Where(f => f.DeclaringType == typeof(Gun)))
        {
            // The counter goes up for every field, even one whose type is skipped, so no two
            // filled fields share a value.
            i++;
            if (f.FieldType == typeof(float)) f.SetValue(gun, i + 0.5f);
            else if (f.FieldType == typeof(int)) f.SetValue(gun, i);
            else if (f.FieldType == typeof(bool)) f.SetValue(gun, i % 2 == 0);
            else if (f.FieldType == typeof(Vector3)) f.SetValue(gun, new Vector3(i, -i, i * 2));
        }
        gun.gunName = "AR-7";
        gun.type = GunType.BURST;
        gun.categorie = GunCategorie.SNIPER;
        return gun;
    }

    /// <summary>
    /// Compares each public field declared on Gun with object.Equals and passes the field name as
    /// the failure message. The sight field holds a separate object, so the test checks it on its
    /// own instead.
    /// </summary>
    static void AssertSameGun(Gun expected, Gun actual)
    {
        foreach (FieldInfo f in typeof(Gun).GetFields().Where(f => f.DeclaringType == typeof(Gun) && f.Name != "sight"))
            Assert.True(Equals(f.GetValue(expected), f.GetValue(actual)), f.Name);
    }

    [Fact]
    public void GameTypesAndMessagesReadBackAsWritten()
    {
        // The round trips use the readers and writers registered at start-up, so the engine loop
        // is initialized before any of them.
        EngineLoop.EnsureInitialized();
        Gun plain = FilledGun();
        AssertSameGun(plain, RoundTrip(plain));
        // A gun without a sight comes back with a null sight.
        Assert.Null(RoundTrip(plain).sight);

        Gun sighted = FilledGun();
        sighted.sight = ScriptableObject.CreateInstance<GunSight>();
        sighted.sight.accesoryName = "Holo";
        Gun back = RoundTrip(sighted);
        AssertSameGun(sighted, back);
        Assert.Equal("Holo", back.sight.accesoryName);
        // A null Gun is written and read back as null as well.
        Assert.Null(RoundTrip<Gun>(null));

        // Each enum value must come back unchanged, including the two TypeSlot enums that share a
        // name on different classes.
        Assert.Equal(Team.RED, RoundTrip(Team.RED));
        Assert.Equal(PlayerState.SHIP, RoundTrip(PlayerState.SHIP));
        Assert.Equal(PlayerInteractShip.TypeSlot.GUNNER, RoundTrip(PlayerInteractShip.TypeSlot.GUNNER));
        Assert.Equal(AIIneractShip.TypeSlot.PILOT, RoundTrip(AIIneractShip.TypeSlot.PILOT));
        Assert.Equal(GroundPlayerHitboxType.DOWN, RoundTrip(GroundPlayerHitboxType.DOWN));

        SpawnMessage spawn = new SpawnMessage
        {
            netId = 7, isLocalPlayer = true, isOwner = true, sceneId = 99, assetId = Guid.NewGuid(),
            position = new Vector3(1, 2, 3), rotation = Quaternion.Euler(0, 90, 0), scale = Vector3.one * 2,
            payload = new ArraySegment<byte>(new byte[] { 4, 5, 6 })
        };
        SpawnMessage spawnBack = RoundTrip(spawn);
        // The scalar fields are compared as one tuple, so a failure shows them all. The payload is
        // compared on its own by content, because ArraySegment equality compares the array
        // reference and offset, not the bytes.
        Assert.Equal((spawn.netId, spawn.isLocalPlayer, spawn.isOwner, spawn.sceneId, spawn.assetId, spawn.position, spawn.rotation, spawn.scale),
            (spawnBack.netId, spawnBack.isLocalPlayer, spawnBack.isOwner, spawnBack.sceneId, spawnBack.assetId, spawnBack.position, spawnBack.rotation, spawnBack.scale));
        Assert.Equal(spawn.payload.ToArray(), spawnBack.payload.ToArray());

        SceneMessage scene = new SceneMessage { sceneName = "Game", sceneOperation = SceneOperation.UnloadAdditive, customHandling = true };
        // The whole message is compared in one step with the default equality of Assert.Equal.
        Assert.Equal(scene, RoundTrip(scene));
    }
}
