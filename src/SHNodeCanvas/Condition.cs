using System;
using NodeCanvas;

namespace SHNodeCanvas
{
    /// <summary>
    /// Succeeds when the condition returns the expected value, fails otherwise.
    /// </summary>
    public class Condition : Leaf
    {
        private readonly Func<bool> condition;
        private readonly bool expected;

        public Condition(Func<bool> condition, bool expected) : base(false, null)
        {
            this.condition = condition;
            this.expected = expected;
        }

        public override Status Evaluate()
        {
            return condition() == expected ? Status.Success : Status.Failure;
        }
    }
}
