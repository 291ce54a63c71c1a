/*
 * Draws Items dots evenly round a circle and spins the whole control about its centre, so OnRender
 * only paints a still frame and the motion comes from the RotateTransform. The rotation starts on
 * Loaded as an endless 0-to-360 animation lasting Speed. Speed is read only then, so a later
 * change takes effect at the next Loaded. Items is registered with AffectsRender, so changing it
 * repaints.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PriroNia.Forms.Controls
{
    /// <summary>
    /// An indeterminate progress ring: Items dots in Foreground on a circle that goes round once
    /// per Speed.
    /// </summary>
    public class WindowsProgressRing : Control
    {
        public static readonly DependencyProperty SpeedProperty = DependencyProperty.Register("Speed", typeof(Duration),
            typeof(WindowsProgressRing), new FrameworkPropertyMetadata(new Duration(TimeSpan.FromSeconds(2.5))));

        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(int),
            typeof(WindowsProgressRing), new FrameworkPropertyMetadata(6, FrameworkPropertyMetadataOptions.AffectsRender));

        private readonly RotateTransform rotation = new RotateTransform();

        public WindowsProgressRing()
        {
            RenderTransform = rotation;
            // A relative origin of the middle makes the turn pivot on the ring's centre instead of
            // the top-left corner.
            RenderTransformOrigin = new Point(0.5, 0.5);
            Loaded += (sender, e) => rotation.BeginAnimation(RotateTransform.AngleProperty,
                new DoubleAnimation(0, 360, Speed) { RepeatBehavior = RepeatBehavior.Forever });
        }

        public Duration Speed
        {
            get { return (Duration)GetValue(SpeedProperty); }
            set { SetValue(SpeedProperty, value); }
        }

        public int Items
        {
            get { return (int)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double dot = Math.Min(ActualWidth, ActualHeight) / 10;
            // Pulling the circle in by one dot radius keeps the dots inside the box: 100x100 gives
            // a dot radius of 10 and a circle radius of 40, so the outer edge lands at 50.
            double radius = Math.Min(ActualWidth, ActualHeight) / 2 - dot;
            for (int i = 0; i < Items; i++)
            {
                double angle = 2 * Math.PI * i / Items;
                // Each dot is a little fainter than the one before it, so the turn can be seen.
                drawingContext.PushOpacity((i + 1.0) / Items);
                drawingContext.DrawEllipse(Foreground, null,
                    new Point(ActualWidth / 2 + radius * Math.Cos(angle), ActualHeight / 2 + radius * Math.Sin(angle)), dot, dot);
                // Pop undoes the PushOpacity above; without it each dot's opacity would multiply
                // into the next one's.
                drawingContext.Pop();
            }
        }
    }
}
