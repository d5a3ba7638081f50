/*
 * Turns a WPF element into a paged FixedDocument for printing and shows such a document in a modal
 * preview window. GetFixedDocument lays the element out at its natural size, then cuts it into
 * vertical strips as tall as the printer's imageable area, painting each strip onto its own page
 * through a VisualBrush. VisualContainer is a bare element that renders whatever Visuals are added
 * to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace BelraRix.StoreAssistant.UI.View
{
    public static class PrintHelper
    {
        public static FixedDocument GetFixedDocument(FrameworkElement toPrint, PrintDialog printDialog, int left, int top)
        {
            // set up for FixedDocument
            var pc = printDialog.PrintQueue.GetPrintCapabilities(printDialog.PrintTicket);
            var ps = new Size(printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
            var ms = new Size(pc.PageImageableArea.ExtentWidth, pc.PageImageableArea.ExtentHeight);
            var fd = new FixedDocument();

            // prepare element
            toPrint.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            toPrint.Arrange(new Rect(new Point(left, top), toPrint.DesiredSize));
            var s = toPrint.DesiredSize;

            // Each pass makes one page. A 2500-unit-tall element with a 1000-unit imageable height
            // gives y = 0, 1000 and 2000, so three pages; zero height gives an empty document.
            for (var y = 0d; y < s.Height; y += ms.Height)
            {
                // VisualBrush to render portions of UIElement
                var vb = new VisualBrush(toPrint);
                // No stretching and top-left alignment keep each strip at print scale instead of
                // scaling it to the canvas.
                vb.Stretch = Stretch.None;
                vb.AlignmentX = AlignmentX.Left;
                vb.AlignmentY = AlignmentY.Top;
                vb.ViewboxUnits = BrushMappingMode.Absolute;
                vb.TileMode = TileMode.None;
                vb.Viewbox = new Rect(0, y, ms.Width, ms.Height);

                // page
                var pageContent = new PageContent();
                var page = new FixedPage();
                ((System.Windows.Markup.IAddChild)pageContent).AddChild(page);
                fd.Pages.Add(pageContent);

                // sized to printer's PrintableArea
                page.Width = ps.Width;
                page.Height = ps.Height;

                // sized to printer's ImageableArea
                var canvas = new Canvas();
                // Offsetting by the imageable origin keeps the strip inside the printer's margins
                // on a page sized to the printable area.
                FixedPage.SetLeft(canvas, pc.PageImageableArea.OriginWidth);
                FixedPage.SetTop(canvas, pc.PageImageableArea.OriginHeight);
                canvas.Width = ms.Width;
                canvas.Height = ms.Height;
                canvas.Background = vb;
                page.Children.Add(canvas);
            }

            return fd;
        }

        public static void ShowPrintPreview(FixedDocument fixedDoc)
        {
            var win = new Window();
            var dv = new System.Windows.Controls.DocumentViewer();
            dv.Document = fixedDoc;
            win.Content = dv;

            win.ShowDialog();
        }
    }
    
    public class VisualContainer : FrameworkElement
    {
        readonly VisualCollection children;

        /// <summary>
        /// Passing this as parent makes added visuals its visual children; the two overrides below
        /// let WPF enumerate and render them.
        /// </summary>
        public VisualContainer()
        {
            children = new VisualCollection(this);
        }

        public void AddVisual(Visual v)
        {
            children.Add(v);
        }

        protected override Visual GetVisualChild(int index)
        {
            return this.children[index];
        }

        protected override int VisualChildrenCount
        {
            get { return this.children.Count; }
        }
    }
}
