using System;
using System.Collections.Generic;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
    /// <summary>
    /// Organizes strokes of a pattern page in an indexed dictionary with penId
    /// </summary>
    public class PatternPage : System.Collections.IEnumerable
    {
        #region || Members ||

        Dictionary<UInt64, StrokeOwner> penList;

        /// <summary>
        /// Gets the dictionary of strokes by pen. 
        /// </summary>
        public Dictionary<UInt64, StrokeOwner> Pens
        {
            get { return this.penList; }
        }

        #endregion  // Members
        
        /// <summary>
        /// Constructor for Pattern Page
        /// </summary>
        public PatternPage()
        {
            penList = new Dictionary<ulong, StrokeOwner>();
        }

        /// <summary>
        /// Add new strokes to this page for the given pen
        /// </summary>
        /// <param name="penId">pen to which strokes belong</param>
        /// <param name="strokeCollection">strokes of pen for this page</param>
        internal bool AddStrokes(
            UInt64 penId,
            StrokeCollection strokeCollection)
        {
            // The first strokes seen for a pen create its owner; later calls for that pen merge
            // into the same owner.
            if (!penList.ContainsKey(penId))
            {
                penList.Add(penId, new StrokeOwner(penId));
            }

            // Passes on the owner's result, which StrokeOwner.AddStrokes always sets to true.
            return penList[penId].AddStrokes(strokeCollection);
        }
        
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Enumeration yields StrokeOwner values, not penId keys, in Dictionary order. Adding
            // strokes for a new pen during enumeration makes the next MoveNext throw
            // InvalidOperationException.
            return new PenEnumerator(penList);
        }

        /// <summary>
        /// Class that provides enumator for penList object
        /// </summary>
        private class PenEnumerator : System.Collections.IEnumerator
        {
            System.Collections.IEnumerator enumerator;

            public PenEnumerator(Dictionary<ulong, StrokeOwner> pens)
            {
                this.enumerator = pens.GetEnumerator();
            }

            public object Current
            {
                get 
                {
                    StrokeOwner so = null;

                    // The non-generic Dictionary enumerator boxes each entry as KeyValuePair, so
                    // this test holds for every entry and only the Value is exposed.
                    if (enumerator.Current is KeyValuePair<ulong, StrokeOwner>)
                    {
                        so = ((KeyValuePair<ulong, StrokeOwner>)enumerator.Current).Value;
                    }
                    return so;
                }
            }

            public bool MoveNext()
            {
                return this.enumerator.MoveNext();
            }

            public void Reset()
            {
                this.enumerator.Reset();
            }
        }        
    }
}
