using NodeCanvas;

namespace SHNodeCanvas
{
    /// <summary>
    /// Tries the children in order until one does not fail: Success as soon as one succeeds,
    /// Running while one runs (resumed next time), Failure when all have failed.
    /// </summary>
    public class Selector : Composite
    {
        public Selector(Leaf[] children) : base(children)
        {
        }

        public override Status Evaluate()
        {
            return Run(Status.Success);
        }
    }
}
