/*
 * Resizes and moves the infrared layer of a fused image when a thumb placed on one of its edges or
 * corners is dragged. The thumb's own VerticalAlignment and HorizontalAlignment choose which edges
 * follow the pointer. Each DragDelta updates HauteurImageIR, LargeurImageIR and
 * PositionImgIRTopLeft on the view model found in the DataContext. After the edge moves, the layer
 * is clamped. It may start at most half the preview image's pixel size before the preview's
 * origin, and may end at most one and a half times that size past it.
 */
using WeldaTix.View.ReleveView;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WeldaTix.ViewModel.Releve.FormesViewModel
{

    class ResizeThumbImageFusionnee: Thumb
    {
        /// <summary>
        /// Refilled from DataContext at the start of every drag step, so the handler always acts on
        /// the view model currently bound to the thumb.
        /// </summary>
        private ImageFusionneeViewModel imageFusionneeViewModel;

        public ResizeThumbImageFusionnee()
        {
            // Only DragDelta is handled; nothing but the view model reference is kept between
            // steps.
            DragDelta += new DragDeltaEventHandler(this.ResizeThumb_DragDelta);
        }

        protected void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            this.imageFusionneeViewModel = this.DataContext as ImageFusionneeViewModel;
            // The minimum size limits come from the content control of the window hosted by the
            // view model's MdiChild.
            var imageFusionneeView = this.imageFusionneeViewModel.MdiChild.Content as FenetreImageFusionneeView;
                var deltaVertical = 0d;
                var deltaHorizontal = 0d;
                // Point is a value type, so the edited copy must be assigned back to
                // PositionImgIRTopLeft each time for a change to reach the view model.
                Point newPointTopLeftImageIR = this.imageFusionneeViewModel.PositionImgIRTopLeft;

                switch (VerticalAlignment)
                {
                    case VerticalAlignment.Top:
                        // Dragging the top edge down shrinks the height and moves the top by the
                        // same amount, and the cap keeps the height at MinHeight or more. Example:
                        // height 100, MinHeight 20 and a change of 100 give a delta of 80, so the
                        // top moves down 80 and the height becomes 20.
                        deltaVertical = Math.Min(e.VerticalChange, imageFusionneeViewModel.HauteurImageIR - imageFusionneeView.MyImageFusionneeContentControl.MinHeight);
                        newPointTopLeftImageIR.Y += deltaVertical;
                        imageFusionneeViewModel.PositionImgIRTopLeft = newPointTopLeftImageIR;
                        break;
                    case VerticalAlignment.Bottom:
                        // The sign is flipped so that dragging the bottom edge down gives a
                        // negative delta and the height grows while the top stays put.
                        deltaVertical = Math.Min(-e.VerticalChange, imageFusionneeViewModel.HauteurImageIR - imageFusionneeView.MyImageFusionneeContentControl.MinHeight);
                        break;
                }
                // For Center or Stretch alignment no case matches, so the delta stays 0 and the
                // height is unchanged; a result below zero is floored at 0.
                imageFusionneeViewModel.HauteurImageIR = imageFusionneeViewModel.HauteurImageIR - deltaVertical > 0 ? imageFusionneeViewModel.HauteurImageIR - deltaVertical : 0;


                switch (HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        deltaHorizontal = Math.Min(e.HorizontalChange, imageFusionneeViewModel.LargeurImageIR - imageFusionneeView.MyImageFusionneeContentControl.MinWidth);
                        newPointTopLeftImageIR.X += deltaHorizontal;
                        imageFusionneeViewModel.PositionImgIRTopLeft = newPointTopLeftImageIR;
                        break;
                    case HorizontalAlignment.Right:
                        deltaHorizontal = Math.Min(-e.HorizontalChange, imageFusionneeViewModel.LargeurImageIR - imageFusionneeView.MyImageFusionneeContentControl.MinWidth);
                        break;
                }
                imageFusionneeViewModel.LargeurImageIR = imageFusionneeViewModel.LargeurImageIR - deltaHorizontal > 0 ? imageFusionneeViewModel.LargeurImageIR - deltaHorizontal : 0;

            
            // With a preview 400 pixels wide the left edge may go no further than -200. A layer at
            // X -250 with width 300 is cut to width 250 at X -200, which keeps its right edge at
            // 50.
            if (newPointTopLeftImageIR.X < -this.imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelWidth * 0.5)
            {
                imageFusionneeViewModel.LargeurImageIR += newPointTopLeftImageIR.X + this.imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelWidth * 0.5;
                newPointTopLeftImageIR.X = -this.imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelWidth * 0.5;
                imageFusionneeViewModel.PositionImgIRTopLeft = newPointTopLeftImageIR;
            }

            if (newPointTopLeftImageIR.Y < -this.imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelHeight * 0.5)
            {
                imageFusionneeViewModel.HauteurImageIR += newPointTopLeftImageIR.Y + this.imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelHeight * 0.5;
                newPointTopLeftImageIR.Y = -this.imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelHeight * 0.5;
                imageFusionneeViewModel.PositionImgIRTopLeft = newPointTopLeftImageIR;
            }

            // The right edge limit is 1.5 times the preview width, which is 600 for a 400 pixel
            // preview. The width is trimmed by the overshoot first, and X is then recomputed from
            // the trimmed width, so X itself ends up unchanged.
            if (newPointTopLeftImageIR.X + imageFusionneeViewModel.LargeurImageIR > this.imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelWidth * 1.5)
            {
                imageFusionneeViewModel.LargeurImageIR -= (newPointTopLeftImageIR.X+ imageFusionneeViewModel.LargeurImageIR- this.imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelWidth*1.5);
                newPointTopLeftImageIR.X = imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelWidth * 1.5 - imageFusionneeViewModel.LargeurImageIR;
                imageFusionneeViewModel.PositionImgIRTopLeft = newPointTopLeftImageIR;
            }

            if (newPointTopLeftImageIR.Y + imageFusionneeViewModel.HauteurImageIR > this.imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelHeight * 1.5)
            {
                imageFusionneeViewModel.HauteurImageIR -= (newPointTopLeftImageIR.Y + imageFusionneeViewModel.HauteurImageIR - this.imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelHeight * 1.5);
                newPointTopLeftImageIR.Y = imageFusionneeViewModel.ImageNumVM.ApercuImage.PixelHeight * 1.5-imageFusionneeViewModel.HauteurImageIR;
                imageFusionneeViewModel.PositionImgIRTopLeft = newPointTopLeftImageIR;
            }
        }

    }
}
