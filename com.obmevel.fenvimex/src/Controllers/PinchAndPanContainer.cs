using com.obmevel.fenvimex.Helpers;
using System;
using Xamarin.Forms;

namespace com.obmevel.fenvimex.Controllers
{
    /// <summary>
    /// Wraps Content with pinch zoom, panning while zoomed, and double-tap to reset. Scale never
    /// goes below 1, and translation stays within [-(size × (scale − 1)), 0], so the zoomed content
    /// always covers the container.
    /// </summary>
    public class PinchAndPanContainer : ContentView
    {
        double xOffset;
        double yOffset;

        double currentScale = 1;
        double startScale = 1;

        public PinchAndPanContainer()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += PinchGesture_PinchUpdated;
            GestureRecognizers.Add(pinchGesture);

            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(panGesture);

            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            tapGesture.Tapped += OnTapped;
            GestureRecognizers.Add(tapGesture);
        }

        /// <summary>
        /// Double tap only resets when zoomed in, and clears the stored offsets and scales so the
        /// next gesture starts from the identity transform.
        /// </summary>
        void OnTapped(object sender, EventArgs e)
        {
            if (Content.Scale > 1)
            {
                Content.ScaleTo(1, 250);
                Content.TranslateTo(0, 0, 250);
                xOffset = 0;
                yOffset = 0;
                currentScale = 1;
                startScale = 1;
            }
        }

        void PinchGesture_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                // Store the current scale factor applied to the wrapped user interface element,
                // and zero the components for the center point of the translate transform.
                startScale = Content.Scale;
                // Anchoring at the top-left corner is what makes the translation bounds of -(size
                // × (scale − 1)) to 0 correct.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            if (e.Status == GestureStatus.Running)
            {
                // Calculate the scale factor to be applied.
                currentScale += (e.Scale - 1) * startScale;
                // Each update adds (e.Scale − 1) × startScale, so startScale 2 and e.Scale 1.1 add
                // 0.2. The floor of 1 stops zooming out past the original size.
                currentScale = Math.Max(1, currentScale);

                // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the X pixel coordinate.
                double renderedX = Content.X + xOffset;
                double deltaX = renderedX / Width;
                double deltaWidth = Width / (Content.Width * startScale);
                double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the Y pixel coordinate.
                double renderedY = Content.Y + yOffset;
                double deltaY = renderedY / Height;
                double deltaHeight = Height / (Content.Height * startScale);
                double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                // Calculate the transformed element pixel coordinates.
                double targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                double targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

                // Apply translation based on the change in origin.
                Content.TranslationX = targetX.Clamp(-Content.Width * (currentScale - 1), 0);
                Content.TranslationY = targetY.Clamp(-Content.Height * (currentScale - 1), 0);

                // Apply scale factor.
                Content.Scale = currentScale;
            }
            if (e.Status == GestureStatus.Completed)
            {
                // Store the translation applied during the pinch.
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }

        public void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Handle the pan.
            if (Content.Scale == 1)
            {
                return;
            }

            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // Translate and ensure we don't pan beyond the wrapped user interface element bounds.
                    Content.TranslationX = Math.Max(Math.Min(0, xOffset + e.TotalX), -Math.Abs(Content.Width * (Content.Scale - 1)));
                    Content.TranslationY = Math.Max(Math.Min(0, yOffset + e.TotalY), -Math.Abs(Content.Height * (Content.Scale - 1)));
                    break;

                case GestureStatus.Completed:
                    // Store the translation applied during the pan.
                    xOffset = Content.TranslationX;
                    yOffset = Content.TranslationY;
                    break;
            }
        }
    }
}
