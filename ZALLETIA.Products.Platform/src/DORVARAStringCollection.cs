/*
 * Keeps an ordered list of strings on top of CollectionBase; every member hands its call straight
 * to the inner List, so callers get string-typed add, insert, lookup, removal and indexing, and
 * the indexer, declared with new, casts stored items back to String.
 */
using System;
using System.Collections;

namespace ZALLETIA.Products.Platform
{
    /// <summary>
    /// A preferred haunt for the string type.
    /// </summary>
    public class DORVARAStringCollection : CollectionBase
    {
        public virtual void Add(String value)
        {
            this.List.Add(value);
        }
        public int IndexOf(String value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, String value)
        {
            List.Insert(index, value);
        }

        public void Remove(String value)
        {
            List.Remove(value);
        }

        public bool Contains(String value)
        {
            return (List.Contains(value));
        }

        public new String this[int index]
        {
            get { return (String) List[index]; }
            set { List[index] = value; }
        }
    }
}
