// Stand-in for the pendant's application framework: the pendant's standard fonts (sizes in pixels, b = bold).
using System.Drawing;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public static class TpsFont
    {
        private static readonly Font _captionFont = Make(14, FontStyle.Bold);
        private static readonly Font _font10b = Make(10, FontStyle.Bold);
        private static readonly Font _font11 = Make(11, FontStyle.Regular);
        private static readonly Font _font11b = Make(11, FontStyle.Bold);
        private static readonly Font _font12b = Make(12, FontStyle.Bold);
        private static readonly Font _font13 = Make(13, FontStyle.Regular);
        private static readonly Font _font13b = Make(13, FontStyle.Bold);
        private static readonly Font _font14 = Make(14, FontStyle.Regular);
        private static readonly Font _font14b = Make(14, FontStyle.Bold);
        private static readonly Font _font15 = Make(15, FontStyle.Regular);
        private static readonly Font _font15b = Make(15, FontStyle.Bold);
        private static readonly Font _font20b = Make(20, FontStyle.Bold);

        public static Font CaptionFont { get { return _captionFont; } }
        public static Font Font10b { get { return _font10b; } }
        public static Font Font11 { get { return _font11; } }
        public static Font Font11b { get { return _font11b; } }
        public static Font Font12b { get { return _font12b; } }
        public static Font Font13 { get { return _font13; } }
        public static Font Font13b { get { return _font13b; } }
        public static Font Font14 { get { return _font14; } }
        public static Font Font14b { get { return _font14b; } }
        public static Font Font15 { get { return _font15; } }
        public static Font Font15b { get { return _font15b; } }
        public static Font Font20b { get { return _font20b; } }

        private static Font Make(float pixels, FontStyle style)
        {
            return new Font(FontFamily.GenericSansSerif, pixels, style, GraphicsUnit.Pixel);
        }
    }
}
