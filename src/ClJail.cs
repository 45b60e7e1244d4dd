/*
 * Client side of the jail: shows both team scores in UI text and reads them from the network when
 * activated.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ClJail : ClEntity
{
  [SerializeField]
  ShJail jail;

  [SerializeField]
  Text whiteScoreText;
  [SerializeField]
  Text blackScoreText;

  [SerializeField]
  Goal[] goalScripts;

  public void SetScores(byte whiteScore, byte blackScore)
  {
    whiteScoreText.text = whiteScore.ToString();
    blackScoreText.text = blackScore.ToString();
  }

  public override void Initialize()
  {
    base.Initialize();
    foreach (Goal goal in goalScripts)
    {
      // Goal components are destroyed here, so they never run on a client copy.
      Destroy(goal);
    }
  }

  public override void ClActivateEntity(NetworkReader reader)
  {
    base.ClActivateEntity(reader);
    // Two bytes follow the base entity data: the white score first, then the black score.
    jail.whiteScore = reader.ReadByte();
    jail.blackScore = reader.ReadByte();
    SetScores(jail.whiteScore, jail.blackScore);
  }
}
