/*
 * Hosts a WPF canvas that overlays tutorial elements on screen and rebuilds that overlay from
 * plain parameter structs. Callers place a single message dialog, highlight rectangles, arrows,
 * XAML panels loaded from file and images, and can hide each one again by its uID. Every Add
 * method divides incoming positions and sizes by the caller's scale factors, reuses or replaces
 * the element with the same uID, and adds only new elements to the canvas. MoveElement then sizes
 * the canvas and the window to fit whatever the canvas holds, scaled back up. XAML panels and
 * images are found again through a name made of a prefix and the uID.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Timers;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Windows.Interop;
using Talvino.Common;
using Tutorial.Common;

namespace Tutorial.WindowsWpf
{
    /// <summary>
    /// TutorialWindow1.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class TutorialWindow1 : Window
    {
        /// <summary>
        /// InitializeComponent loads the XAML that creates the canvas field used by every method
        /// here.
        /// </summary>
        public TutorialWindow1()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The native window handle exists only once the source is initialized, so the handle
            // is taken here and passed to WinApi.HideTaskbarIcon rather than in the constructor.
            WindowInteropHelper wih = new WindowInteropHelper(this);
            WinApi.HideTaskbarIcon(wih.Handle);
        }

        // =====================================================================
        // public function
        // =====================================================================

        public struct TutorialDialogParam
        {
            /// <summary>
            /// Positions and sizes are in the caller's scaled units and are divided by dScaleX and
            /// dScaleY before use. A scale of zero gives infinite or NaN sizes.
            /// </summary>
            public double dLeft;
            public double dTop;
            public double dWidth;
            public double dHeight;
            public double dScaleX;
            public double dScaleY;
            public string strMessageText;
            public string strButton1Text;
            public string strButton1Command;
            public string strButton2Text;
            public string strButton2Command;
        }

        /// <summary>
        /// Keeps at most one dialog: the first TutorialDialog already on the canvas is updated in
        /// place, and a new one is created only when none exists.
        /// </summary>
        public void AddDialog(TutorialDialogParam td)
        {
            TutorialDialog dialog = (TutorialDialog)FindChildren<TutorialDialog>();
            bool addChild = false;
            if (dialog == null)
            {
                dialog = new TutorialDialog();
                addChild = true;
            }
            // With dLeft 300 and dScaleX 1.5, the dialog sits at canvas X 200.
            dialog.SetValue(Canvas.LeftProperty, td.dLeft / td.dScaleX);
            dialog.SetValue(Canvas.TopProperty, td.dTop / td.dScaleY);
            dialog.Width = td.dWidth / td.dScaleX;
            dialog.Height = td.dHeight / td.dScaleY;
            // The inner rect is given the same size as the dialog, so its border follows any
            // resize.
            dialog.rect.Width = dialog.Width;
            dialog.rect.Height = dialog.Height;
            dialog.textMessage.Text = td.strMessageText;
            dialog.SetButton1(td.strButton1Text, td.strButton1Command);
            dialog.SetButton2(td.strButton2Text, td.strButton2Command);
            dialog.Visibility = Visibility.Visible;

            // Only a newly created dialog is added, so repeated calls never put a second copy on
            // the canvas.
            if (addChild)
            {
                canvas.Children.Add(dialog);
            }
        }

        /// <summary>
        /// Call after elements are added or changed. It first pins the dialog buttons to the
        /// dialog's bottom edge, then measures every canvas child to size the canvas and the
        /// window.
        /// </summary>
        public void MoveElement(double dScaleX, double dScaleY)
        {
            TutorialDialog dialog = (TutorialDialog)FindChildren<TutorialDialog>();
            if (dialog != null)
            {
                // btn1와 btn2 위치 재조정
                double dTop = dialog.Height - dialog.btn1.Height - 2;
                // With a dialog height of 120 and a btn1 height of 30, both buttons get top 88,
                // which leaves 2 units below them. btn1 keeps its left position.
                dialog.btn1.SetValue(Canvas.TopProperty, dTop);
                dialog.btn2.SetValue(Canvas.TopProperty, dTop);
                double dLeft = dialog.Width - dialog.btn2.ActualWidth - 2; // 반환값이 ActualWidth가 나오지 않는 문제 임시 대응
                dialog.btn2.SetValue(Canvas.LeftProperty, dLeft);
            }

            // Canvas 크기 재조정
            const double MARGIN = 100;
            // Canvas.Left and Canvas.Top default to NaN when unset. A NaN extent fails every
            // greater-than test, so such an element does not grow the size.
            double dWidth = 0;
            double dHeight = 0;
            int numCount = canvas.Children.Count;
            for (int i = 0; i < numCount; i++)
            {
                UIElement uie = canvas.Children[i];
                if (uie == null || !(uie is FrameworkElement))
                    continue;
                FrameworkElement fe = (FrameworkElement)uie;
                // ActualWidth and ActualHeight come from the last layout pass, so a child that has
                // not yet been laid out adds only its position.
                double dLeft = (double)fe.GetValue(Canvas.LeftProperty);
                double dTop = (double)fe.GetValue(Canvas.TopProperty);
                if (fe is TutorialArrow)
                {
                    // 화살표 cavas 크기 계산시 화살표 그림에 여유가 없으면 잘리는 문제로 수정
                    TutorialArrow arrow = (TutorialArrow)uie;
                    // An arrow's extent comes from its geometry bounds (top plus height, left plus
                    // width) offset by its canvas position, not from its ActualHeight or
                    // ActualWidth.
                    double dExtent = arrow.arrow.Data.Bounds.Height + arrow.arrow.Data.Bounds.Top + dTop;
                    if (dExtent > dHeight)
                    {
                        dHeight = dExtent;
                    }
                    dExtent = arrow.arrow.Data.Bounds.Width + arrow.arrow.Data.Bounds.Left + dLeft;
                    if (dExtent > dWidth)
                    {
                        dWidth = dExtent;
                    }
                }
                else
                {
                    double dExtent = fe.ActualHeight + dTop;
                    if (dExtent > dHeight)
                    {
                        dHeight = dExtent;
                    }
                    dExtent = fe.ActualWidth + dLeft;
                    if (dExtent > dWidth)
                    {
                        dWidth = dExtent;
                    }
                }
            }
            // The margin is added in canvas units and then multiplied by the scale. A widest
            // extent of 400 at dScaleX 1.5 gives (400 + 100) × 1.5 = 750.
            dWidth += MARGIN;
            dHeight += MARGIN;
            dWidth *= dScaleX;
            dHeight *= dScaleY;
            // The canvas and the window both get the same scaled size, so the window always
            // matches the measured content plus the margin.
            canvas.Height = dHeight;
            canvas.Width = dWidth;

            // Window 크기도 재조정
            this.Height = dHeight;
            this.Width = dWidth;
        }

        /// <summary>
        /// Removes every TutorialDialog from the canvas. HideTutorialDialog only hides them.
        /// </summary>
        public void RemoveDialog()
        {
            DeleteChildren<TutorialDialog>();
        }

        public struct TutorialRectParam
        {
            /// <summary>
            /// As with the other parameter structs, the coordinates are divided by dScaleX and
            /// dScaleY. uID identifies the rectangle for later AddRect or HideRect calls.
            /// </summary>
            public double dLeft;
            public double dTop;
            public double dWidth;
            public double dHeight;
            public uint uID;
            public double dScaleX;
            public double dScaleY;
        }

        /// <summary>
        /// The first TutorialRect with a matching uID is moved and resized in place. A new one is
        /// created only when no rectangle has that uID, so each uID maps to one rectangle.
        /// </summary>
        public void AddRect(TutorialRectParam tr)
        {
            TutorialRect tutorialRect = FindChildrenRect(tr.uID);
            bool addChild = false;
            if (tutorialRect == null)
            {
                tutorialRect = new TutorialRect();
                // uID is set only at creation, since FindChildrenRect matches on it for later
                // updates.
                tutorialRect.uID = tr.uID;
                addChild = true;
            }
            tutorialRect.SetValue(Canvas.LeftProperty, tr.dLeft / tr.dScaleX);
            tutorialRect.SetValue(Canvas.TopProperty, tr.dTop / tr.dScaleY);
            tutorialRect.Width = tr.dWidth / tr.dScaleX;
            tutorialRect.Height = tr.dHeight / tr.dScaleY;
            // The inner rect gets the same divided size as the control, so the highlighted area
            // fills it.
            tutorialRect.rect.Width = tr.dWidth / tr.dScaleX;
            tutorialRect.rect.Height = tr.dHeight / tr.dScaleY;
            // Making it visible again lets AddRect undo an earlier HideRect for the same uID.
            tutorialRect.Visibility = Visibility.Visible;
            if (addChild)
            {
                canvas.Children.Add(tutorialRect);
            }
        }

        public struct TutorialCommonParam
        {
            /// <summary>
            /// Carries only the uID, which the Hide methods use to find their element.
            /// </summary>
            public uint uID;
        }

        /// <summary>
        /// Hides the rectangle and keeps it on the canvas, so a later AddRect with the same uID
        /// reuses it. An unknown uID does nothing.
        /// </summary>
        public void HideRect(TutorialCommonParam trh)
        {
            TutorialRect tutorialRect = FindChildrenRect(trh.uID);
            if (tutorialRect != null)
            {
                tutorialRect.Visibility = Visibility.Hidden;
            }
        }

        public struct TutorialArrowParam
        {
            /// <summary>
            /// Start and end are in scaled units. Every length and width is divided by dScaleX, and
            /// the start offset is divided by dScaleX for X and dScaleY for Y.
            /// </summary>
            public double dStartX;
            public double dStartY;
            public double dEndX;
            public double dEndY;
            public double dLineWidth;
            public double dArrowWidth;
            public double dArrowLength;
            /// <summary>
            /// A head is drawn only when the value is exactly 1. Any other value gives a flat end.
            /// </summary>
            public int bStartArrow;
            public int bEndArrow;
            /// <summary>
            /// dDent is a percentage of the arrow length. It moves the point where the shaft meets
            /// the head further along the shaft.
            /// </summary>
            public double dDent;
            public uint uID;
            public double dScaleX;
            public double dScaleY;
        }

        /// <summary>
        /// Builds the arrow as a single polygon. The outline is laid out relative to a start at the
        /// origin and the end turned by the negative of the line's angle, then each point is turned
        /// back by that angle and shifted to the start position. An existing arrow with the same
        /// uID is updated in place.
        /// </summary>
        public void AddArrow(TutorialArrowParam ta)
        {
            TutorialArrow tutorialArrow = FindChildrenArrow(ta.uID);
            bool addChild = false;
            if (tutorialArrow == null)
            {
                tutorialArrow = new TutorialArrow();
                tutorialArrow.uID = ta.uID;
                addChild = true;
            }
            ArrayList alPoints = new ArrayList();
            Point pt1 = new Point(0, 0);
            // pt2 is the end relative to the start, so the start is always the local origin pt1.
            Point pt2 = new Point((ta.dEndX - ta.dStartX) / ta.dScaleX, (ta.dEndY - ta.dStartY) / ta.dScaleY);
            double dAngle = global::Tutorial.Common.Geometry.GetAngleDeg(new Vector(pt2.X, pt2.Y));
            if (dAngle != 0)
            {
                global::Tutorial.Common.Geometry.Rot(ref pt2, -dAngle);
            }
            alPoints.Add(pt1);
            // The outline runs from the start tip along the upper side to the end tip, then back
            // along the lower side. With ArrowLength 20, ArrowWidth 16, LineWidth 4 and scale 1,
            // the start head adds (20, 8) and then (20, 2).
            if (ta.bStartArrow == 1)
            {
                Point pt3 = new Point(pt1.X + ta.dArrowLength / ta.dScaleX, pt1.Y + (ta.dArrowWidth / ta.dScaleX / 2));
                alPoints.Add(pt3);
                if (ta.dDent == 0)
                {
                    Point pt4 = new Point(pt3.X, pt1.Y + (ta.dLineWidth / ta.dScaleX / 2));
                    alPoints.Add(pt4);
                }
                else
                {
                    // With dDent 50 and ArrowLength 20, the shaft joins the head at X = 20 + 20 ×
                    // 50 / 100 = 30 instead of 20.
                    Point pt4 = new Point(pt1.X + ta.dArrowLength / ta.dScaleX + ta.dArrowLength / ta.dScaleX * ta.dDent / 100, pt1.Y + (ta.dLineWidth / ta.dScaleX / 2));
                    alPoints.Add(pt4);
                }
            }
            else
            {
                // Without a start head, the shaft begins with a flat edge at X 0, half the line
                // width above the origin.
                Point pt3 = new Point(pt1.X, pt1.Y + (ta.dLineWidth / ta.dScaleX / 2));
                alPoints.Add(pt3);
            }
            if (ta.bEndArrow == 1)
            {
                if (ta.dDent == 0)
                {
                    // With pt2 at (100, 0), ArrowLength 20, ArrowWidth 16 and LineWidth 4, the end
                    // head adds (80, 2), (80, 8), the tip (100, 0), (80, -8) and (80, -2).
                    Point pt5 = new Point(pt2.X - (ta.dArrowLength / ta.dScaleX), pt2.Y + (ta.dLineWidth / ta.dScaleX / 2));
                    alPoints.Add(pt5);
                    Point pt6 = new Point(pt5.X, pt2.Y + (ta.dArrowWidth / ta.dScaleX / 2));
                    alPoints.Add(pt6);
                    alPoints.Add(pt2);
                    Point pt7 = new Point(pt5.X, pt2.Y - (ta.dArrowWidth / ta.dScaleX / 2));
                    alPoints.Add(pt7);
                    Point pt8 = new Point(pt5.X, pt2.Y - (ta.dLineWidth / ta.dScaleX / 2));
                    alPoints.Add(pt8);
                }
                else
                {
                    // With a dent, the shaft corners pt5 and pt8 move back from the head base by
                    // the dent percentage, while the barbs pt6 and pt7 stay at one arrow length
                    // from the tip.
                    Point pt5 = new Point(pt2.X - (ta.dArrowLength / ta.dScaleX) - ta.dArrowLength / ta.dScaleX * ta.dDent / 100, pt2.Y + (ta.dLineWidth / ta.dScaleX / 2));
                    alPoints.Add(pt5);
                    Point pt6 = new Point(pt2.X - (ta.dArrowLength / ta.dScaleX), pt2.Y + (ta.dArrowWidth / ta.dScaleX / 2));
                    alPoints.Add(pt6);
                    alPoints.Add(pt2);
                    Point pt7 = new Point(pt6.X, pt2.Y - (ta.dArrowWidth / ta.dScaleX / 2));
                    alPoints.Add(pt7);
                    Point pt8 = new Point(pt5.X, pt2.Y - (ta.dLineWidth / ta.dScaleX / 2));
                    alPoints.Add(pt8);
                }
            }
            else
            {
                // A flat end adds only the two shaft corners at pt2, half the line width on each
                // side.
                Point pt5 = new Point(pt2.X, pt2.Y + (ta.dLineWidth / ta.dScaleX / 2));
                alPoints.Add(pt5);
                Point pt6 = new Point(pt2.X, pt2.Y - (ta.dLineWidth / ta.dScaleX / 2));
                alPoints.Add(pt6);
            }
            // These points mirror the upper-side start-head points below the axis, so the outline
            // comes back toward pt1.
            if (ta.bStartArrow == 1)
            {
                if (ta.dDent == 0)
                {
                    Point pt5 = new Point(pt1.X + (ta.dArrowLength / ta.dScaleX), pt1.Y - (ta.dLineWidth / ta.dScaleX / 2));
                    alPoints.Add(pt5);
                    Point pt6 = new Point(pt5.X, pt1.Y - (ta.dArrowWidth / ta.dScaleX / 2));
                    alPoints.Add(pt6);
                }
                else
                {
                    Point pt5 = new Point(pt1.X + (ta.dArrowLength / ta.dScaleX) + ta.dArrowLength / ta.dScaleX * ta.dDent / 100, pt1.Y - (ta.dLineWidth / ta.dScaleX / 2));
                    alPoints.Add(pt5);
                    Point pt6 = new Point(pt1.X + ta.dArrowLength / ta.dScaleX, pt1.Y - (ta.dArrowWidth / ta.dScaleX / 2));
                    alPoints.Add(pt6);
                }
            }
            else
            {
                // With no start head, one lower shaft corner closes the outline back near the
                // origin.
                Point pt5 = new Point(pt1.X, pt1.Y - (ta.dLineWidth / ta.dScaleX / 2));
                alPoints.Add(pt5);
            }
            // All points go into one PathFigure: the first point becomes StartPoint and each later
            // point adds a LineSegment.
            PathGeometry pathGeometry = new PathGeometry();
            PathFigure pathFigure = new PathFigure();
            bool start = true;
            // The smallest X and Y are tracked over the final, turned and shifted points, so they
            // are the top-left of the arrow's bounds in canvas units.
            double dMinX = 0;
            double dMinY = 0;
            foreach (Point pt in alPoints)
            {
                Point pt9 = pt;
                if (dAngle != 0)
                {
                    global::Tutorial.Common.Geometry.Rot(ref pt9, dAngle);
                }
                // The start offset is divided by dScaleX for X and dScaleY for Y, which puts the
                // points in the same units as the other canvas elements.
                pt9.X += ta.dStartX / ta.dScaleX;
                pt9.Y += ta.dStartY / ta.dScaleY;
                if (start)
                {
                    pathFigure.StartPoint = pt9;
                    start = false;
                    dMinX = pt9.X;
                    dMinY = pt9.Y;
                }
                else
                {
                    pathFigure.Segments.Add(new LineSegment { Point = pt9 });
                    if (pt9.X < dMinX)
                    {
                        dMinX = pt9.X;
                    }
                    if (pt9.Y < dMinY)
                    {
                        dMinY = pt9.Y;
                    }
                }
            }
            pathGeometry.Figures.Add(pathFigure);
            tutorialArrow.arrow.Data = pathGeometry;
            // dMinX and dMinY are already in canvas units; the path is drawn from its own bounds
            // (Stretch="Fill"), so the control's offset puts the arrow where its points say.
            tutorialArrow.SetValue(Canvas.LeftProperty, dMinX);
            tutorialArrow.SetValue(Canvas.TopProperty, dMinY);
            tutorialArrow.Visibility = Visibility.Visible;
            if (addChild)
            {
                canvas.Children.Add(tutorialArrow);
            }
        }

        /// <summary>
        /// Hides the arrow and keeps it on the canvas, so AddArrow with the same uID reuses it. An
        /// unknown uID does nothing.
        /// </summary>
        public void HideArrow(TutorialCommonParam tah)
        {
            TutorialArrow tutorialArrow = FindChildrenArrow(tah.uID);
            if (tutorialArrow != null)
            {
                tutorialArrow.Visibility = Visibility.Hidden;
            }
        }

        public struct TutorialWpfParam
        {
            /// <summary>
            /// strFilePath names a XAML file whose root becomes the panel. The position is divided
            /// by the scale factors.
            /// </summary>
            public double dLeft;
            public double dTop;
            public string strFilePath;
            public uint uID;
            public double dScaleX;
            public double dScaleY;
        }

        /// <summary>
        /// Replaces any panel with the same uID with a newly loaded one. It also wires every
        /// hyperlink on the canvas to open its link in the shell.
        /// </summary>
        public void AddWpf(TutorialWpfParam tw)
        {
            try
            {
                // Removing first keeps one panel per uID, because a reload always adds a new
                // element.
                RemoveChildrenWpf(tw.uID);
                using FileStream fs = File.Open(tw.strFilePath, FileMode.Open);
                // The cast requires the file's root to be a FrameworkElement; any other root, a
                // missing file or a bad parse lands in the catch, which shows the error, and
                // nothing is added.
                FrameworkElement tutorialWpf = (FrameworkElement)XamlReader.Load(fs);
                // If Load throws, the using declaration still closes the stream.
                fs.Close();
                // The name is how FindChildrenWpf and RemoveChildrenWpf find this panel again:
                // "TutorialWpf" followed by the decimal uID, for example "TutorialWpf7".
                tutorialWpf.Name = "TutorialWpf" + tw.uID.ToString();
                tutorialWpf.SetValue(Canvas.LeftProperty, tw.dLeft / tw.dScaleX);
                tutorialWpf.SetValue(Canvas.TopProperty, tw.dTop / tw.dScaleY);
                canvas.Children.Add(tutorialWpf);
                // This walks the whole canvas, so the handler is removed before it is added to keep
                // one per link, also in panels added earlier.
                foreach (Hyperlink hlink in FindChildren<Hyperlink>(canvas, true))
                {
                    hlink.RequestNavigate -= HyperlinkRequestNavigate;
                    hlink.RequestNavigate += HyperlinkRequestNavigate;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\nTutorialWindow1.AddWpf");
            }
        }

        /// <summary>
        /// Looks the panel up by uID through FindChildrenWpf and hides it when one is found. An
        /// unknown uID does nothing.
        /// </summary>
        public void HideWpf(TutorialCommonParam twh)
        {
            FrameworkElement frameworkElement = FindChildrenWpf(twh.uID);
            if (frameworkElement != null)
            {
                frameworkElement.Visibility = Visibility.Hidden;
            }
        }

        public struct TutorialImageParam
        {
            /// <summary>
            /// Width and height are divided by the scale factors to give the displayed image size.
            /// </summary>
            public double dLeft;
            public double dTop;
            public double dWidth;
            public double dHeight;
            public string strFilePath;
            public uint uID;
            public double dScaleX;
            public double dScaleY;
        }

        /// <summary>
        /// Replaces any image with the same uID with a newly loaded one. Load errors are shown in a
        /// message box and nothing is added.
        /// </summary>
        public void AddImage(TutorialImageParam ti)
        {
            try
            {
                // Removing first keeps one image per uID.
                RemoveChildrenImage(ti.uID);
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // RelativeOrAbsolute lets a plain file path or a relative uri through; EndInit
                // loads the bitmap, and a failure there shows the error and leaves no image added.
                bitmap.UriSource = new Uri(ti.strFilePath, UriKind.RelativeOrAbsolute);
                bitmap.EndInit();

                Image im = new Image();
                im.Source = bitmap;
                // The image is found again by the name "TutorialImage" followed by the decimal
                // uID.
                im.Name = "TutorialImage" + ti.uID.ToString();
                im.SetValue(Canvas.LeftProperty, ti.dLeft / ti.dScaleX);
                im.SetValue(Canvas.TopProperty, ti.dTop / ti.dScaleY);
                im.Width = ti.dWidth / ti.dScaleX;
                im.Height = ti.dHeight / ti.dScaleY;

                canvas.Children.Add(im);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\nTutorialWindow1.AddImage");
            }
        }

        /// <summary>
        /// Looks the image up by uID through FindChildrenImage and hides it when one is found. An
        /// unknown uID does nothing.
        /// </summary>
        public void HideImage(TutorialCommonParam tih)
        {
            FrameworkElement frameworkElement = FindChildrenImage(tih.uID);
            if (frameworkElement != null)
            {
                frameworkElement.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Handles links in loaded XAML panels. It is attached for each Hyperlink in AddWpf.
        /// </summary>
        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute makes the shell open the absolute URI with the default handler, such
            // as a browser for web links.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // Marking the event handled stops WPF from also trying to navigate the hyperlink
            // itself.
            e.Handled = true;
        }

        // =====================================================================
        // private function
        // =====================================================================

        public IEnumerable<T> FindChildren<T>(DependencyObject depObj, bool descendant = true) where T : class
        {
            // Lazily walks the visual tree under depObj and yields each element of type T. Only
            // the next element is found each time the caller asks for one.
            int childCount = VisualTreeHelper.GetChildrenCount(depObj);
            for (var i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                if (child != null)
                {
                    if (child is T)
                    {
                        yield return child as T;
                    }

                    // Inlines such as Hyperlink are not visual children, so a TextBlock's inlines
                    // are checked directly. Only its top-level inlines are checked, so an inline
                    // nested inside a Span is not reached.
                    if (child is TextBlock)
                    {
                        InlineCollection inlines = ((TextBlock)child).Inlines;
                        foreach (var inline in inlines)
                        {
                            if (inline is T)
                                yield return inline as T;
                        }
                    }

                    // With descendant false, only direct visual children and their inlines are
                    // searched. With true, the walk recurses, so an element of type T that has
                    // children yields itself and then its matching descendants.
                    if (descendant && (VisualTreeHelper.GetChildrenCount(child) > 0))

                    {
                        foreach (var grandchild in FindChildren<T>(child, descendant))
                        {
                            yield return grandchild;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Removes every direct canvas child of type T.
        /// </summary>
        public void DeleteChildren<T>() where T : class
        {
            int numCount = canvas.Children.Count;
            // The loop runs backwards, so each RemoveAt shifts only indices that have already been
            // checked. A forward loop would skip the element after each removal and then read past
            // the end.
            for (int i = numCount - 1; i >= 0; i--)
            {
                UIElement uie = canvas.Children[i];
                if (uie == null || !(uie is T))
                    continue;
                canvas.Children.RemoveAt(i);
            }
        }

        /// <summary>
        /// Returns the first direct canvas child of type T, or null. It does not search deeper.
        /// </summary>
        private UIElement FindChildren<T>() where T : class
        {
            int numCount = canvas.Children.Count;
            for (int i = 0; i < numCount; i++)
            {
                UIElement uie = canvas.Children[i];
                if (uie == null || !(uie is T))
                    continue;
                return uie;
            }
            return null;
        }

        /// <summary>
        /// Linear search of the direct canvas children that returns the first TutorialRect with the
        /// given uID, or null.
        /// </summary>
        private TutorialRect FindChildrenRect(uint uID)
        {
            int numCount = canvas.Children.Count;
            for (int i = 0; i < numCount; i++)
            {
                UIElement uie = canvas.Children[i];
                if (uie == null || !(uie is TutorialRect))
                    continue;
                TutorialRect tr = (TutorialRect)uie;
                if (tr.uID == uID)
                {
                    return tr;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search of the direct canvas children that returns the first TutorialArrow with
        /// the given uID, or null.
        /// </summary>
        private TutorialArrow FindChildrenArrow(uint uID)
        {
            int numCount = canvas.Children.Count;
            for (int i = 0; i < numCount; i++)
            {
                UIElement uie = canvas.Children[i];
                if (uie == null || !(uie is TutorialArrow))
                    continue;
                TutorialArrow ta = (TutorialArrow)uie;
                if (ta.uID == uID)
                {
                    return ta;
                }
            }
            return null;
        }
        /// <summary>
        /// Matches XAML panels by name, not by type, since a loaded panel's root can be any
        /// FrameworkElement.
        /// </summary>
        private FrameworkElement FindChildrenWpf(uint uID)
        {
            int numCount = canvas.Children.Count;
            for (int i = 0; i < numCount; i++)
            {
                UIElement uie = canvas.Children[i];
                if (uie == null || !(uie is FrameworkElement))
                    continue;
                FrameworkElement fe = (FrameworkElement)uie;
                if (!fe.Name.StartsWith("TutorialWpf"))
                {
                    continue;
                }
                // 11 is the length of "TutorialWpf", so the rest of the name is read as the uID. A
                // name with that prefix but no number after it makes Parse throw.
                uint id = UInt32.Parse(fe.Name.Substring(11));
                if (uID == id)
                {
                    canvas.Children.RemoveAt(i);
                    return fe;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the first direct child named "TutorialWpf" plus this uID. A missing uID does
        /// nothing.
        /// </summary>
        private void RemoveChildrenWpf(uint uID)
        {
            int numCount = canvas.Children.Count;
            for (int i = 0; i < numCount; i++)
            {
                UIElement uie = canvas.Children[i];
                if (uie == null || !(uie is FrameworkElement))
                    continue;
                FrameworkElement fe = (FrameworkElement)uie;
                if (!fe.Name.StartsWith("TutorialWpf"))
                {
                    continue;
                }
                // The same prefix and parse as FindChildrenWpf, so both agree on which element a
                // uID names.
                uint id = UInt32.Parse(fe.Name.Substring(11));
                if (uID == id)
                {
                    canvas.Children.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Matches images by the "TutorialImage" name prefix that AddImage sets.
        /// </summary>
        private FrameworkElement FindChildrenImage(uint uID)
        {
            int numCount = canvas.Children.Count;
            for (int i = 0; i < numCount; i++)
            {
                UIElement uie = canvas.Children[i];
                if (uie == null || !(uie is FrameworkElement))
                    continue;
                FrameworkElement fe = (FrameworkElement)uie;
                if (!fe.Name.StartsWith("TutorialImage"))
                {
                    continue;
                }
                // 13 is the length of "TutorialImage", so the rest of the name is read as the uID.
                uint id = UInt32.Parse(fe.Name.Substring(13));
                if (uID == id)
                {
                    canvas.Children.RemoveAt(i);
                    return fe;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the first direct child named "TutorialImage" plus this uID. A missing uID does
        /// nothing.
        /// </summary>
        private void RemoveChildrenImage(uint uID)
        {
            int numCount = canvas.Children.Count;
            for (int i = 0; i < numCount; i++)
            {
                UIElement uie = canvas.Children[i];
                if (uie == null || !(uie is FrameworkElement))
                    continue;
                FrameworkElement fe = (FrameworkElement)uie;
                if (!fe.Name.StartsWith("TutorialImage"))
                {
                    continue;
                }
                uint id = UInt32.Parse(fe.Name.Substring(13));
                if (uID == id)
                {
                    canvas.Children.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Hides every TutorialDialog and keeps it on the canvas, so the next AddDialog reuses it
        /// and makes it visible again.
        /// </summary>
        public void HideTutorialDialog()
        {
            int numCount = canvas.Children.Count;
            for (int i = 0; i < numCount; i++)
            {
                UIElement uie = canvas.Children[i];
                if (uie == null || !(uie is TutorialDialog))
                    continue;
                TutorialDialog td = (TutorialDialog)uie;
                td.Visibility = Visibility.Hidden;
            }
        }
    }
}
