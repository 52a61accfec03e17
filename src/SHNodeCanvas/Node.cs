using NodeCanvas;

namespace SHNodeCanvas
{
    /// <summary>
    /// A tree or subtree with one child: it reports what the child reports. Left without a child
    /// (after Remove) it reports its own fixed result like an empty leaf.
    /// </summary>
    public class Node : Leaf
    {
        private Leaf child;

        public Node(Leaf child, bool result) : base(result, null)
        {
            this.child = child;
            Adopt(child);
        }

        public override Status Evaluate()
        {
            return child != null ? child.Evaluate() : base.Evaluate();
        }

        public override void Reset()
        {
            if (child != null)
            {
                child.Reset();
            }
        }

        public override Leaf GetNodeWithTag(string tag)
        {
            Leaf found = base.GetNodeWithTag(tag);
            if (found == null && child != null)
            {
                found = child.GetNodeWithTag(tag);
            }
            return found;
        }

        protected override void ReplaceChild(Leaf oldChild, Leaf replacement)
        {
            child = replacement;
            Adopt(replacement);
        }
    }
}
