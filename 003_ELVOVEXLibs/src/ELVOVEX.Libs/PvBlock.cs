/*
 * Manages Rhino document objects for the CAM toolpath: it names and builds block definitions from
 * cut geometry, and it draws and rebuilds link lines between lanes. DrawLinkLine stores the end
 * samples' tangents and tool axes as user strings in the form "x,y,z;x,y,z". TryRebuildLinkPVLine
 * reads them back through TryDecodePair to make a two-sample PVLine, and falls back to a template
 * when they are missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace ELVOVEX.Libs;

public static class PvBlockHelper
{
    public static string NextCamPvBlockName(RhinoDoc doc)
    {
        // Counts up from 1 and returns the first numbered name that has no existing definition, so
        // earlier definitions are never overwritten.
        var n = 1;
        while (doc.InstanceDefinitions.Find("ElvovexCamPV" + n.ToString(CultureInfo.InvariantCulture)) != null) n++;
        return "ElvovexCamPV" + n.ToString(CultureInfo.InvariantCulture);
    }

    // cutIds のオブジェクトをまとめて 1 つのブロック定義にし、元オブジェクトを削除してインスタンスを置く
    public static Guid CreateCutBlock(RhinoDoc doc, string blockName, IEnumerable<Guid> cutIds)
    {
        var geoms = new List<GeometryBase>();
        var attrs = new List<ObjectAttributes>();
        var del = new List<Guid>();
        foreach (var g in cutIds)
        {
            // Empty ids and objects no longer in the document are skipped instead of failing the
            // whole block.
            if (g == Guid.Empty) continue;
            var ro = doc.Objects.Find(g);
            if (ro == null || ro.Geometry == null) continue;
            geoms.Add(ro.Geometry.Duplicate());
            attrs.Add(ro.Attributes.Duplicate());
            del.Add(g);
        }
        if (geoms.Count == 0) return Guid.Empty;
        // The base point is the origin, so an identity instance places the geometry back where the
        // originals were.
        var idx = doc.InstanceDefinitions.Add(blockName, "ALBENO CAM PVList cut block",
            Point3d.Origin, geoms, attrs);
        if (idx < 0) return Guid.Empty;
        // Originals are deleted only after the definition exists, so a failed Add leaves the
        // document unchanged.
        foreach (var g in del) doc.Objects.Delete(g, true);
        return doc.Objects.AddInstanceObject(idx, Transform.Identity);
    }

    // レーン間ジャンプの退避線を描き、端点の PV 情報（Tangent・ToolAxis）を UserString に焼き込んで残す。
    public static Guid DrawLinkLine(RhinoDoc doc, PV3 a, PV3 b, int layerId,
        AxisCompute? kinematics = null, double maxRotDeg = 0)
    {
        // Endpoints closer than the model tolerance produce no line and return an empty id.
        if (a.Pt.DistanceTo(b.Pt) < doc.ModelAbsoluteTolerance) return Guid.Empty;

        // kinematics != null かつ maxRotDeg>0 のときだけ、回転量に応じて点を増やした折れ線にする。
        // 既定（null/0）は端点の直線1本。
        Guid newId;
        if (kinematics != null && maxRotDeg > 0d)
        {
            var poly = kinematics.SampleRapidWorkPolyline(a, b, maxRotDeg);
            // 点が増えなければ（2点以下）端点の直線にする。
            newId = poly.Count > 2
                ? doc.Objects.AddPolyline(poly)
                : doc.Objects.AddLine(new Line(a.Pt, b.Pt));
        }
        else
        {
            newId = doc.Objects.AddLine(new Line(a.Pt, b.Pt));
        }
        if (newId == Guid.Empty) return Guid.Empty;

        var ro = doc.Objects.Find(newId);
        if (ro == null) return Guid.Empty;
        // Both values are stored in start;end order so that the rebuilt line can restore the
        // orientation at each end.
        ro.Attributes.SetUserString("ELVOVEX_PV_TOOLAXIS", EncodePair(a.ToolAxis, b.ToolAxis));
        ro.Attributes.SetUserString("ELVOVEX_PV_TANGENT", EncodePair(a.Tangent, b.Tangent));
        if (layerId >= 0) ro.Attributes.LayerIndex = layerId;
        // Attribute changes on the found object take effect only after CommitChanges.
        ro.CommitChanges();
        return newId;
    }

    // レーン間ジャンプ（DrawLinkLine で焼いた退避線）を PVLine として再構築する。
    // 始点→終点の順に 2 点を並べ、Tangent・ToolAxis は t で回転させる。
    // UserString が無い場合は template の先頭・末尾の値を使う。
    public static bool TryRebuildLinkPVLine(RhinoDoc doc, Guid lineId, Transform t,
        PVLine template, out PVLine result, out string error)
    {
        // Assigned before any check so the out value is never null, even when the method fails.
        result = new PVLine();
        error = "";
        var ro = doc.Objects.Find(lineId);
        if (ro == null)
        {
            error = $"進入退避線（GUID: {lineId}）がドキュメントに見つかりません。削除/分解された可能性があります。";
            return false;
        }
        if (ro.Geometry is not Curve crv)
        {
            error = $"進入退避線（GUID: {lineId}）が曲線ではありません。";
            return false;
        }

        // Only the curve's ends are used, so a sampled polyline drawn by DrawLinkLine rebuilds as
        // a single straight segment.
        var p0 = crv.PointAtStart;
        var p1 = crv.PointAtEnd;
        var attrAxis = ro.Attributes.GetUserString("ELVOVEX_PV_TOOLAXIS");
        var attrTan = ro.Attributes.GetUserString("ELVOVEX_PV_TANGENT");

        Vector3d ax0, ax1;
        if (!TryDecodePair(attrAxis, out ax0, out ax1))
        {
            // With one template sample both ends take its values; with none, the axes default to Z
            // and the tangents default to X.
            ax0 = template.Points.Count > 0 ? template.Points[0].ToolAxis : Vector3d.ZAxis;
            ax1 = template.Points.Count > 1 ? template.Points[^1].ToolAxis : ax0;
        }
        Vector3d tan0, tan1;
        if (!TryDecodePair(attrTan, out tan0, out tan1))
        {
            tan0 = template.Points.Count > 0 ? template.Points[0].Tangent : Vector3d.XAxis;
            tan1 = template.Points.Count > 1 ? template.Points[^1].Tangent : tan0;
        }

        // Only the vectors are rotated by t; the positions come from the curve as it now stands in
        // the document.
        var f0 = new PV3(p0, PVListTransform.RotateUnit(tan0, t), PVListTransform.RotateUnit(ax0, t), Vector3d.Zero);
        var f1 = new PV3(p1, PVListTransform.RotateUnit(tan1, t), PVListTransform.RotateUnit(ax1, t), Vector3d.Zero);

            result = new PVLine
        {
            ListType = template.ListType,
            IsReturnPath = template.IsReturnPath,
            IsZLayerStart = template.IsZLayerStart,
            IsZLayerEnd = template.IsZLayerEnd,
            NoExitRetract = template.NoExitRetract,
            NoApproachRetract = template.NoApproachRetract
        };
        result.Points.Add(f0);
        result.Points.Add(f1);
        return true;
    }

    private static string EncodePair(Vector3d a, Vector3d b) => V(a) + ";" + V(b);
    private static string V(Vector3d v) =>
        string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", v.X, v.Y, v.Z);

    /// <summary>
    /// Needs exactly two ';' parts of three ',' numbers each; for example, "0,0,1;1,0,0" gives
    /// (0,0,1) and (1,0,0). Invariant culture keeps decimal commas from clashing with the
    /// separator.
    /// </summary>
    private static bool TryDecodePair(string? s, out Vector3d a, out Vector3d b)
    {
        a = Vector3d.Zero; b = Vector3d.Zero;
        if (string.IsNullOrEmpty(s)) return false;
        var p = s.Split(';');
        if (p.Length != 2) return false;
        return TryV(p[0], out a) && TryV(p[1], out b);
    }

    private static bool TryV(string s, out Vector3d v)
    {
        v = Vector3d.Zero;
        var p = s.Split(',');
        if (p.Length != 3) return false;
        if (double.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x)
            && double.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y)
            && double.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var z))
        {
            v = new Vector3d(x, y, z);
            return true;
        }
        return false;
    }
}
