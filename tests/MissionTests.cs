using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests
{
    /// <summary>Carl proposes it again until the vote starts: the server turns a proposal down while the last mission
    /// runs, which may be a moment after carl's vote panel has closed.</summary>
    static void ProposeBattleRoyale(Play play)
    {
        Assert.True(Play.Until(() =>
        {
            foreach (string command in new[] { "key Tab tap", "click Missions Panel", "click Battle Royale" })
                Play.Do(command);
            return Play.Until(() => Scene.gameMan.UI.missionVote, 3);
        }), "the vote panel" + play);
    }

    static bool Zone()
    {
        return Scene.gameMan.clNetMan.entities.Any(e => e is ShDeathZone && e.isActiveAndEnabled);
    }

    [Fact]
    public void AVoteCountsTheYesVotesAndAnotherVoteCanFollowIt()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ProposeBattleRoyale(play);
            Assert.True(other.Shows("Battle Royale"), "dave's vote panel" + play);
            Play.Do("key F1 tap");
            Assert.True(other.Shows("1 player(s)"), "carl's vote counted on dave's screen" + play);
            other.Send("key F2 tap");
            // One player is too few: the mission starts for carl alone and ends at once.
            Assert.True(Play.Until(() => !Scene.gameMan.UI.missionVote && Scene.gameMan.currentMission == null, 20), "vote over" + play);
            Assert.False(Zone());
            ProposeBattleRoyale(play);
        }
    }

    [Fact]
    public void BattleRoyaleShrinksItsZoneCountsThePlayersLeftAndEndsWithOne()
    {
        using (Play play = new Play())
        {
            Child other = play.Both();
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            play.Buy("Gun", "Ammo");
            play.Take("Gun", 1);
            ProposeBattleRoyale(play);
            Play.Do("key F1 tap");
            Assert.True(other.Shows("Battle Royale"), "dave's vote panel" + play);
            other.Send("key F1 tap");
            Assert.True(Play.Until(() => Zone() && Scene.gameMan.UI.counter && Scene.gameMan.UI.counter.GetComponentInChildren<UnityEngine.UI.Text>().text == "2", 20), "the zone and the counter of two" + play);
            ShDeathZone zone = Scene.gameMan.clNetMan.entities.OfType<ShDeathZone>().First();
            float radius = zone.radius;
            Assert.True(Play.Until(() => zone.radius < radius - 1), "the zone shrinks" + play);

            play.StepUpTo(dave, 6);
            play.Kill(dave);
            Assert.True(Play.Until(() => !Zone() && !Scene.gameMan.UI.counter && Scene.gameMan.currentMission == null), "the mission ends" + play);
        }
    }

    [Fact]
    public void TheZoneIsForTheVotersOnlyAndHurtsThemOutsideIt()
    {
        using (Play play = new Play())
        {
            Directory.CreateDirectory(Path.Combine(play.data, "server"));
            File.WriteAllText(Path.Combine(play.data, "server", "Admins.txt"), "carl\n");
            Child other = play.Both(), erin = play.Dave("erin");
            ShPlayer carl = Scene.gameMan.clNetMan.myPlayer, dave = Play.Player("dave");
            // The admin's timescale of 2 halves the wait (about 220 s of game time) for the zone to shrink past the spawn points.
            // A server slowed by many bots and cars (seen in CI) runs its game clock slower, so up to 600 s are allowed.
            Assert.True(Play.Until(() => carl.admin), "carl is an admin" + play);
            foreach (string command in new[] { "key Tab tap", "click Admin Panel", "click Timescale", "type Timescale 2", "click Send Timescale" })
                Play.Do(command);
            Assert.True(Play.Until(() => Time.timeScale == 2), "timescale" + play);
            ProposeBattleRoyale(play);
            foreach (Child voter in new[] { other, erin })
            {
                Assert.True(voter.Shows("Battle Royale"), "the vote panel" + play);
                voter.Send("key F1 tap");
            }
            Assert.True(Play.Until(() => Zone() || dave.health < 100, 600), "dave hurt outside the zone" + play);
            Assert.False(Zone());
            Assert.Equal(100, carl.health);
        }
    }
}
