/*
 * Enum of OBJ vertex record kinds, with None as the zero default.
 */
using System;

namespace MideVan
{
    [Serializable]
    public enum OBJVertexType
    {
        None = 0,
        GeometricVertex,
        Point,
        NormalVector,
        TextureVertex
    }
}
