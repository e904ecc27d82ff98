// Stand-in for DotNetProjects.SVGImage (not served): a plain stand-in for its SVG renderer. SVGImage
// draws the Drawing it is given; SVGRender.LoadDrawing renders nothing and gives an empty drawing.
using System.Windows.Controls;
using System.Windows.Media;

namespace SVGImage.SVG
{
    public class SVGImage : Control
    {
        private Drawing drawing;

        public Drawing ImageSource
        {
            get { return drawing; }
            set { drawing = value; InvalidateVisual(); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (drawing != null)
                dc.DrawDrawing(drawing);
        }
    }

    public class SVGRender
    {
        public DrawingGroup LoadDrawing(string sFile)
        {
            return new DrawingGroup();
        }
    }
}
