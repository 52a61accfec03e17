/*
 * Wraps an Action as a behaviour-tree leaf: each Evaluate runs it once and reports Success.
 */
using System;
using NodeCanvas;

namespace SHNodeCanvas
{
    /// <summary>
    /// Calls the method and succeeds.
    /// </summary>
    public class InvokeMethod : Leaf
    {
        private readonly Action method;

        /// <summary>
        /// Untagged, so GetNodeWithTag never returns it.
        /// </summary>
        public InvokeMethod(Action method) : base(false, null)
        {
            this.method = method;
        }

        public override Status Evaluate()
        {
            method();
            return Status.Success;
        }
    }
}
