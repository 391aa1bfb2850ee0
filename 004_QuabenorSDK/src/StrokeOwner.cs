using System;
using System.Collections.Generic;
using Quabenor.DesktopSDK.AFP;

namespace Quabenor.DesktopSDK.PenData
{
    /// <summary>
    /// Container for strokes of pattern page by pen
    /// </summary>
    public class StrokeOwner : PenInfo,
                                System.Collections.IEnumerable
    {
        // the strokes of the pen
        private StrokeCollection strokes;

        /// <summary>
        /// Gets the strokes.
        /// </summary>
        public StrokeCollection Strokes
        {
            get
            {
                return strokes;
            }
            set
            {
                this.strokes = value;
            }
        }

        public StrokeOwner(UInt64 penId) : base(penId)
        {
            strokes = new StrokeCollection();
        }

        // add strokes of pen to existing
        internal bool AddStrokes(StrokeCollection sc)
        {
            // get underlying afp object
            RegionCollection rc = sc.GetSuper();

            // This pen's existing collection absorbs the incoming regions.
            strokes.GetSuper().Merge(rc);

            // Set only after the merge returns; if Merge throws, sc keeps its ownsdata flag.
            sc.ownsdata = false;
            return true;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            // The Strokes setter accepts null, in which case no enumerator is returned.
            if (strokes == null) 
            {
                return null;
            }
            else
            {
                return strokes.GetEnumerator();
            }
        }
        
        /// <summary>
        /// Describes the pen and its number of strokes.
        /// </summary>
        /// <returns>String representation of container</returns>
        public override string ToString()
        {
            // For pen 5 holding 12 shapes this gives "Pen = 5 12 Strokes". Null strokes would
            // throw NullReferenceException here.
            return "Pen = " +
                    penId +
                    " " + strokes.GetSuper().GetNumberOfShapes()
                    + " Strokes";
        }
    }
}
