/*
 * Provides two LISP functions for the CAD host: one removes what an XClip hides from a block
 * reference, the other tests whether a block reference carries an XClip. l+XClipClean reads the
 * block and border ids from its arguments, sets the shared clipboard flag and calls XClipClean.
 * XClipClean checks the license kept by StartUp_Class_1, opens its own transaction, confirms the
 * block through IsXClipBlock, trims the block geometry to the border vertices, erases the block
 * and commits. Both LISP functions answer with T or Nil typed values and print any exception
 * message to the command line.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Bricscad.EditorInput;
using JTBW_AutoCAD;
using BellaVio.My;
using Strings;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;
using Application = Bricscad.ApplicationServices.Application;
using Exception = System.Exception;

namespace BellaVio
{
/// <summary>
/// Class encompassing all the XClipClean commands.
/// </summary>
public class md_XClipClean_Commands
{
    /// <summary>
    /// The values are the AutoLISP result-type codes, so they are compared with TypedValue.TypeCode
    /// and used to build the T and Nil return values.
    /// </summary>
    public enum LispDataType //LISP data type codes.
    {
        None = 5000,
        Double = 5001,
        Point2d = 5002,
        Int16 = 5003,
        Angle = 5004,
        Text = 5005,
        ObjectId = 5006,
        SelectionSet = 5007,
        Orientation = 5008,
        Point3d = 5009,
        Int32 = 5010,
        Void = 5014,
        ListBegin = 5016,
        ListEnd = 5017,
        DottedPair = 5018,
        Nil = 5019,
        T_atom = 5021
    }

    /// <summary>
    /// Set by lspXClipClean from its third argument just before XClipClean reads it, so it always
    /// holds the last caller's choice.
    /// </summary>
    static bool copyToClipboard;
    static string LicensedStr = StringTable.GetString7();
    static byte ActivationCount = 0;
    /// <summary>
    /// Counts consecutive runs in which the license check reports no full license; it is shared by
    /// all calls in the process and reset to 0 by a fully licensed run.
    /// </summary>
    static int UnlicCount = 0;

    public static void MessageBoxShow(string Msg)
    {
        // The message goes both to the command line, after the GetString8 prefix, and to a dialog
        // titled with the product name.
        Commons1.ThisEditor().WriteMessage(StringTable.GetString8() + Msg);
        MessageBox.Show(Msg, MyProject.Application.Info.ProductName);
    }

    /// <summary>
    /// Removes the block's clipped-away portion by trimming its geometry to 
    /// the XClip border polyline and erasing the block reference.
    /// </summary>
    /// <param name="BlockRef">The block reference.</param>
    /// <param name="BoundPline">XClip border polyline.</param>
    /// <returns>True if the block is clipped successfully. False 
    /// otherwise.</returns>
    public static bool XClipClean(BlockReference BlockRef, Polyline BoundPline)
    {
        FENROTOR_World.License LicenseAPI = StartUp_Class_1.license;
        bool status = false;
        int iTemp = 0;

        // commands tried while unregistered
        if (!(LicenseAPI.CheckLicenseOrTrial(status, ref iTemp, false) == LicensedStr))
        {
            // When neither license nor trial is confirmed, an activation attempt is the last
            // chance; if it also does not return LicensedStr, the command stops before any
            // transaction is opened.
            if (!(LicenseAPI.EnterActivationKey(StringTable.GetString9(), 0L) == LicensedStr))
            {
                Commons1.ThisEditor().WriteMessage(StringTable.GetString10());
                return false;
            }
        }
        else
        {
            if (LicenseAPI.Licensed(false, false, true) == LicensedStr)
                UnlicCount = 0;
            else
            {
                // Runs that pass the first check without a full license are counted: the first
                // five go on, and the sixth in a row (count 6, above 5) is refused until a fully
                // licensed run resets the count.
                UnlicCount = UnlicCount + 1;
                if (UnlicCount > 5)
                {
                    Commons1.ThisEditor().WriteMessage(StringTable.GetString11());
                    return false;
                }
            }
        }

        // Disposing this transaction at the end of the using block without Commit discards the
        // trim results, so only the success path below keeps the changes.
        Teigha.DatabaseServices.Transaction transaction = Commons1.NewTrans(Commons1.ThisDatabase());
        JTBW_AutoCAD.AcadDrawing mDwg = new JTBW_AutoCAD.AcadDrawing(Commons1.ThisDatabase(), transaction);
        using (transaction)
        {
            if (IsXClipBlock(BlockRef, mDwg))
            {
                // The block may arrive opened for read by the caller's transaction; it is reopened
                // for write because it is erased later, and the last argument opens it even on a
                // locked layer.
                if (!BlockRef.IsWriteEnabled)
                    BlockRef = (BlockReference)mDwg.Transaction.GetObject(BlockRef.Id, OpenMode.ForWrite, false, true);

                try
                {
                    Extents3d BlockExtents = BlockRef.GeometricExtents;

                    // Pre-process step to store the clip polyline vertices.
                    List<Point3d> wPts = new List<Point3d>();
                    // The border vertices are copied in order; iTemp is reused here as the loop
                    // counter after its use in the license call.
                    for (iTemp = 0; iTemp <= BoundPline.NumberOfVertices - 1; iTemp = iTemp + 1)
                    {
                        wPts.Add(BoundPline.GetPoint3dAt(iTemp));
                    }

                    // TrimWindow gets only the block id and returns the trimmed curves; a null or
                    // empty result leaves the drawing unchanged, and the transaction is disposed
                    // uncommitted.
                    var ocurves = JTBW_AutoCAD.Geometry.GeoTrimWindow.TrimWindow(wPts, new ObjectId[] { BlockRef.Id }, mDwg);

                    if (ocurves != null && ocurves.Count > 0)
                    {
                        // The result curves are handed on with the clipboard flag and the block's
                        // insertion point; the block is erased afterwards unless that step has
                        // already erased it.
                        JTBW_AutoCAD.Geometry.GeoTrimWindow.TrimWindow_CollectResult(ocurves, default, mDwg, default, copyToClipboard, false, BlockRef.Position);
                        if (!BlockRef.IsErased)
                            BlockRef.Erase();

                        transaction.Commit();
                        return true;
                    }
                    else
                        return false;
                }
                catch (Exception ex)
                {
                    // Any failure while trimming is reported and falls through to false, and the
                    // uncommitted transaction is rolled back when it is disposed.
                    Commons1.ThisEditor().WriteMessage(StringTable.GetString12() + ex.Message);
                }
            }
        }
        return false;
    }

    public static bool ValidCadVersion(double maxversion)
    {
        bool result = false;
        // Only the first four characters are parsed, so a value beginning with 24.3 gives 24.3,
        // which passes a limit of 25; a missing value or one that does not parse gives false.
        var x = Application.GetSystemVariable("ACADVER");
        double d;
        if (x != null)
        {
            if (double.TryParse(x.ToString().Substring(0, 4), out d))
            {
                if (d <= maxversion)
                {
                    result = true;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// LISP function that cleans an XClipped block reference.
    /// </summary>
    /// <param name="args">List of arguments from the LISP function. The first 
    /// two must be in ObjectID format: the first ObjectID must be of the block 
    /// reference, while the second is of the clip polyline. The third is T to 
    /// copy the result to the clipboard.</param>
    /// <returns>T if the block is clipped successfully. Nil 
    /// otherwise.</returns>
    [LispFunction("l+XClipClean")]
    public static object lspXClipClean(ResultBuffer args=null)
    {
        // Releases above 25 are turned away with a dialog before any argument is read.
        if(!ValidCadVersion(25))
        {
            MessageBox.Show(StringTable.GetString14(),
                    StringTable.GetString15(), MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false; // Return Nil
        }
        
        int k = 0;
        JTBW_AutoCAD.AcadDrawing mDwg = new JTBW_AutoCAD.AcadDrawing(Commons1.ThisDatabase(), Commons1.NewTrans(null));
        BlockReference bRef = null;
        ObjectId entityId;
        Polyline pline = null;

        try
        {
            // This transaction only opens the argument objects for read; XClipClean opens and
            // commits its own transaction for the edit.
            using (var transaction = mDwg.Transaction)
            {
                foreach (var tv in args.AsArray())
                {
                    // The first id goes to bRef and the second to pline; an id of another object
                    // type makes the cast throw, which is reported and gives Nil.
                    if (k <= 1)
                    {
                        entityId = (ObjectId)tv.Value;

                        if (bRef is null)
                            bRef = (BlockReference)mDwg.Transaction.GetObject(entityId, OpenMode.ForRead);
                        else
                            pline = (Polyline)mDwg.Transaction.GetObject(entityId, OpenMode.ForRead);
                    }
                    else
                    {
                        // The third argument triggers the clean: T sets the clipboard flag and any
                        // other value clears it. With fewer than three arguments the loop ends
                        // without cleaning and returns Nil, and arguments after the third are
                        // never read.
                        copyToClipboard = tv.TypeCode == (short)LispDataType.T_atom;
                        if (XClipClean(bRef, pline))
                        {
                            // Commit the transaction
                            mDwg.Transaction.Commit();
                            return new TypedValue((int)LispDataType.T_atom);
                        }
                        else break;
                    }
                    k += 1;
                }
            }
        }
        catch (Exception ex)
        {
            Commons1.ThisEditor().WriteMessage(StringTable.GetString12() + ex.Message);
        }

        return new TypedValue((int)LispDataType.Nil);
    }

    /// <summary>
    /// LISP function that checks whether a block reference is an XClip block.
    /// </summary>
    /// <param name="args">List of arguments from the LISP function. The first 
    /// ObjectID argument is the block reference to be checked.</param>
    /// <returns>T if the block is an XClip block. Nil 
    /// otherwise.</returns>
    [LispFunction("l+IsXClipBlock")]
    public static object lspIsXClipBlock(ResultBuffer args=null)
    {
        // A null argument list is treated as empty and gives Nil; only the first ObjectId argument
        // is checked, because the loop breaks after it.
        foreach (var tv in args?.AsArray() ?? new TypedValue[0])
        {
            if (tv.TypeCode == (short)LispDataType.ObjectId)
            {
                ObjectId entityId;
                JTBW_AutoCAD.AcadDrawing mDwg = new JTBW_AutoCAD.AcadDrawing(Commons1.ThisDatabase(), Commons1.NewTrans(null));

                try
                {
                    using (var transaction = mDwg.Transaction)
                    {
                        entityId = (ObjectId)tv.Value;
                        // An id that is not a block reference makes the cast throw; the message is
                        // printed and the result is Nil.
                        if (IsXClipBlock((BlockReference)mDwg.Transaction.GetObject(entityId, OpenMode.ForRead), mDwg))
                        {
                            return new TypedValue((int)LispDataType.T_atom);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Commons1.ThisEditor().WriteMessage(StringTable.GetString12() + ex.Message);
                }
                break;
            }
        }

        return new TypedValue((int)LispDataType.Nil);
    }

    /// <summary>
    /// Checks whether the specified block is an XClip block.
    /// </summary>
    /// <param name="BlockRef">Block reference to be checked.</param>
    /// <param name="mDwg">Drawing whose transaction the input block reference lives in.</param>
    /// <returns>True if the block does not reference an external DWG and its 
    /// extension dictionary holds the XClip entry. Otherwise, false.</returns>
    public static bool IsXClipBlock(BlockReference BlockRef, JTBW_AutoCAD.AcadDrawing mDwg)
    {
        Editor oEditor = Commons1.ThisEditor();
        // Skip if the block references an external DWG (i.e. XREF)
        if (((BlockTableRecord)mDwg.Transaction.GetObject(BlockRef.BlockTableRecord, OpenMode.ForRead)).IsFromExternalReference)
        {
            // Blocks that come from an external reference are refused with a message, and their
            // extension dictionary is never examined.
            oEditor.WriteMessage(StringTable.GetString16());
            return false;
        }

        // Look up the XClip entry in the block's Extension Dictionary
        try
        {
            // A block with no extension dictionary is not an XClip block; any exception from the
            // lookups below ends in the empty catch and also gives false.
            if (BlockRef.ExtensionDictionary != ObjectId.Null)
            {
                DBDictionary extensionDictionary = (DBDictionary)mDwg.Transaction.GetObject(BlockRef.ExtensionDictionary, OpenMode.ForRead);
                DBDictionary myDictionary = (DBDictionary)mDwg.Transaction.GetObject(extensionDictionary.GetAt(StringTable.GetString17()), OpenMode.ForRead);
                foreach (var item in myDictionary)
                {
                    // Only an entry whose key equals GetString18, inside the dictionary stored
                    // under the GetString17 key, counts as the XClip entry.
                    if (item.Key == StringTable.GetString18())
                    {
                        return true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
        }

        return false;
    }
}
}
