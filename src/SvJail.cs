/*
 * Server side of the jail ball game. The ball entering the white goal scores for black, and the
 * black goal scores for white. When either score reaches three, jailed players of the team that
 * scored are paid 150 and both scores reset. The scores are then sent to local players and the
 * ball is put back. Leaving the trigger resets the ball, or turns a living jailed player into a
 * prison breaker.
 */
using UnityEngine;

public class SvJail : SvEntity
{
  [SerializeField]
  ShJail jail;

  [SerializeField]
  GameObject whiteGoal;
  [SerializeField]
  GameObject blackGoal;

  [SerializeField]
  Transform ballSpawn;
  public Transform jailSpawn;
  const int maxGoals = 3;

  public SvPhysical ball;

  [SerializeField]
  GameObject informationCanvasObject;

  protected override void ActivateParameters(ref object[] args)
  {
    if (args == null)
    {
      args = new object[4];
    }
    // The scores go in slots 2 and 3 before the base call.
    args[2] = jail.whiteScore;
    args[3] = jail.blackScore;
    base.ActivateParameters(ref args);
  }

  public void ResetBall()
  {
    ball.PlaceHard(ballSpawn);
  }

  public void ScoredGoal(GameObject goal)
  {
    if (goal == whiteGoal)
    {
      jail.blackScore++;
    }
    else if (goal == blackGoal)
    {
      jail.whiteScore++;
    }
    else
    {
      return;
    }
    
    if (jail.whiteScore >= maxGoals || jail.blackScore >= maxGoals)
    {
      bool white = (goal == whiteGoal);
      foreach (Sector sector in localSectors)
      {
        foreach (ShEntity entity in sector.centered)
        {
          ShPlayer player = (entity as ShPlayer);
          // Pays only jailed players on the team that scored the deciding goal.
          if (player && player.svPlayer.jailed && player.IsBlack() == white)
          {
            player.inventory.TransferMoney(DeltaInv.AddToMe, 150, true);
          }
        }
      }
      jail.whiteScore = 0;
      jail.blackScore = 0;
    }

    SendToLocalPlayers(Channel.Reliable, ClPacket.JailScores, jail.ID, jail.whiteScore, jail.blackScore);

    ResetBall();
  }

  protected void OnTriggerExit(Collider hit)
  {
    if (hit.gameObject == ball.gameObject)
    {
      ResetBall();
    }
    else
    {
      ShPlayer player = hit.GetComponent<ShPlayer>();
      // A jailed, living player who leaves the area commits a prison break and is freed.
      if (player && player.svPlayer.jailed && !player.IsDead())
      {
        player.svPlayer.CommitCrime(CrimeIndex.PrisonBreak);
        player.svPlayer.jailed = false;
        player.svPlayer.SendToSelf(Channel.Reliable, ClPacket.StopTimer);
      }
    }
  }

  public override void Initialize()
  {
    base.Initialize();
    Destroy(informationCanvasObject);
  }
}
