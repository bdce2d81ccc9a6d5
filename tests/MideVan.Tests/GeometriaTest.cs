/*
 * Checks the static geometry helpers of XnaBase against hand-worked numbers: conversion between
 * the program's axes and XNA's, turning a screen pixel back into a point, ray–triangle
 * intersection, and the closest points of two lines. No control or graphics device is created.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MideVan;
using Xunit;

public class GeometriaTest
{
    [Fact]
    public void ConversioniTraAssi()
    {
        // RHPunto sends (x, y, z) to (x, -z, y), so (1, 2, 3) becomes (1, -3, 2). The Vector3
        // overload undoes it by sending (x, y, z) to (x, z, -y), so the round trip returns the
        // original point.
        Assert.Equal(new Vector3(1, -3, 2), XnaBase.RHPunto(new G3dPunto(1, 2, 3)));
        Assert.Equal(new G3dPunto(1, 2, 3), XnaBase.RHPunto(XnaBase.RHPunto(new G3dPunto(1, 2, 3))));
        Assert.Equal(new Vector3(4, -6, 5), XnaBase.RHVettore(new G3dVettore(4, 5, 6)));
        Assert.Equal(new G3dVettore(4, 5, 6), XnaBase.RHVettore(new Vector3(4, -6, 5)));
    }

    [Fact]
    public void PuntoProiezioneDaSchermo()
    {
        // With a 90° field of view, aspect 2 and near plane 1, the near plane reaches 1 up and 2
        // across. The viewport starts at x = 100, so its centre pixel is (300, 100) and its
        // top-right corner is (500, 0).
        Matrix mp = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, 2.0f, 1, 100);
        Viewport vp = new Viewport(100, 0, 400, 200);
        Assert.Equal(new Vector3(0, 0, 1), XnaBase.PuntoProiezioneDaSchermo(ref mp, vp, 300, 100));
        Vector3 p = XnaBase.PuntoProiezioneDaSchermo(ref mp, vp, 500, 0);
        Assert.Equal(2.0f, p.X, 4);
        Assert.Equal(1.0f, p.Y, 4);
    }

    [Fact]
    public void IntersecaRaggioTriangolo()
    {
        Vector3 a = new Vector3(0, 0, 0), b = new Vector3(4, 0, 0), c = new Vector3(0, 4, 0);
        // The triangle lies in z = 0 with legs of 4. The first ray falls straight onto (1, 1) from
        // z = 5. The others miss: (3, 3) lies beyond x + y = 4, the third ray points away from the
        // plane, and the fourth runs parallel to it.
        Assert.Equal(5.0f, XnaBase.IntersecaRaggioTriangolo(new Ray(new Vector3(1, 1, 5), new Vector3(0, 0, -1)), a, b, c).Value, 5);
        Assert.Null(XnaBase.IntersecaRaggioTriangolo(new Ray(new Vector3(3, 3, 5), new Vector3(0, 0, -1)), a, b, c));
        Assert.Null(XnaBase.IntersecaRaggioTriangolo(new Ray(new Vector3(1, 1, -5), new Vector3(0, 0, -1)), a, b, c));
        Assert.Null(XnaBase.IntersecaRaggioTriangolo(new Ray(new Vector3(1, 1, 5), new Vector3(1, 0, 0)), a, b, c));
    }

    [Fact]
    public void IntersecaRette()
    {
        Vector3 p0, p1;
        // The x axis and the line through (2, -1, 3) along y come closest at x = 2, so the closest
        // points are (2, 0, 0) and (2, 0, 3).
        XnaBase.IntersecaRette(new Vector3(0, 0, 0), Vector3.UnitX, new Vector3(2, -1, 3), Vector3.UnitY, out p0, out p1);
        Assert.Equal(new Vector3(2, 0, 0), p0);
        Assert.Equal(new Vector3(2, 0, 3), p1);
    }
}
