// Stand-in for the FontAwesome.WPF package (not served here): only what this project's XAML uses,
// ImageAwesome with Icon and Spin, drawing a plain spinner that turns while Spin is true.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    /// <summary>
    /// This stub has only None and Spinner; the FontAwesome.WPF enum has one value for each icon.
    /// </summary>
    public enum FontAwesomeIcon
    {
        None,
        Spinner
    }

    public class ImageAwesome : FrameworkElement
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon", typeof(FontAwesomeIcon), typeof(ImageAwesome),
            new FrameworkPropertyMetadata(FontAwesomeIcon.None, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SpinProperty = DependencyProperty.Register(
            "Spin", typeof(bool), typeof(ImageAwesome),
            new PropertyMetadata(false, (d, e) => ((ImageAwesome)d).UpdateSpin()));

        public FontAwesomeIcon Icon
        {
            get { return (FontAwesomeIcon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public bool Spin
        {
            get { return (bool)GetValue(SpinProperty); }
            set { SetValue(SpinProperty, value); }
        }

        public ImageAwesome()
        {
            RenderTransformOrigin = new Point(0.5, 0.5);
            RenderTransform = new RotateTransform();
        }

        private void UpdateSpin()
        {
            DoubleAnimation turn = Spin ? new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever } : null;
            RenderTransform.BeginAnimation(RotateTransform.AngleProperty, turn);
        }

        /// <summary>
        /// This stub draws eight black dots for Spinner and nothing for any other value;
        /// FontAwesome.WPF draws the icon's glyph from its font.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            if (Icon != FontAwesomeIcon.Spinner)
                return;
            double r = Math.Min(ActualWidth, ActualHeight) / 2;
            // Eight dots round the centre, fading one after another.
            for (int i = 0; i < 8; i++)
            {
                double angle = i * Math.PI / 4;
                Point dot = new Point(ActualWidth / 2 + Math.Sin(angle) * r * 0.75, ActualHeight / 2 - Math.Cos(angle) * r * 0.75);
                dc.PushOpacity(1.0 - i / 9.0);
                dc.DrawEllipse(Brushes.Black, null, dot, r * 0.2, r * 0.2);
                dc.Pop();
            }
        }
    }
}
