// Stand-in for the BricsCAD .NET API (BrxMgd.dll, TD_Mgd.dll). BricsCAD, the CAD host, can't be had here, so
// this holds only the members that the plug-in, its example and its tests call. It is not BricsCAD: extents
// leave out arcs' bulges, a block reference is placed by its Position alone, and a transaction keeps its
// changes whether or not it is committed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace Teigha.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }
}

namespace Teigha.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
    }

    public struct Point3d
    {
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        internal Point3d Add(Point3d offset) => new Point3d(X + offset.X, Y + offset.Y, Z + offset.Z);
        public override string ToString() => FormattableString.Invariant($"({X},{Y},{Z})");
    }
}

namespace Teigha.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite, ForNotify }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value = null) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
    }

    public sealed class ResultBuffer
    {
        readonly TypedValue[] values;
        public ResultBuffer(params TypedValue[] values) { this.values = values; }
        public TypedValue[] AsArray() => values;
    }

    public struct ObjectId
    {
        public static readonly ObjectId Null = default(ObjectId);
        internal readonly DBObject Object;
        internal ObjectId(DBObject obj) { Object = obj; }
        public static bool operator ==(ObjectId a, ObjectId b) => a.Object == b.Object;
        public static bool operator !=(ObjectId a, ObjectId b) => a.Object != b.Object;
        public override bool Equals(object other) => other is ObjectId id && id == this;
        public override int GetHashCode() => Object?.GetHashCode() ?? 0;
        public override string ToString() => "(" + Object?.Handle + ")";
    }

    public abstract class DBObject : IDisposable
    {
        static long lastHandle;
        internal readonly long Handle = ++lastHandle;
        public ObjectId Id { get; private set; }
        public ObjectId ExtensionDictionary { get; private set; }
        public bool IsWriteEnabled { get; internal set; }
        public bool IsErased { get; private set; }

        public void Erase()
        {
            if (!IsWriteEnabled) throw new InvalidOperationException("eNotOpenForWrite");
            IsErased = true;
        }

        public void CreateExtensionDictionary()
        {
            if (ExtensionDictionary == ObjectId.Null) ExtensionDictionary = new DBDictionary().Register();
        }

        internal ObjectId Register() => Id = new ObjectId(this);
        public void Dispose() { }
    }

    public sealed class DBObjectCollection : Collection<DBObject> { }

    public sealed class Transaction : IDisposable
    {
        internal Transaction() { }
        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            DBObject obj = id.Object;
            if (obj == null) throw new InvalidOperationException("eNullObjectId");
            if (obj.IsErased && !openErased) throw new InvalidOperationException("eWasErased");
            if (mode == OpenMode.ForWrite) obj.IsWriteEnabled = true;
            return obj;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { }
        public void Commit() { }
        public void Dispose() { }
    }

    public sealed class TransactionManager
    {
        internal TransactionManager() { }
        public Transaction StartTransaction() => new Transaction();
    }

    public sealed class Database
    {
        internal Database()
        {
            var blockTable = new BlockTable();
            BlockTableId = blockTable.Register();
            CurrentSpaceId = blockTable.Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
        }

        public ObjectId BlockTableId { get; }
        public ObjectId CurrentSpaceId { get; }
        public TransactionManager TransactionManager { get; } = new TransactionManager();
    }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; }
        public Point3d MaxPoint { get; }
    }

    public abstract class Entity : DBObject
    {
        public string Layer { get; set; } = "0";
        internal abstract IEnumerable<Point3d> Points { get; }
        internal abstract Entity MovedBy(Point3d offset);

        public Extents3d GeometricExtents
        {
            get
            {
                var p = Points.ToList();
                return new Extents3d(new Point3d(p.Min(q => q.X), p.Min(q => q.Y), p.Min(q => q.Z)),
                    new Point3d(p.Max(q => q.X), p.Max(q => q.Y), p.Max(q => q.Z)));
            }
        }
    }

    public abstract class Curve : Entity { }

    public sealed class Line : Curve
    {
        public Line(Point3d startPoint, Point3d endPoint) { StartPoint = startPoint; EndPoint = endPoint; }
        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
        internal override IEnumerable<Point3d> Points => new[] { StartPoint, EndPoint };
        internal override Entity MovedBy(Point3d offset) => new Line(StartPoint.Add(offset), EndPoint.Add(offset)) { Layer = Layer };
    }

    public sealed class Polyline : Curve
    {
        readonly List<Point3d> vertices = new List<Point3d>();
        readonly List<double> bulges = new List<double>();
        public bool Closed { get; set; }
        public int NumberOfVertices => vertices.Count;
        public Point3d GetPoint3dAt(int index) => vertices[index];
        public double GetBulgeAt(int index) => bulges[index];

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            vertices.Insert(index, new Point3d(pt.X, pt.Y, 0));
            bulges.Insert(index, bulge);
        }

        internal override IEnumerable<Point3d> Points => vertices;

        internal override Entity MovedBy(Point3d offset)
        {
            var moved = new Polyline { Closed = Closed, Layer = Layer };
            moved.vertices.AddRange(vertices.Select(v => v.Add(offset)));
            moved.bulges.AddRange(bulges);
            return moved;
        }
    }

    public sealed class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord) { Position = position; BlockTableRecord = blockTableRecord; }
        public Point3d Position { get; }
        public ObjectId BlockTableRecord { get; }
        IEnumerable<Entity> Copies => ((BlockTableRecord)BlockTableRecord.Object).Entities.Select(e => e.MovedBy(Position));
        internal override IEnumerable<Point3d> Points => Copies.SelectMany(e => e.Points);
        internal override Entity MovedBy(Point3d offset) => new BlockReference(Position.Add(offset), BlockTableRecord) { Layer = Layer };

        public void Explode(DBObjectCollection entitySet)
        {
            foreach (Entity copy in Copies) entitySet.Add(copy);
        }
    }

    public sealed class BlockTableRecord : DBObject, IEnumerable<ObjectId>
    {
        public const string ModelSpace = "*Model_Space";
        readonly List<Entity> entities = new List<Entity>();
        public string Name { get; set; }
        public string PathName { get; set; } = "";
        public bool IsFromExternalReference => PathName != "";
        internal IEnumerable<Entity> Entities => entities.Where(e => !e.IsErased);

        public ObjectId AppendEntity(Entity entity)
        {
            entities.Add(entity);
            return entity.Register();
        }

        public IEnumerator<ObjectId> GetEnumerator() => Entities.Select(e => e.Id).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class BlockTable : DBObject
    {
        readonly Dictionary<string, ObjectId> records = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);
        public ObjectId Add(BlockTableRecord value) => records[value.Name] = value.Register();
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    public sealed class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        readonly Dictionary<string, ObjectId> entries = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);
        public ObjectId GetAt(string entryName) => entries[entryName];
        public ObjectId SetAt(string searchKey, DBObject newValue) => entries[searchKey] = newValue.Register();
        public IEnumerator<DBDictionaryEntry> GetEnumerator() => entries.Select(e => new DBDictionaryEntry(e.Key, e.Value)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Teigha.DatabaseServices.Filters
{
    public sealed class SpatialFilter : DBObject { }
}

namespace Bricscad.ApplicationServices
{
    public static class Application
    {
        static readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase) { ["ACADVER"] = "25.0s (x64)" };
        // BricsCAD's COM application object: there is no COM here.
        public static object AcadApplication { get; } = new object();
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static object GetSystemVariable(string name) => systemVariables[name];
        public static void SetSystemVariable(string name, object value) { systemVariables[name] = value; }
    }

    public sealed class DocumentCollection
    {
        internal DocumentCollection() { }
        public Document MdiActiveDocument { get; set; }
        public Document Add(string templateFileName) => new Document();
    }

    public sealed class Document
    {
        internal Document() { }
        public Database Database { get; } = new Database();
        public Editor Editor { get; } = new Editor();
    }
}

namespace Bricscad.EditorInput
{
    public sealed class Editor
    {
        internal Editor() { }
        public void WriteMessage(string message) => Console.Write(message);
        public void Command(params object[] parameter) => WriteMessage("\nCommand: " + string.Join(" ", parameter));
    }
}
