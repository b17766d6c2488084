using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ComponentArt.Win.DataVisualization.Gauges
{
    /// <summary>
    /// The product's licence check. This project issues no licence, so the check finds none:
    /// it marks the gauge as unlicensed and lets it go on drawing.
    /// </summary>
    internal static class Licensing
    {
        private const string NoticeText = "Unlicensed";

        /// <summary>
        /// Verifies the licence of a control whose template is applied; finding none, puts an
        /// "Unlicensed" notice once over the control, in the panel at the root of its template.
        /// </summary>
        /// <param name="control">The control.</param>
        internal static void VerifyLicense(Control control)
        {
            Panel root = VisualTreeHelper.GetChildrenCount(control) > 0 ? VisualTreeHelper.GetChild(control, 0) as Panel : null;
            if (root == null || root.Children.OfType<TextBlock>().Any(notice => NoticeText.Equals(notice.Tag)))
            {
                return;
            }

            TextBlock unlicensedNotice = new TextBlock
            {
                Text = NoticeText,
                Tag = NoticeText,
                Foreground = Brushes.Red,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                IsHitTestVisible = false
            };
            Panel.SetZIndex(unlicensedNotice, int.MaxValue);
            root.Children.Add(unlicensedNotice);
        }
    }
}
