/*
 * Builds a tall, one-unit-wide strip image holding a multi-hue color ramp and stores it in the
 * paletteRainbow2 field. GenererPaletteRainbow2 first fills a LinearGradientBrush with 255
 * hard-coded gradient stops, one every 1/255 of the gradient. It then hands CreateBitmap a
 * callback that paints a 1 by 2000 rectangle with that brush. The brush is local to the call and
 * reaches the callback only through the lambda's capture. Read from offset 1 down to offset 0, the
 * colors run from near-black through several channel peaks to a flat light grey.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace WeldaTix.Model.Images
{
    partial class Palette
    {
        /// <summary>
        /// Takes no arguments and returns nothing. Its only lasting effect is the assignment to
        /// paletteRainbow2, which comes after every stop has been added. Each call therefore
        /// rebuilds the brush from scratch and replaces whatever that field held before. The order
        /// matters: all stops are in the brush before CreateBitmap is called, so the callback sees
        /// the full set whenever it draws.
        /// </summary>
        public void GenererPaletteRainbow2() //Palette utilisée pour les représentations
        {
            // A fresh brush on every call keeps the stop list at exactly 255 entries. If a brush
            // were kept between calls and refilled here, each call would append another full set
            // of stops after the previous one.
            LinearGradientBrush myLinearGradientBrush = new LinearGradientBrush();
            // Under the brush's default relative mapping, (0,0) and (1,1) are the top-left and
            // bottom-right corners of the painted area. A point at relative position (u, v) gets
            // offset (u + v) / 2, its projection on the (1,1) direction. For the 1 by 2000
            // rectangle below, the middle of the left edge, (0, 0.5), gets offset 0.25. The middle
            // of the right edge, (1, 0.5), gets 0.75.
            myLinearGradientBrush.StartPoint = new Point(0, 0);
            // Because the end point is diagonal rather than straight down, horizontal position
            // counts as much as vertical position in relative terms. Offset 1 sits at the
            // bottom-right corner, and the top-right and bottom-left corners both fall on offset
            // 0.5.
            myLinearGradientBrush.EndPoint = new Point(1, 1);

            // Stops are listed from the end of the gradient toward its start. The stop at 0-based
            // position k in this list has offset 1 - k/255. This first one (k = 0) sits at 1.0 and
            // holds the darkest color in the set, (23, 17, 22). Offsets strictly decrease down the
            // list, so no two stops share an offset.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 23, 17, 22), 1.0));
            // Here k = 1, so the offset is 254/255 = 0.99607…. Colors between two stops blend
            // channel by channel. At offset 0.998, about halfway between this stop and the one at
            // 1.0, the result is roughly (25, 17, 25).
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 28, 18, 28), 0.996078431372549));
            // From here down to the stop at 227/255 runs the first rising stretch. Red and blue
            // climb almost in step, from 35 and 34 on this stop to 214 and 213. Green only creeps
            // from 20 to 59 over the same span.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 35, 20, 34), 0.992156862745098));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 42, 22, 42), 0.988235294117647));
            // Every stop uses 255 as its first argument, the alpha channel, so the strip is fully
            // opaque at every offset. A lower value on any stop would let whatever lies behind the
            // strip show through near that stop.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 48, 22, 48), 0.984313725490196));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 55, 24, 55), 0.980392156862745));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 61, 26, 61), 0.976470588235294));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 68, 29, 73), 0.972549019607843));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 84, 30, 82), 0.968627450980392));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 87, 31, 87), 0.964705882352941));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 90, 31, 90), 0.96078431372549));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 103, 35, 103), 0.956862745098039));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 107, 35, 107), 0.952941176470588));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 111, 37, 111), 0.949019607843137));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 117, 37, 117), 0.945098039215686));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 119, 38, 120), 0.941176470588236));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 124, 39, 123), 0.937254901960785));
            // The steps are uneven even though offsets are evenly spaced. Red rises by 22 between
            // the previous stop and this one, but only by 2 to the next. The color therefore
            // changes faster in some bands of the strip than in others.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 146, 44, 145), 0.933333333333334));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 148, 45, 147), 0.929411764705883));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 153, 46, 151), 0.925490196078432));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 166, 48, 165), 0.921568627450981));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 170, 50, 169), 0.91764705882353));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 172, 50, 172), 0.913725490196079));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 179, 52, 180), 0.909803921568628));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 186, 54, 187), 0.905882352941177));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 194, 55, 193), 0.901960784313726));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 200, 56, 200), 0.898039215686275));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 207, 58, 207), 0.894117647058824));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 214, 59, 213), 0.890196078431373));
            // At 226/255 the first stretch turns. Red drops back from 214 to 201 here and keeps
            // falling to 14 by the stop at 197/255. Blue eases from 208 to 145, while green holds
            // between 59 and 61.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 201, 59, 208), 0.886274509803922));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 197, 59, 206), 0.882352941176471));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 193, 59, 206), 0.87843137254902));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 187, 60, 204), 0.874509803921569));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 180, 59, 201), 0.870588235294118));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 172, 60, 199), 0.866666666666667));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 166, 60, 197), 0.862745098039216));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 160, 60, 195), 0.858823529411765));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 156, 60, 194), 0.854901960784314));
            // Red falls by 16 in this single step, against 4 and 5 in the steps on either side.
            // This is another spot where the ramp changes faster than its neighbors.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 140, 59, 188), 0.850980392156863));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 135, 60, 187), 0.847058823529412));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 130, 60, 185), 0.843137254901961));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 118, 60, 181), 0.83921568627451));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 113, 60, 179), 0.835294117647059));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 111, 59, 178), 0.831372549019608));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 104, 59, 175), 0.827450980392157));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 101, 60, 175), 0.823529411764707));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 97, 60, 174), 0.819607843137256));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 83, 60, 169), 0.815686274509805));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 76, 60, 166), 0.811764705882354));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 70, 61, 165), 0.807843137254903));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 55, 60, 159), 0.803921568627452));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 52, 60, 159), 0.800000000000001));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 48, 59, 156), 0.79607843137255));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 41, 60, 155), 0.792156862745099));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 34, 60, 152), 0.788235294117648));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 27, 60, 150), 0.784313725490197));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 20, 60, 147), 0.780392156862746));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 14, 60, 146), 0.776470588235295));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 14, 60, 145), 0.772549019607844));
            // Green takes over here, jumping from 60 on the previous stop to 78. It keeps climbing
            // to 237 at the stop at 169/255. Over the same span red stays between 11 and 14 and
            // blue rises from 152 to 214.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 14, 78, 152), 0.768627450980393));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 14, 81, 153), 0.764705882352942));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 14, 84, 155), 0.760784313725491));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 14, 90, 157), 0.75686274509804));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 96, 159), 0.752941176470589));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 103, 162), 0.749019607843138));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 109, 165), 0.745098039215687));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 14, 111, 165), 0.741176470588236));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 114, 165), 0.737254901960785));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 127, 170), 0.733333333333334));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 133, 173), 0.729411764705883));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 140, 176), 0.725490196078432));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 14, 151, 180), 0.721568627450981));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 154, 181), 0.71764705882353));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 158, 183), 0.713725490196079));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 163, 185), 0.709803921568628));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 166, 185), 0.705882352941178));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 170, 188), 0.701960784313727));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 182, 192), 0.698039215686276));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 11, 185, 193), 0.694117647058825));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 187, 193), 0.690196078431374));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 202, 201), 0.686274509803923));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 207, 202), 0.682352941176472));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 213, 204), 0.678431372549021));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 219, 206), 0.67450980392157));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 11, 225, 208), 0.670588235294119));
            // Offsets are written to about 15 significant digits and can differ from the exact
            // k/255 in the last place. Here k = 85 gives exactly 2/3, written as
            // 0.666666666666668. Such differences are many orders of magnitude smaller than the
            // 1/255 (about 0.0039) gap between neighbors, so they never change the order of the
            // stops.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 232, 212), 0.666666666666668));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 237, 214), 0.662745098039217));
            // From the stop at 168/255 downward, green and blue fall together, green from 234 and
            // blue from 210 on this stop. Red stays near 12. The stretch ends at (13, 69, 13) at
            // 140/255, where red and blue are equal and green is the only strong channel.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 11, 234, 210), 0.658823529411766));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 11, 231, 206), 0.654901960784315));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 225, 200), 0.650980392156864));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 216, 189), 0.647058823529413));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 208, 179), 0.643137254901962));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 201, 171), 0.639215686274511));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 196, 165), 0.63529411764706));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 191, 158), 0.631372549019609));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 184, 151), 0.627450980392158));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 182, 146), 0.623529411764707));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 179, 144), 0.619607843137256));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 167, 130), 0.615686274509805));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 164, 126), 0.611764705882354));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 161, 123), 0.607843137254903));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 144, 103), 0.603921568627452));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 141, 99), 0.600000000000001));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 11, 138, 96), 0.59607843137255));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 133, 89), 0.592156862745099));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 129, 85), 0.588235294117649));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 126, 81), 0.584313725490198));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 115, 68), 0.580392156862747));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 112, 65), 0.576470588235296));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 109, 61), 0.572549019607845));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 104, 54), 0.568627450980394));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 95, 44), 0.564705882352943));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 14, 86, 34), 0.560784313725492));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 12, 80, 26), 0.556862745098041));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 14, 74, 20), 0.55294117647059));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 13, 69, 13), 0.549019607843139));
            // Red climbs from here: 20 on this stop (139/255) up to 213 at 108/255. Green rises
            // more slowly over the same span, from 71 to 144. Blue stays between 10 and 14.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 20, 71, 13), 0.545098039215688));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 22, 72, 14), 0.541176470588237));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 26, 73, 14), 0.537254901960786));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 33, 76, 14), 0.533333333333335));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 39, 78, 12), 0.529411764705884));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 44, 81, 13), 0.525490196078433));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 57, 86, 13), 0.521568627450982));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 64, 88, 13), 0.517647058823531));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 70, 90, 12), 0.51372549019608));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 77, 92, 12), 0.509803921568629));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 79, 94, 12), 0.505882352941178));
            // This stop and the next both carry (83, 95, 12), at 128/255 (0.50196…) and 127/255
            // (0.49803…). The gradient is therefore constant across the band that contains the
            // midpoint 0.5. Changing only one of the two would turn that band into a short blend.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 83, 95, 12), 0.501960784313727));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 83, 95, 12), 0.498039215686276));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 96, 100, 12), 0.494117647058825));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 99, 101, 12), 0.490196078431374));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 103, 102, 11), 0.486274509803923));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 109, 105, 12), 0.482352941176472));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 119, 108, 11), 0.478431372549021));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 128, 113, 11), 0.47450980392157));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 135, 114, 12), 0.47058823529412));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 138, 115, 12), 0.466666666666669));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 142, 116, 10), 0.462745098039218));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 155, 121, 11), 0.458823529411767));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 158, 122, 11), 0.454901960784316));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 160, 124, 11), 0.450980392156865));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 168, 126, 11), 0.447058823529414));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 173, 129, 11), 0.443137254901963));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 179, 131, 10), 0.439215686274512));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 192, 136, 10), 0.435294117647061));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 197, 139, 10), 0.43137254901961));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 205, 141, 10), 0.427450980392159));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 213, 144, 12), 0.423529411764708));
            // From 107/255 down, red and green both fall, green much faster. Red goes from 210 to
            // 118 and green from 142 to 2 by the stop at 76/255. Blue stays between 9 and 14
            // throughout, so this part of the strip ends in a deep red.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 210, 142, 10), 0.419607843137257));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 208, 138, 9), 0.415686274509806));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 206, 135, 10), 0.411764705882355));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 202, 130, 11), 0.407843137254904));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 200, 126, 10), 0.403921568627453));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 197, 121, 11), 0.400000000000002));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 193, 113, 11), 0.396078431372551));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 188, 107, 11), 0.3921568627451));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 185, 103, 12), 0.388235294117649));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 183, 100, 11), 0.384313725490198));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 182, 97, 11), 0.380392156862747));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 176, 88, 11), 0.376470588235296));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 174, 87, 11), 0.372549019607845));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 173, 85, 13), 0.368627450980394));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 169, 80, 11), 0.364705882352943));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 167, 74, 11), 0.360784313725492));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 165, 71, 13), 0.356862745098042));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 158, 62, 13), 0.352941176470591));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 156, 60, 12), 0.34901960784314));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 155, 57, 13), 0.345098039215689));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 149, 48, 13), 0.341176470588238));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 147, 45, 12), 0.337254901960787));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 146, 43, 13), 0.333333333333336));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 143, 38, 12), 0.329411764705885));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 139, 33, 12), 0.325490196078434));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 137, 30, 13), 0.321568627450983));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 133, 25, 12), 0.317647058823532));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 129, 18, 14), 0.313725490196081));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 125, 11, 14), 0.30980392156863));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 122, 7, 13), 0.305882352941179));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 120, 4, 14), 0.301960784313728));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 118, 2, 14), 0.298039215686277));
            // The last stretch rises in all three channels: red from 122, green from 3 and blue
            // from 14 on this stop. It ends at (232, 228, 228) at 15/255. Red stays above both
            // green and blue the whole way, so the colors between remain red-leaning until the
            // grey at the end.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 122, 3, 14), 0.294117647058826));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 125, 4, 16), 0.290196078431375));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 126, 5, 17), 0.286274509803924));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 130, 7, 19), 0.282352941176473));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 131, 8, 20), 0.278431372549022));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 133, 8, 21), 0.274509803921571));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 141, 11, 24), 0.27058823529412));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 142, 12, 25), 0.266666666666669));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 144, 12, 26), 0.262745098039218));
            // Another flat pair: this stop and the next both hold (150, 15, 28), at 66/255 and
            // 65/255. The color is constant across that 1/255 band.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 150, 15, 28), 0.258823529411767));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 150, 15, 28), 0.254901960784316));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 153, 17, 30), 0.250980392156865));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 154, 18, 31), 0.247058823529414));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 157, 19, 32), 0.243137254901963));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 161, 20, 34), 0.239215686274513));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 163, 20, 35), 0.235294117647062));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 165, 22, 37), 0.231372549019611));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 170, 24, 38), 0.22745098039216));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 174, 26, 41), 0.223529411764709));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 175, 26, 41), 0.219607843137258));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 176, 27, 42), 0.215686274509807));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 180, 28, 44), 0.211764705882356));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 182, 30, 44), 0.207843137254905));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 185, 31, 46), 0.203921568627454));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 189, 32, 48), 0.200000000000003));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 190, 33, 49), 0.196078431372552));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 191, 33, 49), 0.192156862745101));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 200, 37, 53), 0.18823529411765));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 201, 38, 54), 0.184313725490199));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 202, 39, 55), 0.180392156862748));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 205, 40, 55), 0.176470588235297));
            // Green and blue now step by 2 to 13 per stop, while red changes by at most 3. This is
            // how the stretch closes the gap between red and the other two channels, from (205,
            // 40, 55) on the previous stop to (232, 228, 228).
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 206, 47, 62), 0.172549019607846));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 206, 52, 67), 0.168627450980395));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 207, 58, 73), 0.164705882352944));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 208, 60, 75), 0.160784313725493));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 208, 65, 80), 0.156862745098042));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 211, 76, 89), 0.152941176470591));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 211, 84, 96), 0.14901960784314));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 213, 90, 102), 0.145098039215689));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 215, 103, 113), 0.141176470588238));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 215, 106, 116), 0.137254901960787));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 216, 108, 118), 0.133333333333336));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 216, 115, 124), 0.129411764705885));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 218, 122, 131), 0.125490196078434));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 217, 127, 136), 0.121568627450983));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 219, 134, 142), 0.117647058823533));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 220, 141, 147), 0.113725490196082));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 220, 146, 152), 0.109803921568631));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 222, 159, 165), 0.10588235294118));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 222, 162, 167), 0.101960784313729));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 223, 165, 171), 0.0980392156862776));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 224, 170, 175), 0.0941176470588266));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 225, 178, 181), 0.0901960784313757));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 225, 184, 187), 0.0862745098039247));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 227, 189, 193), 0.0823529411764737));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 228, 197, 200), 0.0784313725490227));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 229, 202, 204), 0.0745098039215717));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 229, 209, 209), 0.0705882352941208));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 230, 214, 215), 0.0666666666666698));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 230, 221, 221), 0.0627450980392188));
            // This stop and the 14 after it all hold (232, 228, 228), at offsets 15/255 down to
            // 1/255. Every offset below about 0.0588 is therefore the same light grey. Changing
            // the grey means changing all fifteen lines, or a blend will appear inside the band.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.0588235294117678));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.0549019607843168));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.0509803921568659));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.0470588235294149));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.0431372549019639));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.0392156862745129));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.0352941176470619));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.031372549019611));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.02745098039216));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.023529411764709));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.019607843137258));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.015686274509807));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.011764705882356));
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.00784313725490507));
            // This is the last stop, at 1/255. No stop is placed at offset 0. With the brush's
            // default pad spread, offsets from 0 up to 1/255 take this stop's color, which matches
            // the fourteen stops above it anyway.
            myLinearGradientBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 232, 228, 228), 0.00392156862745409));

            // The result of CreateBitmap becomes the new paletteRainbow2, replacing any earlier
            // value. The lambda captures the local brush, so it draws with the full 255-stop
            // gradient built above. The first two numbers, 1 and 2000, equal the rectangle's width
            // and height in the callback. Changing one without the other would make the painted
            // rectangle and those values disagree.
            paletteRainbow2 = CreateBitmap(1, 2000, 96, dc =>
            {
                // Fills a rectangle at the origin, 1 wide and 2000 tall, with the gradient brush.
                // Null is passed as the second argument, so only the brush is supplied. Relative
                // to this rectangle, offset 0 lands at the top-left corner and offset 1 at the
                // bottom-right. Offset grows with y, so the near-black end sits toward the bottom
                // and the grey end toward the top.
                dc.DrawRectangle(myLinearGradientBrush, null, new Rect(0, 0, 1, 2000));
            });
        }
    }
}
