// AI soldiers (spawn, patrol, fight, help, death and respawn, boarding), AI ships (take-off, patrol, attack,
// obstacles) and dropships, run by the host each frame.
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact builds a match through Troops.Enter or AIShips.Enter. It then moves the host loop
/// forward with Frames or Seconds, checks the state of the soldiers or ships, and ends with
/// NoErrors.
/// </summary>
public class AITests : World
{
    /// <summary>
    /// Distance on the ground plane only, with height dropped. For example, (0, 1, 0) and (3, 7, 4)
    /// are 5 apart. The spawn points sit one unit up, so a soldier's height does not count against
    /// the 0.5 margin.
    /// </summary>
    static float Flat(Vector3 a, Vector3 b) => Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));

    [Fact]
    public void MatchStartSpawnsNamedArmedSoldiersAtTheirPointsThatPatrolFacingTheirWay()
    {
        // The extra red spawn point does not change the outcome. The checks below still expect two
        // red soldiers, at the first two red points in order.
        Troops.Enter(Team.BLUE, more: () => Troops.manager.redSpawn.Add(Obj("AI Spawn RED").transform));
        AIManager manager = Troops.manager;
        Assert.Equal(2, manager.blueAI.Count);
        Assert.Equal(2, manager.redAI.Count);
        // A valid name is one prefix followed by exactly one suffix, such as "Jack" + "ry" =
        // "Jackry". The check at the foot of the loop strips a matching prefix and looks up the
        // rest among the suffixes.
        string[] prefixes = { "Joh", "Arm", "Jack", "Ter", "Hom", "Zack", "Ka" }, suffixes = { "ny", "ard", "and", "ky", "ry", "ron", "che" };
        for (int i = 0; i < 2; i++)
        {
            // Soldier i of each team is expected at spawn point i of its team, within 0.5 on the
            // ground plane.
            Assert.True(Flat(manager.blueAI[i].transform.position, Troops.blueSpawns[i]) < 0.5f);
            Assert.True(Flat(manager.redAI[i].transform.position, Troops.redSpawns[i]) < 0.5f);
        }
        foreach (GameObject soldier in manager.blueAI.Concat(manager.redAI))
        {
            GroundAI ai = soldier.GetComponent<GroundAI>();
            Assert.Contains(prefixes, p => ai.nameAI.StartsWith(p) && suffixes.Contains(ai.nameAI.Substring(p.Length)));
            Gun gun = soldier.GetComponent<WeaponController>().equippedGun;
            Assert.NotNull(gun);
            Assert.NotEqual("PX9", gun.gunName);
            Assert.False(ai.defenseMode);
            TMP_Text label = soldier.GetComponentInChildren<TMP_Text>(true);
            // The name over a soldier's head is shown only for blue, the player's team, so only
            // blue labels have their text checked against the soldier's name.
            Assert.Equal(ai.team == Team.BLUE, label.gameObject.activeSelf);
            if (ai.team == Team.BLUE) Assert.Equal(ai.nameAI, label.text);
        }
        // The server's red AI net id list must match the red soldiers' identities in the same
        // order.
        Assert.Equal(manager.redAI.Select(s => s.GetComponent<NetworkIdentity>().netId), ServerGameManager.instance.redTeamAIPlayerNetID);

        GameObject patroller = manager.blueAI[0];
        GroundAI patrol = patroller.GetComponent<GroundAI>();
        Assert.Equal(IAState.PATROL, patrol.currentState);
        Assert.Contains(patrol.currentTarget, manager.patrolCapitalBlue);
        float before = Vector3.Distance(patroller.transform.position, patrol.currentTarget.transform.position);
        GameObject point = patrol.currentTarget;
        Seconds(1f);
        // Precision 1 compares the two values rounded to one decimal place. One second of walking
        // must therefore shorten the distance by about 2, giving a speed near 2 units a second.
        Assert.Equal(before - 2f, Vector3.Distance(patroller.transform.position, point.transform.position), 1);
        Seconds(0.5f);
        Vector3 path = point.transform.position - patroller.transform.position;
        // The path is flattened to the ground plane, so only the soldier's heading is compared,
        // not any height difference.
        Assert.True(Vector3.Angle(patroller.transform.forward, new Vector3(path.x, 0, path.z)) < 1, "turned at 120 degrees a second to face along his path");
        NoErrors();
    }

    [Fact]
    public void SoldierShootsEnemiesThatComeIntoSightAndRangeWithItsGunAndChasesThemOut()
    {
        NetworkPlayer player = Troops.Enter(Team.BLUE);
        GroundAI blue = Troops.manager.blueAI[0].GetComponent<GroundAI>(), red = Troops.manager.redAI[1].GetComponent<GroundAI>();
        // The red soldier is put 12 across and 12 back, about 16.97 away. That is inside the
        // soldier range of 20 and the gun reach of 22.5 set by Troops.Enter.
        red.transform.position = blue.transform.position + new Vector3(12, 0, -12);
        Frames(1);
        Assert.Same(red.gameObject, blue.currentTarget);
        // The loop waits up to 90 frames for the first hit. The hp loss must then equal exactly
        // one shot of the blue soldier's gun.
        for (int i = 0; i < 90 && red.hp == 100; i++) Frames(1);
        Assert.Equal(100 - blue.GetComponent<WeaponController>().equippedGun.damage, red.hp);

        GroundPlayerSystem avatar = player.groundPlayer;
        GroundAI soldier = Troops.manager.redAI[0].GetComponent<GroundAI>();
        float damage = soldier.GetComponent<WeaponController>().equippedGun.damage;
        // The avatar is put at (4, -1, 5) in the soldier's own frame: ahead, to one side and one
        // unit lower, about 6.5 away. The soldier is first expected in FIND, then in ATTACK five
        // frames later.
        avatar.transform.position = soldier.transform.position + soldier.transform.rotation * new Vector3(4, -1, 5);
        Frames(1);
        Assert.Same(avatar.gameObject, soldier.currentTarget);
        Assert.Equal(IAState.FIND, soldier.currentState);
        Frames(5);
        Assert.Equal(IAState.ATTACK, soldier.currentState);
        for (int i = 0; i < 90 && avatar.CurHp == 100; i++) Frames(1);
        // The loop stops on the first frame the avatar's hp drops. One or two shots of the
        // soldier's gun are both accepted as the loss.
        Assert.Contains(100 - avatar.CurHp, new[] { damage, 2 * damage });

        // The avatar is moved 30 ahead, beyond the range of 20. One frame later the soldier must
        // be in CHASE and must gain more than 3 units on the avatar within a second.
        avatar.transform.position = soldier.transform.position + soldier.transform.forward * 30 + Vector3.down;
        Frames(1);
        Assert.Equal(IAState.CHASE, soldier.currentState);
        float before = Vector3.Distance(soldier.transform.position, avatar.transform.position);
        Seconds(1f);
        Assert.True(Vector3.Distance(soldier.transform.position, avatar.transform.position) < before - 3);
        NoErrors();
    }

    [Fact]
    public void ShotSoldierCallsForHelpDiesCreditingItsKillerAndRespawnsAfterItsDelay()
    {
        NetworkPlayer player = Troops.Enter(Team.BLUE);
        GameObject avatar = player.groundPlayer.gameObject;
        GameObject shot = Troops.manager.redAI[0], mate = Troops.manager.redAI[1];
        GroundAI ai = shot.GetComponent<GroundAI>(), helper = mate.GetComponent<GroundAI>();
        string name = ai.nameAI;
        // A first hit of 60 leaves 40 hp and names the avatar as the attacker. One frame later the
        // other red soldier is expected to target the avatar and chase it.
        ai.TakeDamage(60, shot.transform.position, avatar);
        Assert.Equal(40, ai.hp);
        Frames(1);
        Assert.Same(avatar, helper.currentTarget);
        Assert.Equal(IAState.CHASE, helper.currentState);
        float before = Vector3.Distance(mate.transform.position, avatar.transform.position);
        Seconds(0.5f);
        Assert.True(Vector3.Distance(mate.transform.position, avatar.transform.position) < before - 1);

        // The second hit of 60 takes the 40 hp left below zero, so the soldier is destroyed. The
        // player gets the kill and the soldier's name as lastFrag. Red drops from the 3 points
        // Troops.Enter starts with to 2.
        ai.TakeDamage(60, shot.transform.position, avatar);
        Frames(1);
        Assert.True(shot == null);
        Assert.Equal(1, player.playerKill);
        Assert.Equal(name, player.lastFrag);
        Assert.Equal((3, 2), (Match.client.blueTeamPoint, Match.client.redTeamPoint));
        // The list still holds two entries after the death, so the wait below counts only live
        // ones and gives up after 6 seconds.
        Assert.Equal(2, Troops.manager.redAI.Count);
        float died = Time.time;
        while (Troops.manager.redAI.Count(s => s != null) < 2 && Time.time < died + 6) Frames(1);
        // Respawn is expected 5 seconds after the death, compared to one decimal place.
        Assert.Equal(5f, Time.time - died, 1);
        GroundAI back = Troops.manager.redAI.Last().GetComponent<GroundAI>();
        Assert.Equal(name, back.nameAI);
        Assert.Equal(name, back.GetComponent<Net_AIWorldUI>().aiName);
        Assert.False(back.defenseMode);
        // The respawned soldier keeps its name and is not in defence mode. It must stand one unit
        // above one of the red spawn points, and its new net id must be on the server's red list.
        Assert.Contains(Troops.redSpawns, p => Vector3.Distance(p + Vector3.up, back.transform.position) < 0.1f);
        Assert.Contains(back.GetComponent<NetworkIdentity>().netId, ServerGameManager.instance.redTeamAIPlayerNetID);
        NoErrors();
    }

    /// <summary>The physics reports a spawner's ship parked inside its hangar and its capital's zone.</summary>
    static SP_ShipSystem Parked(ShipSpawner spawner, ShipGravityApplicator zone)
    {
        // The spawner's own ship is the one within 0.1 of the spawner's position. The trigger
        // messages are then delivered by hand with the first global collider of the hull.
        SP_ShipSystem ship = ShipEntityManager.Instance.shipList.First(s => Vector3.Distance(s.transform.position, spawner.transform.position) < 0.1f);
        Collider hull = ship.globalColliders[0].GetComponent<Collider>();
        EngineLoop.Send(spawner.gameObject, "OnTriggerEnter", hull);
        EngineLoop.Send(zone.gameObject, "OnTriggerEnter", hull);
        return ship;
    }

    /// <summary>The soldier wants a ship now: it walks to the cockpit AIManager sends it to, and the physics reports it in the
    /// cockpit's AI trigger when it gets there (`each` runs after every frame). Returns the ship.</summary>
    static SP_ShipSystem Board(GroundAI soldier, System.Action each = null)
    {
        soldier.canEnterShip = true;
        AIEnterCockpit door = null;
        // The loop runs up to 900 frames, until the soldier's target has an AIEnterCockpit child
        // and the soldier is within 0.5 of it. If none is found, door stays null and the next line
        // throws, which fails the test.
        for (int f = 0; f < 900 && (door == null || Vector3.Distance(soldier.transform.position, door.transform.position) > 0.5f); f++)
        {
            Frames(1);
            each?.Invoke();
            door = soldier.currentTarget?.GetComponentInChildren<AIEnterCockpit>();
        }
        EngineLoop.Send(door.gameObject, "OnTriggerEnter", soldier.GetComponent<Collider>());
        Frames(1);
        each?.Invoke();
        return door.GetComponentInParent<SP_ShipSystem>();
    }

    [Fact]
    public void SoldierSentToAFreeShipOfItsTeamPilotsItAndAPlayerTakingTheShipEjectsHim()
    {
        // Only one blue hunter is parked. Once the soldier may enter ships, it should switch to
        // USE_SHIP, aim for that ship's cockpit, and get at least 0.5 closer within ten frames.
        NetworkPlayer player = AIShips.Enter(Team.BLUE, () => Ships.Spawner(Team.BLUE, AIShips.Ship(), new Vector3(-50, 0, 10)));
        SP_ShipSystem ship = Parked(Ships.spawners[0], AIShips.blueZone);
        GroundAI soldier = Troops.manager.blueAI[0].GetComponent<GroundAI>();
        soldier.canEnterShip = true;
        Frames(1);
        Assert.Equal(IAState.USE_SHIP, soldier.currentState);
        Assert.Same(ship.cockpit, soldier.currentTarget);
        float before = Vector3.Distance(soldier.transform.position, ship.cockpit.transform.position);
        Frames(10);
        Assert.True(Vector3.Distance(soldier.transform.position, ship.cockpit.transform.position) < before - 0.5f);

        Assert.Same(ship, Board(soldier));
        AIIneractShip seat = soldier.GetComponent<AIIneractShip>();
        BaseShipIA ai = ship.GetComponent<BaseShipIA>();
        Assert.Same(soldier.gameObject, ship.currentPilot);
        Assert.True(ship.isOccupiedByPilot);
        Assert.Equal(AIIneractShip.TypeSlot.PILOT, seat.currentSlot);
        // While piloting, the soldier's collider, nav agent and weapon controller are all off. It
        // is held at the ship's playerPlace, and it stays there after the next frame.
        Assert.False(soldier.GetComponent<CapsuleCollider>().enabled || soldier.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled || soldier.GetComponent<WeaponController>().enabled);
        Assert.Equal(ship.playerPlace.position, soldier.transform.position);
        Assert.True(ai.enabled);
        Assert.Equal(Team.BLUE, ai.team);
        Frames(1);
        Assert.Equal(ShipIAState.takeOff, ai.state);
        Assert.Equal(ship.playerPlace.position, soldier.transform.position);

        GroundPlayerSystem avatar = player.groundPlayer;
        avatar.transform.position = ship.cockpit.transform.position + new Vector3(2, -1, 0);
        ((IInteractable)ship.cockpit.GetComponent<SP_Cockpit>()).Interact(avatar.gameObject);
        // The player's cockpit interaction ejects the soldier to playerExitPlace at once, before
        // any frame runs. The checks after the next frame see the soldier on foot again, the ship
        // AI off, the blue take-off queue empty and the player as pilot.
        Assert.Equal(ship.playerExitPlace.position, soldier.transform.position);
        Frames(1);
        Assert.Equal(AIIneractShip.TypeSlot.NOTHING, seat.currentSlot);
        Assert.True(soldier.GetComponent<NetworkTransform>().syncPosition && soldier.GetComponent<NetworkTransform>().syncRotation);
        Assert.True(soldier.GetComponent<CapsuleCollider>().enabled && soldier.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled && soldier.GetComponent<WeaponController>().enabled);
        Assert.False(ai.enabled);
        Assert.Empty(AIShips.manager.takeOffOrderBlue);
        Assert.Same(avatar.gameObject, ship.currentPilot);
        Assert.Equal(PlayerState.SHIP, player.playerState);
        NoErrors();
    }

    [Fact]
    public void HangarShipsTakeOffOneATeamAtATimeAlongTheirPathPatrolThenEngageAnEnemyShipFiringAndSteerAwayFromObstacles()
    {
        // One prefab serves all three spawners, two blue and one red.
        GameObject hunter = AIShips.Ship();
        AIShips.Enter(Team.BLUE, () =>
        {
            Ships.Spawner(Team.BLUE, hunter, new Vector3(-50, 0, 10));
            Ships.Spawner(Team.BLUE, hunter, new Vector3(-70, 0, 10));
            Ships.Spawner(Team.RED, hunter, new Vector3(50, 0, -10));
        });
        Parked(Ships.spawners[0], AIShips.blueZone);
        Parked(Ships.spawners[1], AIShips.blueZone);
        SP_ShipSystem enemy = Parked(Ships.spawners[2], AIShips.redZone);
        // Each exterior objective of the red capital takes 100 damage, credited to a blue soldier,
        // before any ship is boarded.
        foreach (Transform t in Troops.redCapital.GetObjectifsExt) t.GetComponent<CS_Objectif>().TakeDamage(100, t.position, Troops.manager.blueAI[0]);

        SP_ShipSystem first = Board(Troops.manager.blueAI[0].GetComponent<GroundAI>());
        BaseShipIA a = first.GetComponent<BaseShipIA>();
        ShipSpawner hangar = Ships.spawners.First(h => Vector3.Distance(h.transform.position, first.transform.position) < 3);
        // Ships.path is given in the hangar's local frame, so it is moved into world space here.
        // nearest then keeps the closest approach the first ship has made to each waypoint,
        // updated every frame through Track.
        Vector3[] waypoints = Ships.path.Select(p => hangar.transform.TransformPoint(p)).ToArray();
        float[] nearest = waypoints.Select(w => Vector3.Distance(w, first.transform.position)).ToArray();
        void Track() { for (int w = 0; w < waypoints.Length; w++) nearest[w] = Mathf.Min(nearest[w], Vector3.Distance(waypoints[w], first.transform.position)); }
        Assert.Equal(ShipIAState.takeOff, a.state);
        SP_ShipSystem second = Board(Troops.manager.blueAI[1].GetComponent<GroundAI>(), Track);
        BaseShipIA b = second.GetComponent<BaseShipIA>();
        Assert.NotSame(first, second);
        Assert.Equal(ShipIAState.unactive, b.state);
        // The second ship waits as unactive, queued after the first in boarding order. The loop
        // below runs until it leaves that state or time reaches 60.
        Assert.Equal(new[] { a, b }, AIShips.manager.takeOffOrderBlue.Select(r => r.ship));
        while (b.state == ShipIAState.unactive && Time.time < 60) { Frames(1); Track(); }
        Assert.Equal(ShipIAState.takeOff, a.state);
        // When the second ship is let go, the first must still be taking off and must already have
        // passed within 1 of the path's third waypoint.
        Assert.True(nearest[2] < 1, "the first ship is free of the queue at the path's third point");
        while (a.state == ShipIAState.takeOff && Time.time < 60) { Frames(1); Track(); }
        // By the end of take-off the first ship must have passed within 1 of every waypoint of the
        // path.
        Assert.All(nearest, d => Assert.True(d < 1));
        EngineLoop.Send(AIShips.blueZone.gameObject, "OnTriggerExit", first.globalColliders[0].GetComponent<Collider>()); // out of the landing zone: it may fire

        Assert.Contains(a.state, new[] { ShipIAState.protectPatrol, ShipIAState.attackPatrol });
        Transform point = Get<Transform>(a, "targetPatrol");
        // The chosen patrol target may belong to either capital's ShipPatrolPoints.
        Assert.Contains(point, Troops.blueCapital.GetComponent<ShipPatrolPoints>().GetAttackPoints().Concat(Troops.redCapital.GetComponent<ShipPatrolPoints>().GetAttackPoints()));
        float far = Vector3.Distance(point.position, first.transform.position);
        float closest = far;
        // The loop allows up to 360 frames for the ship to come within 20 of its patrol point.
        for (int i = 0; i < 360 && closest > 20; i++) { Frames(1); closest = Mathf.Min(closest, Vector3.Distance(point.position, first.transform.position)); }
        Assert.True(closest <= 20, $"flies to its patrol point: {far} then {closest}");

        // A red soldier boards the red ship. Once that ship's take-off ends (capped at time 90)
        // and one more frame runs, the first ship must be in attackMvt with the enemy as its
        // target. It then gets up to 300 frames to fire a projectile of its own.
        Board(Troops.manager.redAI[0].GetComponent<GroundAI>());
        BaseShipIA e = enemy.GetComponent<BaseShipIA>();
        while (e.state == ShipIAState.takeOff && Time.time < 90) Frames(1);
        Frames(1);
        Assert.Equal(ShipIAState.attackMvt, a.state);
        Assert.Same(enemy.transform, a.target);
        for (int i = 0; i < 300 && !Object.FindObjectsOfType<SP_Projectile>().Any(p => p.dammager == first.gameObject); i++) Frames(1);
        Assert.Contains(Object.FindObjectsOfType<SP_Projectile>(), p => p.dammager == first.gameObject);
        Assert.Same(enemy.transform, a.target);

        ShipControlBehaviour engines = first.GetComponent<ShipControlBehaviour>();
        BoxCollider wall = Obj("Wall").AddComponent<BoxCollider>();
        wall.gameObject.layer = LayerMask.NameToLayer("Obstacle");
        wall.size = new Vector3(1, 40, 40);
        foreach (float side in new[] { 1f, -1f })
        {
            // The wall is 1 thick and 40 by 40, turned like the ship and put 12 to its side,
            // inside the side ray's 30 reach. With side 1 the wall is on the right, so the left
            // engine is expected on and the right one off. With side -1 it is the reverse.
            wall.transform.SetPositionAndRotation(first.transform.position + first.transform.right * 12 * side, first.transform.rotation);
            Frames(1);
            Assert.Equal((side > 0, side < 0), (engines.left.IsActive, engines.right.IsActive));
        }
        // The wall is turned 90 degrees and put 12 ahead. The front engine is expected on and the
        // main thruster off.
        wall.transform.SetPositionAndRotation(first.transform.position + first.transform.forward * 12, first.transform.rotation * Quaternion.Euler(0, 90, 0));
        Frames(1);
        Assert.Equal((true, false), (engines.front.IsActive, engines.thruster.IsActive));
        NoErrors();
    }

    [Fact]
    public void DropshipsFilledWithTheirTeamsSoldiersUnloadThemAllOnLandingInTheEnemyCapitalWhereTheyMakeForItsObjectives()
    {
        GameObject dropship = AIShips.Ship(SP_ShipSystem.ShipType.DROPSHIP);
        AIShips.Enter(Team.BLUE, () =>
        {
            Ships.Spawner(Team.BLUE, dropship, new Vector3(-50, 0, 10));
            Ships.Spawner(Team.RED, dropship, new Vector3(50, 0, 10));
        });
        // Each team's dropship is landed in the other team's capital: blue uses the red zone and
        // red capital, and red the blue ones.
        foreach (var (spawner, zone, enemy) in new[] { (Ships.spawners[0], AIShips.redZone, Troops.redCapital), (Ships.spawners[1], AIShips.blueZone, Troops.blueCapital) })
        {
            // Each team has a single dropship here, so a ship is picked by its team alone.
            SP_ShipSystem ship = ShipEntityManager.Instance.shipList.First(s => s.team == spawner.Team);
            SP_PlaceManager seats = ship.GetComponent<SP_PlaceManager>();
            Assert.Equal(4, seats.count);
            // A newly spawned dropship has four of its six seats filled, and those four slot
            // models are shown.
            Assert.Equal(new[] { true, true, true, true, false, false }, seats.places.Select(p => p.isOccupied && p.slot.activeSelf));

            System.Collections.Generic.List<GameObject> team = spawner.Team == Team.BLUE ? Troops.manager.blueAI : Troops.manager.redAI;
            int before = team.Count;
            ship.transform.position = enemy.transform.position + new Vector3(0, 0, 30);
            EngineLoop.Send(zone.gameObject, "OnTriggerEnter", ship.globalColliders[0].GetComponent<Collider>());
            Collider floor = enemy.GetComponentsInChildren<Collider>().First(c => c.CompareTag("Ground"));
            // Touching the enemy's floor, tagged "Ground", with the landing gear trigger unloads
            // every seat at once, within the same call.
            EngineLoop.Send(ship.GetComponentInChildren<SP_ChildSpawnIA>().gameObject, "OnTriggerStay", floor);
            Assert.Equal(0, seats.count);
            Assert.All(seats.places, p => Assert.False(p.isOccupied || p.slot.activeSelf));
            GroundAI[] landed = team.Skip(before).Select(s => s.GetComponent<GroundAI>()).ToArray();
            // The soldiers who land are appended to the team list after its earlier entries, in
            // seat order. Each stands at the exit of one of the first four seats.
            Assert.Equal(seats.places.Take(4).Select(p => p.exit.position), landed.Select(s => s.transform.position));
            Assert.All(landed, s => Assert.True(s.team == spawner.Team && s.capitol == enemy.team && s.fromDropShip && s.nameAI.Length > 0));
            Frames(2);
            Assert.All(landed, s => Assert.Contains(s.currentTarget.transform, enemy.GetObjectifsInt));
            float[] far = landed.Select(s => Vector3.Distance(s.transform.position, s.currentTarget.transform.position)).ToArray();
            Seconds(1f);
            // After two frames each soldier targets an interior objective of the enemy capital,
            // and within a second it must close more than 1.5 on it.
            Assert.All(landed.Select((s, i) => far[i] - Vector3.Distance(s.transform.position, s.currentTarget.transform.position)), d => Assert.True(d > 1.5f));
        }
        NoErrors();
    }

    [Fact]
    public void SpaceSpawnerKeepsAnAIShipFlyingAndLaunchesAnotherWhenItIsDestroyed()
    {
        // The red space spawner gets a flying prefab, so its ship starts under AI control, piloted
        // and without gravity, and is never queued for take-off.
        NetworkPlayer player = AIShips.Enter(Team.BLUE, () => Ships.Spawner(Team.RED, AIShips.Ship(flying: true), new Vector3(0, 60, 100), space: true));
        BaseShipIA ai = Object.FindObjectsOfType<BaseShipIA>().Single();
        SP_ShipSystem ship = ai.GetComponent<SP_ShipSystem>();
        Assert.True(ai.enabled && ship.isOccupiedByPilot && !ship.GetComponent<Rigidbody>().useGravity);
        Assert.Equal(Team.RED, ai.team);
        Assert.DoesNotContain(ai.state, new[] { ShipIAState.unactive, ShipIAState.takeOff });
        Vector3 start = ship.transform.position;
        // The ship is reported leaving the spawner's trigger. It must then move more than 1 in a
        // second, and no second AI ship may appear while it lives.
        EngineLoop.Send(Ships.spawners[0].gameObject, "OnTriggerExit", ship.globalColliders[0].GetComponent<Collider>());
        Seconds(1f);
        Assert.True(Vector3.Distance(start, ship.transform.position) > 1);
        Assert.Single(Object.FindObjectsOfType<BaseShipIA>());

        ((IDamageable)ship).TakeDamage(1000, ship.transform.position, player.groundPlayer.gameObject);
        // 3.1 seconds after the 1000 damage, the ship is gone and a single enabled replacement
        // stands at the spawner's spawnPoint.
        Seconds(3.1f);
        Assert.True(ship == null);
        BaseShipIA next = Object.FindObjectsOfType<BaseShipIA>().Single();
        Assert.True(next.enabled);
        Assert.Equal(Ships.spawners[0].spawnPoint.position, next.transform.position);

        // With no pilot it fires at the enemy objective it engages
        while (!Object.FindObjectsOfType<SP_Projectile>().Any(p => p.dammager == next.gameObject) && Time.time < 30) Frames(1);
        Assert.Contains(Object.FindObjectsOfType<SP_Projectile>(), p => p.dammager == next.gameObject);
        NoErrors();
    }

    [Fact]
    public void SpaceSpawnIALaunchesAnAIShipOfItsTeamAndAnotherWhenItIsGone()
    {
        GameObject hunter = AIShips.Ship(flying: true);
        // The SpaceSpawnIA gets a one-ship list, the flying hunter, and the red team, and is
        // placed at (0, 60, 100).
        AIShips.Enter(Team.BLUE, () => CapitalShips.Net<SpaceSpawnIA>("SpaceSpawnIA", ("pfShips", new System.Collections.Generic.List<GameObject> { hunter }), ("team", Team.RED))
            .transform.position = new Vector3(0, 60, 100));
        BaseShipIA ai = Object.FindObjectsOfType<BaseShipIA>().Single();
        Assert.True(ai.enabled && ai.GetComponent<SP_ShipSystem>().isOccupiedByPilot);
        Assert.Equal(Team.RED, ai.team);
        Vector3 start = ai.transform.position;
        Seconds(1f);
        Assert.True(Vector3.Distance(start, ai.transform.position) > 1);
        // The ship is destroyed directly rather than through damage. Two frames later exactly one
        // enabled AI ship must exist again.
        Object.Destroy(ai.gameObject);
        Frames(2);
        Assert.True(Object.FindObjectsOfType<BaseShipIA>().Single().enabled);
        NoErrors();
    }
}
