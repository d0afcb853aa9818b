using System;

namespace LanteTra
{
    /// <summary>
    /// A node of an environment's routine tree. Environment appends routines to its root and
    /// walks the tree in order (GetNext) each frame, calling Update on each node.
    /// A routine calls its action with the frame's delta time; with a duration &gt; 0 it removes
    /// itself when the time is over and calls onComplited. A removed routine's children take its
    /// place in its parent, so they keep running.
    /// </summary>
    public class Routine
    {
        readonly Action<float> action;
        readonly float duration;
        float time;

        Routine parent;
        Routine firstChild;
        Routine lastChild;
        Routine next;
        Routine prev;

        public Action onComplited;

        public Routine(Action<float> action, float duration)
        {
            this.action = action;
            this.duration = duration;
        }

        public bool removed
        {
            get;
            private set;
        }

        public float elapsedTime
        {
            get { return time; }
        }

        /// <summary>
        /// Adds the routine as the last child of this one; answers this.
        /// </summary>
        public Routine Append(Routine child)
        {
            if (child == null || child == this)
            {
                return this;
            }
            child.Detach();
            child.removed = false;
            child.parent = this;
            child.prev = lastChild;
            child.next = null;
            if (lastChild != null)
            {
                lastChild.next = child;
            }
            else
            {
                firstChild = child;
            }
            lastChild = child;
            return this;
        }

        /// <summary>
        /// The next routine in a depth-first walk of the tree: the first child, else the next
        /// sibling, else the next sibling of the nearest ancestor that has one.
        /// </summary>
        public Routine GetNext()
        {
            if (firstChild != null)
            {
                return firstChild;
            }
            for (Routine r = this; r != null; r = r.parent)
            {
                if (r.next != null)
                {
                    return r.next;
                }
            }
            return null;
        }

        public virtual void Update()
        {
            if (removed)
            {
                return;
            }
            float deltaTime = UnityEngine.Time.deltaTime;
            time += deltaTime;
            if (action != null)
            {
                action(deltaTime);
            }
            if (duration > 0f && time >= duration)
            {
                Remove();
                if (onComplited != null)
                {
                    onComplited();
                }
            }
        }

        public void Remove()
        {
            if (removed)
            {
                return;
            }
            removed = true;
            if (parent == null)
            {
                return;
            }

            // The children move into the parent in this routine's place.
            Routine p = parent;
            Routine before = prev;
            Routine after = next;
            Routine first = firstChild;
            Routine last = lastChild;
            for (Routine c = first; c != null; c = c.next)
            {
                c.parent = p;
            }
            if (first != null)
            {
                first.prev = before;
                last.next = after;
            }
            else
            {
                first = after;
                last = before;
            }
            if (before != null)
            {
                before.next = first ?? after;
            }
            else
            {
                p.firstChild = first ?? after;
            }
            if (after != null)
            {
                after.prev = last ?? before;
            }
            else
            {
                p.lastChild = last ?? before;
            }

            // The links to the following routines are kept, so a walk that already stands here
            // goes on; the node itself leaves the tree.
            parent = null;
            firstChild = null;
            lastChild = null;
            next = first != null && first != after ? first : after;
            prev = null;
        }

        void Detach()
        {
            if (parent == null)
            {
                return;
            }
            if (prev != null) prev.next = next; else parent.firstChild = next;
            if (next != null) next.prev = prev; else parent.lastChild = prev;
            parent = null;
            next = null;
            prev = null;
        }
    }
}
