// Job 24: the capital ship: hangar landing and the inside models, the airlock, the hangar's ship respawn.
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;
using Xunit;

public class CapitalShipTests : World
{
    static void NoErrors() => Assert.DoesNotContain(Debug.logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));

    static GameObject Walker(string name, string tag)
    {
        GameObject go = Obj(name);
        go.tag = tag;
        go.AddComponent<CapsuleCollider>();
        return go;
    }

    /// <summary>Frames in which the colliders stay in the triggers (each pair: trigger object, collider), as the physics step reports them.</summary>
    static void Stay(int frames, params (Component trigger, GameObject who)[] stays)
    {
        for (int i = 0; i < frames; i++)
        {
            foreach (var (trigger, who) in stays) EngineLoop.Send(trigger.gameObject, "OnTriggerStay", who.GetComponent<Collider>());
            Frames(1);
        }
    }

    [Fact]
    public void AirlockOpensTheFirstDoorThenDepressurisesThenOpensTheLastDoorAndWaitsForTheFirstDoor()
    {
        Add<NetworkManager>("NetworkManager", null, ("autoCreatePlayer", false));
        GameObject go = Obj("Airlock", null, false);
        go.AddComponent<NetworkIdentity>();
        GameObject firstDoor = Obj("FirstDoorVisual", go), lastDoor = Obj("LastDoorVisual", go), indicator = Obj("Indicator", go);
        firstDoor.transform.position = lastDoor.transform.position = new Vector3(0, 3, 0);
        indicator.AddComponent<MeshRenderer>();
        List<GameObject> lights = new List<GameObject>(), smokes = new List<GameObject>();
        for (int i = 0; i < 2; i++)
        {
            GameObject light = Obj("Light", Obj("Rotator" + i, go), false);
            light.AddComponent<Light>().intensity = 0;
            lights.Add(light);
            smokes.Add(Obj("Smoke" + i, go));
            Obj("Fx", smokes[i]).AddComponent<ParticleSystem>();
        }
        Airlock airlock = go.AddComponent<Airlock>();
        foreach (var (f, v) in new (string, object)[] { ("firstDoorVisual", firstDoor), ("firstDoorMax", 3f), ("firstDoorMin", 0f), ("timeToClose", 1f), ("lastDoorVisual", lastDoor),
            ("lights", lights), ("smokes", smokes), ("indicator", indicator), ("doorSpeed", 3f), ("timeToDepress", 2f) }) Set(airlock, f, v);
        AirlockFirstDoor first = Add<AirlockFirstDoor>("FirstDoorTrigger", go);
        AirlockLastDoor last = Add<AirlockLastDoor>("LastDoorTrigger", go);
        go.SetActive(true);
        NetworkManager.singleton.StartHost();
        Frames(1);
        GameObject player = Walker("Player", "GroundPlayer"), soldier = Walker("Soldier", "Entity");

        EngineLoop.Send(first.gameObject, "OnTriggerEnter", player.GetComponent<Collider>());
        Stay(90, (first, player));
        Assert.True(airlock.firstDoorIsClose);
        Assert.InRange(firstDoor.transform.position.y, -0.1f, 0f);

        // The player goes on to the last door while a soldier stays in the first: the cycle waits, the first door stays open.
        Stay(120, (first, soldier), (last, player));
        Assert.False(airlock.beginSequences);
        Assert.InRange(firstDoor.transform.position.y, -0.1f, 0f);
        Assert.Equal(3f, lastDoor.transform.position.y);

        // The soldier leaves: the first door closes after timeToClose, then smoke, turning red lights, and the last door opens.
        Stay(60 + 62, (last, player));
        Assert.True(airlock.beginSequences);
        Assert.InRange(firstDoor.transform.position.y, 3f, 3.1f);
        Stay(30, (last, player));
        Assert.True(smokes.All(s => s.GetComponentInChildren<ParticleSystem>().isPlaying));
        Assert.True(lights.All(l => l.activeSelf && l.GetComponent<Light>().intensity > 4));
        Assert.NotEqual(Quaternion.identity, lights[0].transform.parent.rotation);
        Assert.Equal(Color.red, indicator.GetComponent<MeshRenderer>().material.color);
        Assert.Equal(3f, lastDoor.transform.position.y);
        Stay(90 + 62, (last, player));
        Assert.InRange(lastDoor.transform.position.y, -0.1f, 0f);
        Assert.Equal(Color.green, indicator.GetComponent<MeshRenderer>().material.color);
        Assert.True(lights.All(l => !l.activeSelf));

        // The player walks out: the last door closes again.
        Frames(62);
        Assert.InRange(lastDoor.transform.position.y, 3f, 3.1f);
        Assert.False(airlock.beginSequences || airlock.firstDoorIsClose);
        NoErrors();
    }
}
