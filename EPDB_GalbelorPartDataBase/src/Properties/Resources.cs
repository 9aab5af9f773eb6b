/*
 * Gives the forms their images by name, such as ViewCase behind the case picture of PNStockView
 * and SearchPNinPCBA. Every property reads Blank, so each access returns a new bitmap rather than
 * a shared one.
 */
using System.Drawing;

namespace EPDB_GalbelorPartDataBase.Properties
{
    /// <summary>
    /// The button icons: each is a blank 16x16 image.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Nothing is cached: each read builds a new 16x16 Bitmap, so two reads of the same icon
        /// give two distinct objects.
        /// </summary>
        private static Bitmap Blank { get { return new Bitmap(16, 16); } }

        /// <summary>
        /// All of these getters go through Blank, so every icon shows the same image and they
        /// differ only by name. Giving one icon its own image means changing only its own getter.
        /// </summary>
        internal static Bitmap Add { get { return Blank; } }
        internal static Bitmap Allegro { get { return Blank; } }
        internal static Bitmap Capture { get { return Blank; } }
        internal static Bitmap Check { get { return Blank; } }
        internal static Bitmap CheckSM902 { get { return Blank; } }
        internal static Bitmap Clipboard { get { return Blank; } }
        internal static Bitmap Copy { get { return Blank; } }
        internal static Bitmap Delete { get { return Blank; } }
        internal static Bitmap DeleteBOM { get { return Blank; } }
        internal static Bitmap DNadd { get { return Blank; } }
        internal static Bitmap DNEdit { get { return Blank; } }
        internal static Bitmap DNremove { get { return Blank; } }
        internal static Bitmap DNsend { get { return Blank; } }
        internal static Bitmap DragHand { get { return Blank; } }
        internal static Bitmap DriveSM902 { get { return Blank; } }
        internal static Bitmap EditDoc { get { return Blank; } }
        internal static Bitmap Export { get { return Blank; } }
        internal static Bitmap ExportSM902 { get { return Blank; } }
        internal static Bitmap Find { get { return Blank; } }
        internal static Bitmap Folder { get { return Blank; } }
        internal static Bitmap Import { get { return Blank; } }
        internal static Bitmap Manufacturing { get { return Blank; } }
        internal static Bitmap New { get { return Blank; } }
        internal static Bitmap padlock { get { return Blank; } }
        internal static Bitmap Pdf { get { return Blank; } }
        internal static Bitmap Plug { get { return Blank; } }
        internal static Bitmap PlugAdd { get { return Blank; } }
        internal static Bitmap PlugRemove { get { return Blank; } }
        internal static Bitmap Print { get { return Blank; } }
        internal static Bitmap Refresh { get { return Blank; } }
        internal static Bitmap Remove { get { return Blank; } }
        internal static Bitmap Return { get { return Blank; } }
        internal static Bitmap safe { get { return Blank; } }
        internal static Bitmap SetReset { get { return Blank; } }
        internal static Bitmap Stock { get { return Blank; } }
        internal static Bitmap ViewBOM { get { return Blank; } }
        internal static Bitmap ViewCase { get { return Blank; } }
        internal static Bitmap ViewCondensed { get { return Blank; } }
        internal static Bitmap ViewDoc { get { return Blank; } }
        internal static Bitmap ViewMPN { get { return Blank; } }
    }
}
