// The asteroid field spawned by a running host, the SoundManager, and the effect scripts, each
// stepped frame by frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its scene from bare objects and components, steps it with Frames and Seconds,
/// and checks what the effect scripts did to transforms, materials, audio and lights.
/// </summary>
public class EffectTests : World
{
    /// <summary>A Sound entry of a SoundManager: its own object and AudioSource, a clip of the given length (0: until stopped).</summary>
    public static AudioSource Sound(SoundManager manager, string name, float length = 0f)
    {
        // The Sound sits on its own object under the manager, and its name field is set to the
        // same name that PlaySound, StopSound and isPlaying are called with.
        Sound sound = Add<Sound>(name, manager.gameObject, ("name", name));
        // The AudioSource is on the Sound's own object, so a test can move one sound away from the
        // camera without moving the others.
        sound.source = sound.gameObject.AddComponent<AudioSource>();
        // The clip length sets when a played sound ends by itself: "Shot" at 0.5 s has stopped
        // 0.55 s after it starts.
        sound.source.clip = new AudioClip { length = length };
        // Only sounds added to lst are reached by the manager; "Nope" is never added, and the test
        // checks that asking for it plays nothing.
        manager.lst.Add(sound);
        return sound.source;
    }

    /// <summary>
    /// Gives the angle in degrees between two rotations from the w of the relative rotation, which
    /// is cos(θ/2). Abs treats q and -q as the same rotation, and Min keeps rounding above 1 away
    /// from Acos, which would return NaN. For a 30° turn, w = cos 15° ≈ 0.966, Acos gives 0.2618
    /// rad, and doubling it gives 0.5236 rad, or 30°.
    /// </summary>
    static float Turned(Quaternion a, Quaternion b) => 2f * Mathf.Acos(Mathf.Min(1f, Mathf.Abs((Quaternion.Inverse(a) * b).w))) * Mathf.Rad2Deg;

    [Fact]
    public void AsteroidSpawnersFillTheirShapeWithRandomAsteroidsThatTurnAndOverlapsAtSpawnGo()
    {
        // With autoCreatePlayer off, starting the host spawns no player object beside the asteroid
        // fields.
        NetworkManager manager = Add<NetworkManager>("NetworkManager", null, ("autoCreatePlayer", false));
        GameObject prefab = Arsenal.Prefab("Asteroid");
        prefab.AddComponent<NetworkIdentity>();
        List<GameObject> meshes = Enumerable.Range(0, 3).Select(i => Obj("Mesh " + i, prefab, false)).ToList();
        AsteroidRandomMesh random = prefab.AddComponent<AsteroidRandomMesh>();
        Set(random, "randomSize", new Vector2(2, 4));
        Set(random, "go_meshes", meshes);
        Set(prefab.AddComponent<AteroidRandomRotation>(), "speedRotation", new Vector2(30, 30));
        // One inside-test per shape, with 0.01 of slack for float rounding at radius 100: CIRCLE_X
        // keeps y at 0, CIRCLE_Y keeps z at 0, SPHERE_OUT lies on the surface and SPHERE_IN lies
        // anywhere within it.
        var shapes = new (AsteroidSpawner.TypeShape shape, Func<Vector3, bool> inside)[]
        {
            (AsteroidSpawner.TypeShape.CIRCLE_X, p => p.y == 0 && p.magnitude <= 100.01f),
            (AsteroidSpawner.TypeShape.CIRCLE_Y, p => p.z == 0 && p.magnitude <= 100.01f),
            (AsteroidSpawner.TypeShape.SPHERE_OUT, p => Mathf.Abs(p.magnitude - 100) < 0.01f),
            (AsteroidSpawner.TypeShape.SPHERE_IN, p => p.magnitude <= 100.01f),
        };
        // Every field has 25 asteroids at radius 100, each with its own parent object, and only
        // the first field also spawns a master asteroid.
        AsteroidSpawner[] spawners = shapes.Select((s, i) =>
        {
            AsteroidSpawner spawner = CapitalShips.Net<AsteroidSpawner>("Field " + s.shape, ("shape", s.shape), ("numberSpawn", 25), ("radius", 100f),
                ("spawnMasterAsteroid", i == 0), ("pfAsteroid", prefab), ("parent", Obj("Asteroids " + s.shape).transform));
            // Fields stand 1000 units apart on x, so no field of radius 100 overlaps another, and
            // offsets are measured from each field's own centre.
            spawner.transform.position = new Vector3(i * 1000, 50, 0);
            return spawner;
        }).ToArray();

        manager.StartHost();
        // 0.15 s covers the 0.1 s asteroid init described below, so every asteroid has spawned and
        // settled before the checks.
        Seconds(0.15f);
        for (int i = 0; i < spawners.Length; i++)
        {
            AsteroidSpawner spawner = spawners[i];
            Transform parent = Get<Transform>(spawner, "parent");
            // The first field holds 26 ids, its 25 asteroids plus the master, and every other
            // field holds 25.
            Assert.Equal(i == 0 ? 26 : 25, spawner.asteroidId.Count);
            Assert.Equal(spawner.asteroidId.Count, parent.childCount);
            foreach (uint id in spawner.asteroidId)
            {
                // On a host the client shares the server's spawned objects, so each id from the
                // field can be looked up on the client side.
                NetworkIdentity asteroid = NetworkClient.spawned[id];
                AsteroidRandomMesh rock = asteroid.GetComponent<AsteroidRandomMesh>();
                Assert.Same(parent, asteroid.transform.parent);
                GameObject mesh = Assert.Single(Get<List<GameObject>>(rock, "go_meshes"), m => m.activeSelf);
                Vector3 offset = asteroid.transform.position - spawner.transform.position;
                // The master sits exactly at its field's centre; every other asteroid must pass
                // its field's shape test.
                if (rock.isMaster) Assert.Equal(Vector3.zero, offset);
                else Assert.True(shapes[i].inside(offset), shapes[i].shape + " asteroid at " + offset);
                // A master's active mesh is scaled between 10 and 19, an ordinary asteroid's
                // between 2 and 3.
                Assert.InRange(mesh.transform.localScale.x, rock.isMaster ? 10 : 2, rock.isMaster ? 19 : 3);
            }
        }
        // Across all four fields, exactly one master exists.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<AsteroidRandomMesh>(), r => r.isMaster);

        Transform turning = NetworkClient.spawned[spawners[1].asteroidId[0]].transform;
        Quaternion before = turning.rotation;
        Seconds(1f);
        // At 30°/s one second gives up to 30°; the 25° lower bound leaves room for frame stepping,
        // and 30.1 for rounding.
        Assert.InRange(Turned(before, turning.rotation), 25f, 30.1f);

        // On a host and on a server alone, an asteroid hit before its init (0.1 s) goes; one hit after it, or the master, stays.
        foreach (Action start in new Action[] { manager.StartHost, manager.StartServer })
        {
            // Stopping the host first makes each restart spawn a fresh set of fields and
            // asteroids.
            manager.StopHost();
            start();
            // Ids are read from the end of the list, so they come from the newest spawn: the last
            // and the second-to-last asteroid of field 1.
            AsteroidRandomMesh early = NetworkServer.spawned[spawners[1].asteroidId[^1]].GetComponent<AsteroidRandomMesh>();
            AsteroidRandomMesh late = NetworkServer.spawned[spawners[1].asteroidId[^2]].GetComponent<AsteroidRandomMesh>();
            AsteroidRandomMesh master = NetworkServer.spawned[spawners[0].asteroidId[^26]].GetComponent<AsteroidRandomMesh>();
            // Both hits come straight after the start, before the 0.1 s init has run; only the
            // ordinary asteroid is expected to go.
            EngineLoop.Send(early.gameObject, "OnCollisionEnter", new Collision(null));
            EngineLoop.Send(master.gameObject, "OnCollisionEnter", new Collision(null));
            Seconds(0.15f);
            // Sent after the 0.15 s wait, so this asteroid is already initialised when it is hit.
            EngineLoop.Send(late.gameObject, "OnCollisionEnter", new Collision(null));
            // One frame lets the pending Destroy take effect; after that, Unity's overloaded ==
            // reports the destroyed object as null.
            Frames(1);
            Assert.True(early == null);
            Assert.True(master != null && master.isMaster && late != null && late.isInit);
        }
    }

    [Fact]
    public void SoundManagerPlaysByNameOnceWithinHearingStopsAndFades()
    {
        // The MainCamera tag lets the manager find the listener through Camera.main; hearing range
        // is measured from this camera.
        Camera camera = Add<Camera>("Main Camera");
        camera.tag = "MainCamera";
        SoundManager sounds = Add<SoundManager>("Sounds");
        AudioSource shot = Sound(sounds, "Shot", 0.5f), engine = Sound(sounds, "Engine"), far = Sound(sounds, "Far");
        // At 600 units from the camera at the origin, "Far" is out of hearing. Moving the camera
        // to z 150 (450 units) brings it in, so the limit lies between 450 and 600.
        far.transform.position = new Vector3(0, 0, 600);

        sounds.PlaySound("Shot");
        Assert.True(sounds.isPlaying("Shot"));
        Seconds(0.3f);
        sounds.PlaySoundOneTime("Shot");
        Seconds(0.25f);
        Assert.False(shot.isPlaying);
        sounds.PlaySoundOneTime("Shot");
        // Once the sound has stopped, a one-time play starts it again.
        Assert.True(shot.isPlaying);
        sounds.StopSound("Shot");
        Assert.False(shot.isPlaying);

        sounds.PlaySound("Far");
        sounds.PlaySoundOneTime("Far");
        // Neither play call makes a sound beyond hearing range.
        Assert.False(far.isPlaying);
        camera.transform.position = new Vector3(0, 0, 150);
        sounds.PlaySound("Far");
        Assert.True(far.isPlaying);

        sounds.PlaySound("Nope");
        sounds.PlaySound("Nope", Vector3.zero);
        Assert.False(shot.isPlaying || engine.isPlaying);
        // Unknown names start nothing and create no "One shot audio" object, which is the name
        // Unity's AudioSource.PlayClipAtPoint gives its temporary object.
        Assert.Null(GameObject.Find("One shot audio"));
        sounds.PlaySound("Shot", new Vector3(5, 0, 0));
        // Giving a position plays the clip through a one-shot object placed at that point.
        Assert.Equal(new Vector3(5, 0, 0), GameObject.Find("One shot audio").transform.position);

        sounds.PlaySound("Engine");
        // With one frame taken as 1/60 s, 30 calls bring the volume from 1 to 0.5, a drop of 1/60
        // per call.
        for (int i = 0; i < 30; i++) { sounds.DecreaseSound("Engine", 1f, 0.2f); Frames(1); }
        Assert.Equal(0.5f, engine.volume, 3);
        for (int i = 0; i < 60; i++) { sounds.DecreaseSound("Engine", 1f, 0.2f); Frames(1); }
        // Another 60 calls would reach -0.5, but the volume stops at the 0.2 floor; the lower
        // bound allows one step past it.
        Assert.InRange(engine.volume, 0.2f - 1f / 60, 0.2f);
        // Reaching the floor lowers the volume but does not stop the sound.
        Assert.True(engine.isPlaying);
    }

    [Fact]
    public void LightsBlinkAndFlickerHudImagesTurnAndTheShieldShowsWhereItIsClicked()
    {
        MeshRenderer lamp = Add<MeshRenderer>("Lamp");
        Add<BlinkEmissive>("Blink", null, ("elements", new List<BlinkElement> { new BlinkElement { renderer = lamp, blinkMin = 0.2f, blinkMax = 1f, emissiveMax = 5f, color = Color.red } }));
        Light light = Add<Light>("Fire Light");
        // The flicker script turns the light off by the first frame, then toggles it 9 or 10 times
        // in the next 29 frames.
        light.gameObject.AddComponent<WFX_LightFlicker>();
        Image left = Add<Image>("Loading Left"), right = Add<Image>("Loading Right");
        left.gameObject.AddComponent<SP_RotateImageUi>();
        // direction 1 makes the right image turn the opposite way from the left one, whose
        // direction is left at its default.
        Set(right.gameObject.AddComponent<SP_RotateImageUi>(), "direction", 1);
        GameObject hint = Add<DisableOnStart>("Editor Hint").gameObject;
        Camera camera = Add<Camera>("Main Camera");
        camera.tag = "MainCamera";
        // The shield sphere has radius 5 and is centred 20 units in front of the camera at the
        // origin, so a ray through the screen centre reaches its near side at z 15.
        SphereCollider shield = Add<SphereCollider>("Shield", null, ("radius", 5f));
        shield.transform.position = new Vector3(0, 0, 20);
        ForceShieldController shieldFx = shield.gameObject.AddComponent<ForceShieldController>();
        shield.gameObject.AddComponent<ForceShieldSample>();

        Frames(1);
        Assert.Equal(Color.red, lamp.material.GetColor("_Color"));
        Assert.Equal(0.5f, lamp.material.GetFloat("_Power"));
        Assert.False(light.enabled);
        Assert.False(hint.activeSelf);
        int toggles = 0;
        // Counts the frames on which the light's enabled state changed.
        for (int i = 0; i < 29; i++) { bool was = light.enabled; Frames(1); if (light.enabled != was) toggles++; }
        Assert.InRange(toggles, 9, 10);
        Seconds(1f);
        Assert.Equal(5f, lamp.material.GetFloat("_Power"));
        Seconds(1f);
        Assert.Equal(0.5f, lamp.material.GetFloat("_Power"));
        // Frame time so far is 1 + 29 frames (0.5 s) plus 2 s, 2.5 s in all. At 150°/s that is
        // 375°, which is 15° after wrapping; the right image shows 360 − 15 = 345°.
        Assert.Equal(150f * 2.5f % 360, left.transform.localEulerAngles.z, 1);
        Assert.Equal(360 - 150f * 2.5f % 360, right.transform.localEulerAngles.z, 1);

        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
        Press(KeyCode.Mouse0);
        Input.mousePosition = Vector3.zero;
        // A click at the screen corner misses the shield, so only the centre click adds a hit.
        Press(KeyCode.Mouse0);
        var hit = Assert.Single(shieldFx.hits);
        Assert.Equal(new Vector3(0, 0, 15), hit.position);
        // Each hit records the point where the ray met the shield, with a duration of 0.5 and a
        // radius of 1.
        Assert.Equal((0.5f, 1f), (hit.duration, hit.radius));

        GameObject arms = Obj("Arms");
        GameObject grandchild = Obj("Finger", Obj("Hand", arms));
        // With true, the layer is set on the whole hierarchy, down to the grandchild.
        arms.ChangeLayers(LayerMask.NameToLayer("PlayerArm"), true);
        Assert.Equal(LayerMask.NameToLayer("PlayerArm"), grandchild.layer);
        // This call changes only the root: the grandchild keeps the PlayerArm layer.
        arms.ChangeLayers("RemotePlayer");
        Assert.Equal(LayerMask.NameToLayer("RemotePlayer"), arms.layer);
        Assert.Equal(LayerMask.NameToLayer("PlayerArm"), grandchild.layer);
    }

    [Fact]
    public void BlastGrowsAndShakesTheCamerasItReachesThenTheyEaseBack()
    {
        // The player is built inactive so all its fields are set before it wakes, and
        // GroundPlayerSystem is disabled so only the shake scripts move the camera and arms.
        GameObject player = Obj("GroundPlayer", null, false);
        GroundPlayerSystem system = player.AddComponent<GroundPlayerSystem>();
        system.enabled = false;
        system.fpsCamera = Obj("FPS Camera", player).AddComponent<Camera>();
        system.fpsGO = Obj("FPS Arms", player);
        ShakeCamera camShake = system.fpsCamera.gameObject.AddComponent<ShakeCamera>();
        system.fpsGO.AddComponent<ShakeCamera>();
        system.fpsCamera.transform.localPosition = new Vector3(0, 1.7f, 0);
        CapsuleCollider body = Obj("Body", player).AddComponent<CapsuleCollider>();
        body.tag = "GroundPlayer";
        // Six units from the blast centre, inside its final radius of 10.
        player.transform.position = new Vector3(6, 0, 0);
        player.SetActive(true);
        SphereCollider blast = Add<SphereCollider>("Explosion", null, ("radius", 10f));
        blast.isTrigger = true;
        blast.gameObject.AddComponent<TriggerShakeCamera>();
        Set(blast.GetComponent<TriggerShakeCamera>(), "duration", 0.5f);
        Set(blast.GetComponent<TriggerShakeCamera>(), "magnitude", 1f);

        Frames(1);
        // The radius grows by 10/60 per frame: after 1 frame it is 10/60, after 31 frames
        // 10·31/60, and it stops at 10 after one second.
        Assert.Equal(10f / 60, blast.radius, 3);
        Seconds(0.5f);
        Assert.Equal(10f * 31 / 60, blast.radius, 3);
        Seconds(1f);
        Assert.Equal(10f, blast.radius, 1);

        // The trigger is sent by hand, with the player's tagged body as the other collider.
        EngineLoop.Send(blast.gameObject, "OnTriggerEnter", body);
        Vector3 camStart = system.fpsCamera.transform.localPosition;
        float camMoved = 0, armsMoved = 0;
        // Records the largest single-frame jump of camera and arms over 29 frames, and checks that
        // the camera's z never changes, so the shake stays in x and y.
        for (int i = 0; i < 29; i++)
        {
            Vector3 cam = system.fpsCamera.transform.localPosition, arm = system.fpsGO.transform.localPosition;
            Frames(1);
            camMoved = Mathf.Max(camMoved, (system.fpsCamera.transform.localPosition - cam).magnitude);
            armsMoved = Mathf.Max(armsMoved, (system.fpsGO.transform.localPosition - arm).magnitude);
            Assert.Equal(cam.z, system.fpsCamera.transform.localPosition.z);
        }
        Assert.InRange(camMoved, 0.1f, 0.71f);
        Assert.InRange(armsMoved, 0.01f, 0.071f);
        // With a 0.5 s duration, or 30 frames, the shake is still on after the trigger frame and
        // 29 more frames.
        Assert.True(Get<bool>(camShake, "isShacking"));
        Frames(1);
        // The 30th frame ends it.
        Assert.False(Get<bool>(camShake, "isShacking"));
        Seconds(3f);
        // Within 3 s the camera eases back to its start, and the arms back to their local origin.
        Assert.True((system.fpsCamera.transform.localPosition - camStart).magnitude < 0.01f);
        Assert.True(system.fpsGO.transform.localPosition.magnitude < 0.01f);
    }

    [Fact]
    public void TracersStopAtTheirHitFakeFireFliesAtItsTargetsAndDecalsFadeAndGo()
    {
        GameObject tracerPrefab = Arsenal.Prefab("Tracer");
        tracerPrefab.AddComponent<BulletTracer>();
        // The hit point is 25 units ahead of the muzzle along z.
        Vector3 muzzle = new Vector3(0, 1, 0), hitPos = new Vector3(0, 1, 25);
        GameObject tracer = UnityEngine.Object.Instantiate(tracerPrefab, muzzle, Quaternion.LookRotation(hitPos - muzzle));
        tracer.GetComponent<BulletTracer>().Init(hitPos, (hitPos - muzzle).normalized, 600f);
        // At 600 units/s and 1/60 s per frame the tracer moves 10 units per frame, so it is at z
        // 20 after two frames.
        Frames(2);
        Assert.Equal(20f, tracer.transform.position.z, 3);
        Frames(1);
        // The next step would carry it past z 25, so the tracer stops at the hit and is destroyed.
        Assert.True(tracer == null);

        GameObject projectilePrefab = Arsenal.Prefab("Fake Laser");
        // Without gravity each fake projectile flies straight at its aim point.
        projectilePrefab.AddComponent<Rigidbody>().useGravity = false;
        Set(projectilePrefab.AddComponent<CS_FakeProjectile>(), "speed", 100f);
        SphereCollider[] targets = { Add<SphereCollider>("Red Frigate"), Add<SphereCollider>("Red Cruiser") };
        targets[0].transform.position = new Vector3(0, 0, 2000);
        targets[1].transform.position = new Vector3(2000, 0, 0);
        CS_FakeFire fire = Add<CS_FakeFire>("Blue Battery", null, ("pfProjectile", projectilePrefab), ("targets", targets.Select(t => t.transform).ToList()), ("minMax", new Vector2(1, 1)));
        Seconds(1.05f);
        CS_FakeProjectile[] shots = UnityEngine.Object.FindObjectsOfType<CS_FakeProjectile>();
        Assert.Equal(2, shots.Length);
        Assert.True(targets.Select(t => t.transform).SequenceEqual(shots.Select(s => s.target)));
        foreach (CS_FakeProjectile shot in shots)
        {
            Assert.Same(fire.gameObject, shot.owner);
            // Each shot is within 5 units of half its random offset; at speed 100, 5 units is
            // about the 0.05 s it has flown since firing.
            Assert.Equal(shot.random / 2, shot.transform.position, new Vector3Comparer(5f));
        }
        float[] distances = shots.Select(s => (s.target.position + s.random - s.transform.position).magnitude).ToArray();
        // Disabling the battery stops new shots, so the array keeps the only two projectiles.
        fire.enabled = false;
        Seconds(1f);
        for (int i = 0; i < 2; i++)
            Assert.True((shots[i].target.position + shots[i].random - shots[i].transform.position).magnitude < distances[i] - 50);
        EngineLoop.Send(shots[0].gameObject, "OnCollisionEnter", new Collision(targets[1]));
        // shots[1] aims at targets[1] and is destroyed by hitting it; shots[0] aims at targets[0]
        // and survives hitting targets[1].
        EngineLoop.Send(shots[1].gameObject, "OnCollisionEnter", new Collision(targets[1]));
        Frames(1);
        Assert.True(shots[0] != null && shots[1] == null);
        Seconds(13.9f);
        Assert.True(shots[0] != null);
        Seconds(0.2f);
        // The surviving shot goes between 13.9 s and 14.1 s after that collision frame.
        Assert.True(shots[0] == null);

        GameObject decalPrefab = Arsenal.Prefab("Bullet Impact");
        // The wrapper's timer is 2 s and its child decal's timer is 3 s.
        Set(decalPrefab.AddComponent<DecalsDeleteWrapper>(), "timeToDelete", 2f);
        GameObject decalChild = Obj("Decal", decalPrefab);
        decalChild.AddComponent<MeshRenderer>();
        Set(decalChild.AddComponent<DecalsDeleteOverTime>(), "timeToDelete", 3f);
        Set(decalPrefab.GetComponent<DecalsDeleteWrapper>(), "child", decalChild);
        GameObject wall = Obj("Wall");
        wall.transform.localScale = new Vector3(2, 2, 2);
        GameObject fading = UnityEngine.Object.Instantiate(decalPrefab, Vector3.zero, Quaternion.identity);
        GameObject linked = UnityEngine.Object.Instantiate(decalPrefab, new Vector3(0, 0, 1), Quaternion.identity);
        GameObject linkedDecal = linked.transform.GetChild(0).gameObject;
        linked.GetComponent<DecalsDeleteWrapper>().LinkObject(wall.transform);
        GameObject particle = Obj("Sparks", Obj("Impact", wall));
        // DecalsSetParent unparents the particle and gives it scale one, even though the wall it
        // sat under has scale 2.
        particle.transform.parent.gameObject.AddComponent<DecalsSetParent>().particle = particle;
        Frames(1);
        Assert.True(linked == null);
        Assert.Same(wall.transform, linkedDecal.transform.parent);
        Assert.Null(particle.transform.parent);
        Assert.Equal(Vector3.one, particle.transform.localScale);
        Seconds(1f);
        // One second in, the fading decal's Alpha is still about 1.
        Assert.Equal(1f, fading.GetComponentInChildren<MeshRenderer>().material.GetFloat("Alpha"), 1);
        Seconds(1f);
        Assert.True(fading == null);
        // The unlinked decal goes with its wrapper at 2 s; the linked decal lives on its own 3 s
        // timer and is gone by 3.1 s.
        Assert.True(linkedDecal != null);
        Seconds(1.1f);
        Assert.True(linkedDecal == null);
    }

    /// <summary>
    /// Matches vectors lying within a set distance of each other, for Assert.Equal.
    /// </summary>
    class Vector3Comparer : IEqualityComparer<Vector3>
    {
        readonly float tolerance;
        public Vector3Comparer(float tolerance) { this.tolerance = tolerance; }
        public bool Equals(Vector3 a, Vector3 b) => (a - b).magnitude <= tolerance;
        /// <summary>
        /// A constant hash never tells vectors apart, so every comparison falls through to Equals
        /// and its tolerance.
        /// </summary>
        public int GetHashCode(Vector3 v) => 0;
    }
}
