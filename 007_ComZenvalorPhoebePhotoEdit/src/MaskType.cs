/*
 * Enumerates three mask kinds; Any is zero, so it is the default.
 */
using System;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public enum MaskType
    {
        Any = 0,
        Integer,
        Decimal
    }
}
