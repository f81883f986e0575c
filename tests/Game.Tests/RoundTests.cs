using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class RoundTests
{
	readonly ITestOutputHelper o;
	public RoundTests(ITestOutputHelper o) { this.o = o; }

	[Fact]
	public void Explore()
	{
		Play.Start();
		Play.Do("send Canvas/Title OnStartGameButtonClick", "send Canvas/Title OnPanelStartGame", "wait 4");
		var me = GameCtrl.ListPlayers[0];
		o.WriteLine($"players {GameCtrl.ListPlayers.Count} npcs {GameCtrl.instance.NPCParentTran[0].childCount} me {me.transform.position} kin {me.PlayerRig.isKinematic} start {GameCtrl.isStart}");
		Play.Do("touch 540 960", "drag 640 960");
		for (int i = 0; i < 10; i++)
		{
			Play.Do("wait 2");
			o.WriteLine($"t={Time.time:F1} me {me.transform.position} score {me.Score} ps {me.PlayerScore} size {me.Size} npcs {me.ListNPC.Count} ex {Engine.ExceptionCount}");
			foreach (var p in GameCtrl.ListPlayers.Skip(1)) o.WriteLine($"   {p.name} {p.transform.position} ps {p.PlayerScore} size {p.Size} alive {p.isAlive}");
		}
		o.WriteLine(Play.Screen());
	}
}
