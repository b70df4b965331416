// Jobs 25 and 26: AI soldiers, their boarding, AI ships and dropships, run by the host each frame.
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class AITests : World
{
    readonly ITestOutputHelper output;
    // A fixed draw: each soldier's wish to board a ship comes after a random 0-240 s, and none must come within these tests.
    public AITests(ITestOutputHelper output) { this.output = output; Random.InitState(7); }

    static void NoErrors()
    {
        string[] errors = Debug.logs.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")).ToArray();
        Assert.True(errors.Length == 0, string.Join("\n", errors));
    }
    static float Flat(Vector3 a, Vector3 b) => Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));

    [Fact]
    public void MatchStartSpawnsNamedArmedSoldiersAtTheirPointsThatPatrol()
    {
        NetworkPlayer player = Troops.Enter(Team.BLUE);
        AIManager manager = Troops.manager;
        Assert.Equal(2, manager.blueAI.Count);
        Assert.Equal(2, manager.redAI.Count);
        string[] prefixes = { "Joh", "Arm", "Jack", "Ter", "Hom", "Zack", "Ka" }, suffixes = { "ny", "ard", "and", "ky", "ry", "ron", "che" };
        for (int i = 0; i < 2; i++)
        {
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
            Assert.Equal(ai.team == Team.BLUE, label.gameObject.activeSelf);
            if (ai.team == Team.BLUE) Assert.Equal(ai.nameAI, label.text);
        }
        Assert.Equal(manager.redAI.Select(s => s.GetComponent<NetworkIdentity>().netId), ServerGameManager.instance.redTeamAIPlayerNetID);

        GameObject patroller = manager.blueAI[0];
        GroundAI patrol = patroller.GetComponent<GroundAI>();
        Assert.Equal(IAState.PATROL, patrol.currentState);
        Assert.Contains(patrol.currentTarget, manager.patrolCapitalBlue);
        float before = Vector3.Distance(patroller.transform.position, patrol.currentTarget.transform.position);
        GameObject point = patrol.currentTarget;
        Seconds(1f);
        Assert.Equal(before - 2f, Vector3.Distance(patroller.transform.position, point.transform.position), 1);
        NoErrors();
    }

    [Fact]
    public void SoldierShootsEnemiesThatComeIntoSightAndRangeWithItsGunAndChasesThemOut()
    {
        NetworkPlayer player = Troops.Enter(Team.BLUE);
        GroundAI blue = Troops.manager.blueAI[0].GetComponent<GroundAI>(), red = Troops.manager.redAI[1].GetComponent<GroundAI>();
        red.transform.position = blue.transform.position + new Vector3(12, 0, -12);
        Frames(1);
        Assert.Same(red.gameObject, blue.currentTarget);
        for (int i = 0; i < 90 && red.hp == 100; i++) Frames(1);
        Assert.Equal(100 - blue.GetComponent<WeaponController>().equippedGun.damage, red.hp);

        GroundPlayerSystem avatar = player.groundPlayer;
        GroundAI soldier = Troops.manager.redAI[0].GetComponent<GroundAI>();
        float damage = soldier.GetComponent<WeaponController>().equippedGun.damage;
        avatar.transform.position = soldier.transform.position + new Vector3(4, -1, 5);
        Frames(1);
        Assert.Same(avatar.gameObject, soldier.currentTarget);
        Assert.Equal(IAState.FIND, soldier.currentState);
        Frames(5);
        Assert.Equal(IAState.ATTACK, soldier.currentState);
        for (int i = 0; i < 90 && avatar.CurHp == 100; i++) Frames(1);
        Assert.Contains(100 - avatar.CurHp, new[] { damage, 2 * damage });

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
        ai.TakeDamage(60, shot.transform.position, avatar);
        Assert.Equal(40, ai.hp);
        Frames(1);
        Assert.Same(avatar, helper.currentTarget);
        Assert.Equal(IAState.CHASE, helper.currentState);
        float before = Vector3.Distance(mate.transform.position, avatar.transform.position);
        Seconds(0.5f);
        Assert.True(Vector3.Distance(mate.transform.position, avatar.transform.position) < before - 1);

        ai.TakeDamage(60, shot.transform.position, avatar);
        Frames(1);
        Assert.True(shot == null);
        Assert.Equal(1, player.playerKill);
        Assert.Equal(name, player.lastFrag);
        Assert.Equal((3, 2), (Match.client.blueTeamPoint, Match.client.redTeamPoint));
        Assert.Equal(2, Troops.manager.redAI.Count);
        float died = Time.time;
        while (Troops.manager.redAI.Count(s => s != null) < 2 && Time.time < died + 6) Frames(1);
        Assert.Equal(5f, Time.time - died, 1);
        GroundAI back = Troops.manager.redAI.Last().GetComponent<GroundAI>();
        Assert.Equal(name, back.nameAI);
        Assert.Equal(name, back.GetComponent<Net_AIWorldUI>().aiName);
        Assert.False(back.defenseMode);
        Assert.Contains(Troops.redSpawns, p => Vector3.Distance(p + Vector3.up, back.transform.position) < 0.1f);
        Assert.Contains(back.GetComponent<NetworkIdentity>().netId, ServerGameManager.instance.redTeamAIPlayerNetID);
        NoErrors();
    }
}
