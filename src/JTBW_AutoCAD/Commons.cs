using System;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;

namespace JTBW_AutoCAD
{
    public static class Commons1
    {
        internal static string Key;

        /// <summary>
        /// Activates the JTBW_AutoCAD API with the given key.
        /// </summary>
        public static void Activate(string key)
        {
            Key = key;
        }

        /// <summary>
        /// Refuses the calls of a library whose API has not been activated.
        /// </summary>
        internal static void CheckActivated(string key, string library)
        {
            if (key == null)
                throw new InvalidOperationException(library + " has not been activated.");
        }

        /// <summary>
        /// The active document, null where none is open.
        /// </summary>
        public static Document ThisDocument()
        {
            CheckActivated(Key, "JTBW_AutoCAD");
            return Application.DocumentManager.MdiActiveDocument;
        }

        public static Editor ThisEditor()
        {
            return ThisDocument().Editor;
        }

        public static Database ThisDatabase()
        {
            return ThisDocument().Database;
        }

        /// <summary>
        /// Starts a transaction on the database, on the active one where it is null.
        /// </summary>
        public static Transaction NewTrans(Database db)
        {
            return (db ?? ThisDatabase()).TransactionManager.StartTransaction();
        }
    }

    public static class Commons2
    {
        internal static string Key;

        /// <summary>
        /// Activates the second part of the JTBW_AutoCAD API with the given key.
        /// </summary>
        public static void Activate(string key)
        {
            Key = key;
        }
    }

    /// <summary>
    /// A drawing's database with the transaction that its objects are opened in.
    /// </summary>
    public class AcadDrawing
    {
        public AcadDrawing(Database database, Transaction transaction)
        {
            Database = database;
            Transaction = transaction;
        }

        public Database Database { get; }
        public Transaction Transaction { get; }
    }
}
