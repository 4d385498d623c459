/*
 * Makes a linked list of EyesData usable through IList by index. Each position is found by walking
 * from the head, with shortcuts for the first, last and second-to-last nodes. For an index that
 * matches no node, Insert, RemoveAt and the indexer setter do nothing, and the getter returns
 * null.
 */
using System.Collections.Generic;

namespace Common.Data.Vng
{
    public class EyesLinkedListOLD : LinkedList<EyesData>, IList<EyesData>
    {
        /// <summary>
        /// Inserts before the node at index. An index equal to Count matches no node, so nothing is
        /// inserted there.
        /// </summary>
        public void Insert(int index, EyesData item)
        {
            var linkedListNode = FindNode(index);
            if (linkedListNode != null)
                this.AddBefore(linkedListNode, item);
        }

        public void RemoveAt(int index)
        {
            var linkedListNode = FindNode(index);
            if (linkedListNode != null)
                Remove(linkedListNode);
        }

        public EyesData this[int index]
        {
            get => FindNode(index)?.Value;
            set
            {
                var linkedListNode = FindNode(index);
                if (linkedListNode != null)
                    linkedListNode.Value = value;
            }
        }

        public int IndexOf(EyesData item)
        {
            var index = 0;
            foreach (var eyesData in this)
            {
                // Compares with Equals and returns the position of the first match.
                if (Equals(eyesData, item))
                    return index;
                index++;
            }

            return -1;
        }

        private LinkedListNode<EyesData> FindNode(int index)
        {
            if (Count == 0)
                return null;

            if (index == 0)
                return First;

            if (index == Count - 1)
                return Last;

            // This shortcut avoids walking the whole list for the second-to-last index.
            if (index == Count - 2)
                return Last.Previous;

            var node = First;
            var i = 0;
            while (node != null)
            {
                if (i == index)
                    return node;
                i++;
                node = node.Next;
            }

            return null;
        }
    }
}
