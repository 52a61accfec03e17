using UnityEngine;
using NodeCanvas.Framework;

public class OldboyChoiceControl : MonoBehaviour {

    public ChoiceShootingGuy Shooter;

    /// <summary>
    /// Looks up the enemy named "Andrzej" through the current manager and sets the "Execution"
    /// variable on its NodeCanvas Blackboard to true.
    /// </summary>
    public void PerformExecution()
    {
        EvneTiaController guy = EvneTiaManager.CURRENT.GetEnemy("Andrzej");
        Blackboard blackboard = guy.GetComponent<Blackboard>();
        blackboard.SetValue("Execution", true);
    }

    /// <summary>
    /// Does the same lookup as PerformExecution but sets the "Attack" variable instead.
    /// </summary>
    public void AttackPlayer()
    {
        EvneTiaController guy = EvneTiaManager.CURRENT.GetEnemy("Andrzej");
        Blackboard blackboard = guy.GetComponent<Blackboard>();
        blackboard.SetValue("Attack", true);
    }
}
