using UnityEngine;

/// <summary>
/// A goal of the jail ball game, on the goal object SvJail compares (whiteGoal or blackGoal). Its
/// collider is solid rather than a trigger, so the ball touching it reports OnCollisionEnter.
/// Server only: ClJail removes it on clients.
/// </summary>
public class Goal : MonoBehaviour
{
  [SerializeField]
  ShJail jail;

  protected void OnCollisionEnter(Collision collision)
  {
    if (collision.gameObject == jail.svJail.ball.gameObject)
    {
      jail.svJail.ScoredGoal(gameObject);
    }
  }
}
