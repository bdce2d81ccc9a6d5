/*
 * Enum of OBJ polygon element kinds, with None as the zero default.
 */
using System;

namespace MideVan
{
    [Serializable]
    public enum OBJPolyElementType
    {
        None = 0,
        Point,
        Line,
        Face
    }
}
