// Stand-in for Unity's Transform and RectTransform: a hierarchy with translation and scale only.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Keeps only a parent-child hierarchy with translation and scale, with no rotation. Unlike
    /// Unity, world position adds the parents' offsets without applying any parent's scale.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var world = position;
            Player.ChangeHierarchy(gameObject, () =>
            {
                parent?.children.Remove(this);
                parent = newParent;
                newParent?.children.Add(this);
            });
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public void SetAsLastSibling()
        {
            if (parent != null)
            {
                parent.children.Remove(this);
                parent.children.Add(this);
            }
        }

        /// <summary>Finds a descendant by a path of names, such as "Panel/OkButton".</summary>
        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.children.Find(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>Takes the place of the transform it replaces, as adding a RectTransform does.</summary>
        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localScale = old.localScale;
            parent = old.parent;
            if (parent != null)
            {
                parent.children[parent.children.IndexOf(old)] = this;
            }
            foreach (var child in old.children)
            {
                child.parent = this;
                children.Add(child);
            }
        }

        /// <summary>Sets the parent of an object that is not awake yet, while it is built or copied.</summary>
        internal void Attach(Transform newParent)
        {
            parent = newParent;
            newParent?.children.Add(this);
        }

        internal void DetachFromParent()
        {
            parent?.children.Remove(this);
            parent = null;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;

        /// <summary>
        /// Centered on the size alone, as if the pivot were always the middle, while Unity also
        /// takes the pivot into account.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
            {
                sizeDelta.x = size;
            }
            else
            {
                sizeDelta.y = size;
            }
        }
    }
}
