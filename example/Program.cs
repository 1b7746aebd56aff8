// Does BricsCAD's part and no more: opens a drawing, loads the plug-in as NETLOAD does, and calls its LISP
// functions as a user's LISP would, printing each answer.
using System;

static class Program
{
    static void Main()
    {
        var drawing = Host.OpenDrawing();
        Host.Load();
        Console.WriteLine("\n(l+IsXClipBlock xclipped-block) => " + Host.Call("l+IsXClipBlock", drawing.Clipped));
        Console.WriteLine("\n(l+IsXClipBlock plain-block) => " + Host.Call("l+IsXClipBlock", drawing.Plain));
        Console.WriteLine("\n(l+IsXClipBlock xref-block) => " + Host.Call("l+IsXClipBlock", drawing.Xref));
        Console.WriteLine("\n(l+XClipClean xclipped-block clip-pline T) => " + Host.Call("l+XClipClean", drawing.Clipped, drawing.Clip, true));
        Console.WriteLine("XClipped block still in model space: " + Host.ModelSpace().Exists(e => e.Id == drawing.Clipped));
    }
}
