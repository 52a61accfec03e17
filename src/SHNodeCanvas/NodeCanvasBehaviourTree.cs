using NodeCanvas;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;

namespace SHNodeCanvas
{
    /// <summary>
    /// Slot, tagged "NodeCanvasBehaviourTree", that runs a NodeCanvas behaviour tree (a level's
    /// script for one enemy) inside the game's own tree. It fails while empty. The script is
    /// ticked with the owner as agent and the blackboard; while it runs the slot runs, and once it
    /// has finished the slot lets it go and fails, so the enemy's own behaviour takes over.
    /// </summary>
    public class NodeCanvasBehaviourTree : Leaf
    {
        public NodeCanvasBehaviourTree() : base(false, "NodeCanvasBehaviourTree")
        {
        }

        public BehaviourTreeOwner BehaviourTreeOwner { get; set; }

        public Blackboard Blackboard { get; set; }

        public BehaviourTree BehaviourTree { get; set; }

        public override Status Evaluate()
        {
            if (BehaviourTree == null || BehaviourTreeOwner == null)
            {
                return Status.Failure;
            }
            Status status = BehaviourTree.Tick(BehaviourTreeOwner, Blackboard);
            if (status == Status.Running)
            {
                return status;
            }
            BehaviourTree = null;
            return Status.Failure;
        }
    }
}
