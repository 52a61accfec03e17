using System;
using NodeCanvas;

namespace SHNodeCanvas
{
    /// <summary>
    /// Reports what the action returns on each Evaluate.
    /// </summary>
    public class ImplementedAction : Leaf
    {
        private readonly Func<Status> action;

        public ImplementedAction(Func<Status> action) : base(false, null)
        {
            this.action = action;
        }

        public override Status Evaluate()
        {
            return action();
        }
    }
}
