using NodeCanvas;

namespace SHNodeCanvas
{
    /// <summary>
    /// Base of every element of the game's behaviour trees. A bare leaf is an empty slot: it
    /// reports its fixed result (Success when true) until Replace puts a real node in its place.
    /// The tag lets GetNodeWithTag find it from the root.
    /// </summary>
    public class Leaf
    {
        private readonly bool result;

        public Leaf(bool result, string tag)
        {
            this.result = result;
            Tag = tag;
        }

        public string Tag { get; private set; }

        public Leaf Parent { get; private set; }

        public virtual Status Evaluate()
        {
            return result ? Status.Success : Status.Failure;
        }

        /// <summary>
        /// Forgets any running child, so the next Evaluate starts again from the first one.
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// Depth first, this element before its children; null when no element has the tag.
        /// </summary>
        public virtual Leaf GetNodeWithTag(string tag)
        {
            return Tag == tag ? this : null;
        }

        /// <summary>
        /// Puts node where this element is in its parent. This element is then out of the tree.
        /// </summary>
        public void Replace(Node node)
        {
            Parent.ReplaceChild(this, node);
            Parent = null;
        }

        /// <summary>
        /// Takes this element out of its parent; a single-child parent is left empty.
        /// </summary>
        public void Remove()
        {
            Parent.ReplaceChild(this, null);
            Parent = null;
        }

        protected virtual void ReplaceChild(Leaf child, Leaf replacement)
        {
        }

        protected void Adopt(Leaf child)
        {
            if (child != null)
            {
                child.Parent = this;
            }
        }
    }
}
