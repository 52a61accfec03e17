using NodeCanvas;

namespace SHNodeCanvas
{
    /// <summary>
    /// Runs the children in order while they succeed: Failure as soon as one fails, Running while
    /// one runs (resumed next time), Success when all have succeeded.
    /// </summary>
    public class Sequencer : Composite
    {
        public Sequencer(Leaf[] children) : base(children)
        {
        }

        public override Status Evaluate()
        {
            return Run(Status.Failure);
        }
    }
}
