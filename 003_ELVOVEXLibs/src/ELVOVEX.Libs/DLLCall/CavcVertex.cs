using System.Runtime.InteropServices;

/// <summary>
/// cavalier_contours のポリライン頂点（x, y, bulge）
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct CavcVertex
{
    public double X;
    public double Y;
    public double Bulge;
}
