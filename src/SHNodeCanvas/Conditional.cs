using System;
using NodeCanvas;

namespace SHNodeCanvas
{
    /// <summary>
    /// Guards a child: the child runs only while the condition returns the expected value. The
    /// condition is asked on every Evaluate, also while the child is running; when it no longer
    /// holds, the child is reset and the guard fails.
    /// </summary>
    public class Conditional : Node
    {
        private readonly Func<bool> condition;
        private readonly bool expected;

        public Conditional(Func<bool> condition, bool expected, Leaf child) : base(child, false)
        {
            this.condition = condition;
            this.expected = expected;
        }

        public override Status Evaluate()
        {
            if (condition() != expected)
            {
                Reset();
                return Status.Failure;
            }
            return base.Evaluate();
        }
    }
}
