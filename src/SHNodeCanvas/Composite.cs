using System.Collections.Generic;
using NodeCanvas;

namespace SHNodeCanvas
{
    /// <summary>
    /// Shared part of Selector and Sequencer: the children in order and the index of the child to
    /// resume. A child that answers Running is resumed on the next Evaluate instead of starting
    /// over; the index goes back to 0 when the composite finishes, on Reset, and when a child is
    /// replaced or removed.
    /// </summary>
    public abstract class Composite : Leaf
    {
        protected readonly List<Leaf> children;
        protected int current;

        protected Composite(Leaf[] children) : base(false, null)
        {
            this.children = new List<Leaf>(children);
            for (int i = 0; i < children.Length; i++)
            {
                Adopt(children[i]);
            }
        }

        /// <summary>
        /// Runs the children from the resumed one on; a child answering stopOn ends the run with
        /// that answer, Running (or Error) pauses it, and running out of children gives the other
        /// answer.
        /// </summary>
        protected Status Run(Status stopOn)
        {
            for (; current < children.Count; current++)
            {
                Status status = children[current].Evaluate();
                if (status == stopOn)
                {
                    current = 0;
                    return status;
                }
                if (status != Status.Success && status != Status.Failure)
                {
                    return status;
                }
            }
            current = 0;
            return stopOn == Status.Success ? Status.Failure : Status.Success;
        }

        public override void Reset()
        {
            current = 0;
            for (int i = 0; i < children.Count; i++)
            {
                children[i].Reset();
            }
        }

        public override Leaf GetNodeWithTag(string tag)
        {
            Leaf found = base.GetNodeWithTag(tag);
            for (int i = 0; found == null && i < children.Count; i++)
            {
                found = children[i].GetNodeWithTag(tag);
            }
            return found;
        }

        protected override void ReplaceChild(Leaf child, Leaf replacement)
        {
            int index = children.IndexOf(child);
            if (replacement == null)
            {
                children.RemoveAt(index);
            }
            else
            {
                children[index] = replacement;
                Adopt(replacement);
            }
            current = 0;
        }
    }
}
