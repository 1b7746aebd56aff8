/*
 * Checks the XClipClean plug-in through its LISP entry points and its trimming routine, using a
 * drawing that holds an xclipped block, a plain block, an xref and the clip polyline. xUnit builds
 * a new instance for every test, so each test gets its own captured console and freshly opened
 * drawing. Assertions read the captured command-line text and the model-space entities.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BellaVio;
using Bricscad.ApplicationServices;
using JTBW_AutoCAD;
using JTBW_AutoCAD.Geometry;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Xunit;

// Each test opens a drawing and loads the plug-in as BricsCAD does, with the command line captured.
public class XClipCleanTests
{
    readonly StringWriter commandLine = new StringWriter();
    /// <summary>
    /// The four ObjectIds returned by Host.OpenDrawing, named by the role each entity plays in the
    /// tests.
    /// </summary>
    readonly (ObjectId Clipped, ObjectId Plain, ObjectId Xref, ObjectId Clip) drawing;

    public XClipCleanTests()
    {
        // The output is redirected before Host.Load so that text printed while loading, such as
        // the banner, is captured.
        Console.SetOut(commandLine);
        drawing = Host.OpenDrawing();
        Host.Load();
    }

    [Fact]
    public void LoadingPrintsTheBanner()
    {
        Assert.Contains("JTB XClipClean | Ver 1.0.0.0 | JTB World", commandLine.ToString());
    }

    [Fact]
    public void IsXClipBlockAnswersTOnlyForTheXClippedBlock()
    {
        Assert.Equal("T", Host.Call("l+IsXClipBlock", drawing.Clipped));
        Assert.Equal("nil", Host.Call("l+IsXClipBlock", drawing.Plain));
        // This check and the one after it show that the xref warning is printed by the xref call
        // itself.
        Assert.DoesNotContain("Xref", commandLine.ToString());
        Assert.Equal("nil", Host.Call("l+IsXClipBlock", drawing.Xref));
        Assert.Contains("XClipped Xref should be bound first", commandLine.ToString());
    }

    [Fact]
    public void XClipCleanStopsAtTheLicenceGate()
    {
        Assert.Equal("nil", Host.Call("l+XClipClean", drawing.Clipped, drawing.Clip, true));
        Assert.Contains("Trial license period expired.", commandLine.ToString());
        // The clipped block is still in model space, so the refused call left the drawing
        // unchanged.
        Assert.Contains(Host.ModelSpace(), e => e.Id == drawing.Clipped);
    }

    [Fact]
    public void ValidCadVersionAcceptsUpTo25()
    {
        Assert.True(md_XClipClean_Commands.ValidCadVersion(25));
        // ACADVER is bumped to 26 so the same argument of 25 is now rejected.
        Application.SetSystemVariable("ACADVER", "26.0s (x64)");
        try
        {
            Assert.False(md_XClipClean_Commands.ValidCadVersion(25));
        }
        finally
        {
            // Restores the value even if the assertion fails.
            Application.SetSystemVariable("ACADVER", "25.0s (x64)");
        }
    }

    [Fact]
    public void BehindTheGateTheBlockIsTrimmedToTheClipPolyline()
    {
        // This triangle near 500,500 gives no curves, so Clean returns false at the Count check
        // and leaves the block in place.
        Assert.False(Clean(new List<Point3d> { new Point3d(500, 500, 0), new Point3d(510, 500, 0), new Point3d(510, 510, 0) }, false));
        Assert.True(Clean(ClipVertices(), false));

        Assert.DoesNotContain(Host.ModelSpace(), e => e.Id == drawing.Clipped);
        // Skip(3) passes over the first three entries, and the six after them must match these
        // descriptions in this order.
        Assert.Equal(new[] { "Line 105,5 110,5", "Polyline 101.5,0 102,1 102.5,0", "Polyline 103.5,0 104,1 104.5,0", "Line 101,8 109,8",
                "Polyline 108,2.5 (0.236) 110,3.5", "Polyline 110,6.5 (0.236) 108,7.5" },
            Host.ModelSpace().Skip(3).Select(Describe));
        Assert.DoesNotContain("COPYBASE", commandLine.ToString());
    }

    [Fact]
    public void CopyToClipboardSendsCopyBaseAtTheBasePoint()
    {
        Assert.True(Clean(ClipVertices(), true));
        // The base point is the block position 100,0,0, followed by six parenthesised integers and
        // a trailing space.
        Assert.Matches(@"Command: _\.COPYBASE \(100,0,0\)( \(\d+\)){6} $", commandLine.ToString());
    }

    // What XClipClean does behind its licence gate.
    bool Clean(List<Point3d> window, bool copyToClipboard)
    {
        Transaction transaction = Commons1.NewTrans(Commons1.ThisDatabase());
        var mDwg = new AcadDrawing(Commons1.ThisDatabase(), transaction);
        using (transaction)
        {
            var blockRef = (BlockReference)transaction.GetObject(drawing.Clipped, OpenMode.ForWrite);
            Assert.True(md_XClipClean_Commands.IsXClipBlock(blockRef, mDwg));
            var ocurves = GeoTrimWindow.TrimWindow(window, new[] { blockRef.Id }, mDwg);
            // This returns before Commit, so disposing the transaction discards it.
            if (ocurves.Count == 0)
                return false;
            // The base point passed in is the block's own position.
            GeoTrimWindow.TrimWindow_CollectResult(ocurves, default, mDwg, default, copyToClipboard, false, blockRef.Position);
            // The block was opened ForWrite so it can be erased here.
            blockRef.Erase();
            transaction.Commit();
            return true;
        }
    }

    List<Point3d> ClipVertices()
    {
        var clip = (Polyline)Host.ModelSpace().Last(e => e.Id == drawing.Clip);
        return Enumerable.Range(0, clip.NumberOfVertices).Select(clip.GetPoint3dAt).ToList();
    }

    static string Describe(Entity entity)
    {
        var pline = entity as Polyline;
        var points = entity is Line line ? new[] { line.StartPoint, line.EndPoint }
            : Enumerable.Range(0, pline.NumberOfVertices).Select(pline.GetPoint3dAt);
        // Coordinates are written in the invariant culture with at most three decimals, and a
        // bulge is appended only when it is nonzero, as in "Polyline 108,2.5 (0.236) 110,3.5".
        return entity.GetType().Name + string.Concat(points.Select((p, i) => FormattableString.Invariant(
            $" {p.X:0.###},{p.Y:0.###}{((pline?.GetBulgeAt(i) ?? 0) != 0 ? $" ({pline.GetBulgeAt(i):0.###})" : "")}")));
    }
}
