/*
 * Holds one infrared image and one visible image meant to be shown superposed, along with the
 * overlay settings: opacity, the IR image's top-left position, its width and height, and flags for
 * showing the visible image and its contour. The constructor sizes the IR overlay from the IR
 * preview's pixel size, scaled by a ratio read from the IR chunk data. Two rendered bitmaps used
 * for reports are held as BitmapSource, which is not serializable. The OnSerializing and
 * OnDeserialized hooks therefore mirror them into System.Drawing.Bitmap fields through calls to
 * Serialization.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media.Imaging;
using Point = System.Windows.Point;

namespace WeldaTix.Model.Images
{
    /// <summary>
    /// Every field not marked NonSerialized is written with this object, including the ImageIR and
    /// ImageModel references, so those types must be serializable as well.
    /// </summary>
    [Serializable]
    class ImageFusionnee
    {

        // propriétés qui ont pour source les ImageModel présentes dans le dossier personnalisé
        private ImageIR imageIR; 

        public ImageIR ImageIR
        {
            get
            {
                return imageIR;
            }
        }

        private ImageModel imageNum;

        public ImageModel ImageNum
        {
            get
            {
                return imageNum;
            }
        }

        // opacité des photos superposées
        private float opacity = 0.8f;

        /// <summary>
        /// Defaults to 0.8, and the setter stores any float without clamping it to a 0 to 1 range.
        /// </summary>
        public float Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                opacity = value;
            }
        }

        // valeur dans la classe (image système)
        private Point positionImgIRTopLeft = new Point(0.0, 0.0);

        // propriétés pour le resize des images dans le contexte de la génération de rapport
        public Point PositionImgIRTopLeft
        {
            get
            {
                return positionImgIRTopLeft;
            }
            set
            {
                positionImgIRTopLeft = value;
            }
        }

        /// <summary>
        /// These start as the IR preview size scaled in the constructor and can then be overwritten
        /// freely when images are resized for a report.
        /// </summary>
        private double largeurImageIR;
        private double hauteurImageIR;

        public double LargeurImageIR
        {
            get
            {
                return largeurImageIR;
            }
            set
            {
                largeurImageIR = value;
            }
        }

        public double HauteurImageIR
        {
            get
            {
                return hauteurImageIR;
            }
            set
            {
                hauteurImageIR = value;
            }
        }

        /// <summary>
        /// Starts false while ImageNumActif starts true, so by default the visible image is shown
        /// without its contour.
        /// </summary>
        private bool contourNumActif;
        public bool ContourNumActif
        {
            get
            {
                return contourNumActif;
            }
            set
            {
                contourNumActif = value;
            }
        }

        private bool imageNumActif = true;
        public bool ImageNumActif
        {
            get
            {
                return imageNumActif;
            }
            set
            {
                imageNumActif = value;
            }
        }



        // propriétés pour le rapport
        [NonSerialized]
        private BitmapSource screenshotImageFusionnee;

        // attribut qui est sérialisable (format BMP)
        private Bitmap SERIALIZ_screenshotImageFusionnee;

        public BitmapSource ScreenshotImageFusionnee
        {
            get
            {
                return screenshotImageFusionnee;
            }
            set
            {
                screenshotImageFusionnee = value;
            }
        }


        /// <summary>
        /// Left out of serialization: PreSerialisation copies it into
        /// SERIALIZ_contoursImageNumerique, and PostDeSerialisation rebuilds it from there.
        /// </summary>
        [NonSerialized]
        private BitmapSource contoursImageNumerique;

        // attribut qui est sérialisable (format BMP)
        private Bitmap SERIALIZ_contoursImageNumerique;

        public BitmapSource ContoursImageNumerique
        {
            get
            {
                return contoursImageNumerique;
            }
            set
            {
                contoursImageNumerique = value;
            }
        }

        public bool IsImageFusionnee
        {
            get { return this != null; }
        }

        /// <summary>
        /// imageIR must not be null and must already carry ApercuImage and ChunkData, or the size
        /// computation throws; imageNum is stored without any check.
        /// </summary>
        public ImageFusionnee(ImageIR imageIR, ImageModel imageNum)
        {
            this.imageIR = imageIR;
            this.imageNum = imageNum;

            // Scales the IR preview's pixel size by AdjRationVisibleIr, so a 320 by 240 preview
            // with a ratio of 1.5 gives an overlay of 480 by 360.
            LargeurImageIR = this.ImageIR.ApercuImage.PixelWidth * this.ImageIR.ChunkData.AdjRationVisibleIr;
            HauteurImageIR = this.ImageIR.ApercuImage.PixelHeight * this.ImageIR.ChunkData.AdjRationVisibleIr;
        }

        // attribue les images en cours de contexte au format non sérialisable aux attributs en version sérialisable (BMP)
        [OnSerializing]
        protected void PreSerialisation(StreamingContext context)
        {
            // Images that were never set are skipped instead of being converted.
            if (screenshotImageFusionnee != null)
            {
                SERIALIZ_screenshotImageFusionnee = Serialization.BitmapFromSource(screenshotImageFusionnee);
            }

            if (contoursImageNumerique != null)
            {
                SERIALIZ_contoursImageNumerique = Serialization.BitmapFromSource(contoursImageNumerique);
            }
        }

        // attribue les images sérialisables aux attributs non sérialisables en case de désérialisation
        [OnDeserialized]
        protected void PostDeSerialisation(StreamingContext context)
        {
            // Runs after every field has been restored, and a Bitmap that was null when saved
            // leaves its BitmapSource null.
            if (SERIALIZ_screenshotImageFusionnee != null)
            {
                screenshotImageFusionnee = Serialization.BitmapToBitmapSource(SERIALIZ_screenshotImageFusionnee);
            }

            if (SERIALIZ_contoursImageNumerique != null)
            {
                contoursImageNumerique = Serialization.BitmapToBitmapSource(SERIALIZ_contoursImageNumerique);
            }
        }
    }
}
