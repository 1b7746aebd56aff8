// BricsCAD's part, done here by hand: a drawing made in code, NETLOAD of the plug-in, and calls of its LISP
// functions by name as a user's LISP makes them. The example and the tests share it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Bricscad.ApplicationServices;
using Teigha.DatabaseServices;
using Teigha.DatabaseServices.Filters;
using Teigha.Geometry;
using Teigha.Runtime;

public static class Host
{
    const short ObjectIdCode = 5006, NilCode = 5019, TCode = 5021;
    static Assembly plugin;

    /// <summary>
    /// Opens a drawing: a block of lines and polylines referenced once XClipped and once plainly, a
    /// reference to an xref, and the closed clip polyline of the XClipped one.
    /// </summary>
    public static (ObjectId Clipped, ObjectId Plain, ObjectId Xref, ObjectId Clip) OpenDrawing()
    {
        Document doc = Application.DocumentManager.Add("");
        Application.DocumentManager.MdiActiveDocument = doc;
        using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
        {
            var blockTable = (BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForWrite);
            var block = new BlockTableRecord { Name = "PART" };
            blockTable.Add(block);
            block.AppendEntity(new Line(new Point3d(5, 5, 0), new Point3d(15, 5, 0)));
            block.AppendEntity(Pline(false, 1, -1, 2, 1, 3, -1, 4, 1, 5, -1));
            block.AppendEntity(new Line(new Point3d(1, 8, 0), new Point3d(9, 8, 0)));
            var halfCircle = Pline(false, 8, 7.5);
            halfCircle.AddVertexAt(0, new Point2d(8, 2.5), 1, 0, 0);
            block.AppendEntity(halfCircle);
            block.AppendEntity(new Line(new Point3d(20, 20, 0), new Point3d(30, 20, 0)));
            var xref = new BlockTableRecord { Name = "SITE", PathName = "site.dwg" };
            blockTable.Add(xref);

            var space = (BlockTableRecord)tr.GetObject(doc.Database.CurrentSpaceId, OpenMode.ForWrite);
            var clipped = new BlockReference(new Point3d(100, 0, 0), block.Id);
            space.AppendEntity(clipped);
            clipped.CreateExtensionDictionary();
            var filters = new DBDictionary();
            ((DBDictionary)tr.GetObject(clipped.ExtensionDictionary, OpenMode.ForWrite)).SetAt("ACAD_FILTER", filters);
            filters.SetAt("SPATIAL", new SpatialFilter());
            var drawing = (clipped.Id,
                space.AppendEntity(new BlockReference(new Point3d(200, 0, 0), block.Id)),
                space.AppendEntity(new BlockReference(new Point3d(300, 0, 0), xref.Id)),
                space.AppendEntity(Pline(true, 100, 0, 110, 0, 110, 10, 100, 10)));
            tr.Commit();
            return drawing;
        }
    }

    static Polyline Pline(bool closed, params double[] xy)
    {
        var pline = new Polyline { Closed = closed };
        for (int i = 0; i < xy.Length / 2; i++)
            pline.AddVertexAt(i, new Point2d(xy[2 * i], xy[2 * i + 1]), 0, 0, 0);
        return pline;
    }

    /// <summary>
    /// The entities in the active drawing's model space.
    /// </summary>
    public static List<Entity> ModelSpace()
    {
        Database db = Application.DocumentManager.MdiActiveDocument.Database;
        using (Transaction tr = db.TransactionManager.StartTransaction())
            return ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead)).Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).ToList();
    }

    /// <summary>
    /// Loads the plug-in beside this assembly as NETLOAD does: creates its IExtensionApplication and calls Initialize.
    /// </summary>
    public static void Load()
    {
        plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XClipClean.dll"));
        Type start = plugin.GetTypes().First(t => typeof(IExtensionApplication).IsAssignableFrom(t));
        ((IExtensionApplication)Activator.CreateInstance(start)).Initialize();
    }

    /// <summary>
    /// Calls the plug-in's LISP function of that name with ObjectIds, and T or nil for each bool; answers T or nil.
    /// </summary>
    public static string Call(string name, params object[] args)
    {
        MethodInfo function = plugin.GetTypes().SelectMany(t => t.GetMethods())
            .First(m => m.GetCustomAttribute<LispFunctionAttribute>()?.GlobalName == name);
        var values = args.Select(a => a is ObjectId id ? new TypedValue(ObjectIdCode, id) : new TypedValue((bool)a ? TCode : NilCode));
        var answer = (TypedValue)function.Invoke(null, new object[] { new ResultBuffer(values.ToArray()) });
        return answer.TypeCode == TCode ? "T" : "nil";
    }
}
