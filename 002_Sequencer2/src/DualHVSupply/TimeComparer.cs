/*
 * Orders SourceGrid cells by their numeric value through the non-generic IComparer interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SourceGrid.Cells;

namespace DualHVSupply
{
    public class TimeComparer : IComparer
    {
        public virtual int Compare(object x, object y)
        {
            // Null cells, and cells with a null value, sort after all others.
            if (x == null && y == null) return 0;
            if (x == null) return 1;
            if (y == null) return -1;
            x = ((Cell)x).Value;
            y = ((Cell)y).Value;
            if (x == null && y == null) return 0;
            if (x == null) return 1;
            if (y == null) return -1;
            // A non-null value must be a boxed double, or the cast throws.
            double x2 = (double)x;
            double y2 = (double)y;
            return x2.CompareTo(y2);
        }
    }
}
