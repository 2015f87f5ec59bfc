/*
 * A generic tree node for bindable tree views, holding a payload, a display name, an expansion
 * flag and an observable list of children. AsEnumerable and Traverse walk the whole subtree
 * depth-first, parent before children. Enumerating the node itself yields only the node and its
 * direct children.
 */
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Bravinex.Communicator.Client2.ViewModel
{
    public class NodeVM<T> : BindableBase, IEnumerable<NodeVM<T>>
    {
        private bool isExpanded;

        public T Node { get; set; }
        public bool IsExpanded
        {
            get
            {
                return isExpanded;

            }
            set
            {
                SetProperty(ref isExpanded, value);
            }
        }

        public bool Visile { get;  set; } = true;

        public NodeVM(T node = default, string name = null)
        {
            Childs = new ObservableCollection<NodeVM<T>>();
            Name = name;
            Node = node;

        }

        public ObservableCollection<NodeVM<T>> Childs { get; set; }
        public object Name { get; internal set; }

        public void Add(NodeVM<T> item)
        {
            Childs.Add(item);
        }

        /// <summary>
        /// Recursive and lazy: it yields this node, then each child's subtree in order, so a tree
        /// A{B{C},D} gives A, B, C, D.
        /// </summary>
        public IEnumerable<NodeVM<T>> AsEnumerable()
        {
            yield return this;
            foreach (var item in Childs)
            {
                foreach (var descendant in item.AsEnumerable())
                    yield return descendant;
            }
        }

        /// <summary>
        /// Same depth-first order as AsEnumerable; a null action just walks the tree without doing
        /// anything.
        /// </summary>
        public void Traverse(Action<NodeVM<T>> action)
        {
            action?.Invoke(this);
           foreach (var child in Childs)
            {
                child.Traverse(action);
            }
        }

        /// <summary>
        /// One level only: for A{B{C}} it yields A and B, never C.
        /// </summary>
        public IEnumerator<NodeVM<T>> GetEnumerator()
            {
               yield return this;
                foreach (var item in Childs)
                {
                    yield return item;
                }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
