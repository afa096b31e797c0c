using System;
using System.Windows.Data;
using WeldaTix.Model.Images.Chunk;

namespace WeldaTix.ViewModel.Converter
{
    /// <summary>
    /// Holds a value and its unit and formats it with an SI prefix, e.g. 0.0123 with unit "V" gives
    /// "12.30mV".
    /// </summary>
    class Measure
    {
        private double realValue;
        private string unit;
        /// <summary>
        /// Digit caps the total significant digits shown; DigitAfterComma caps the decimals.
        /// </summary>
        private int digit = 10;
        private int digitAfterComma = 10;

        public double RealValue
        {
            get { return realValue; }
            set { realValue = value; }
        }
        public int Digit
        {
            get { return digit; }
            set { digit = value; }
        }

        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        public int DigitAfterComma
        {
            get { return digitAfterComma; }
            set { digitAfterComma = value; }
        }

        public Measure()
        {
            RealValue = 0.0;
            Unit = "";
        }
        public Measure(double val)
        {
            RealValue = val;
            Unit = "";
        }
        public Measure(double val, string lunit)
        {
            RealValue = val;
            Unit = lunit;
        }
        public Measure(double val, string lUnit, int lDigit, int lComma)
        {
            RealValue = val;
            Unit = lUnit;
            Digit = lDigit;
            DigitAfterComma = lComma;
        }

        public override String ToString()
        {
            return ToString(Digit,DigitAfterComma, System.Globalization.CultureInfo.CurrentCulture);
        }
        public String ToString(IFormatProvider provider)
        {
            return ToString(Digit, DigitAfterComma,provider);
        }
        /// <summary>
        /// Scales the value into the range 1 to 999 of its prefix, rounds it to at most lDigit
        /// digits, and appends the prefix and the unit.
        /// </summary>
        public String ToString(int lDigit, int lComma,IFormatProvider provider)
        {
            string expFormat;
            String strVal = "";
            int decComma;
            int power3;
            if (lComma > lDigit)
                lComma = lDigit;
            expFormat = "E" + lDigit.ToString();
            // The exponent is read from the "E" notation, e.g. 12345 with E4 gives "1.2345E+004",
            // so power3 = 4.
            string expVal = RealValue.ToString(expFormat);
            int expInd = expVal.LastIndexOf("E");
            power3 = int.Parse(expVal.Substring(expInd + 1));
            double newRealValue;
            // Each group of three exponents maps to a factor of 1000; exponents 0 to 2 and
            // anything beyond ±26 keep the value unscaled.
            switch (power3)
            {
                case -24:
                case -23:
                case -22:
                    newRealValue = RealValue * 1.0E24;
                    break;
                case -21:
                case -20:
                case -19:
                    newRealValue = RealValue * 1.0E21;
                    break;
                case -18:
                case -17:
                case -16:
                    newRealValue = RealValue * 1.0E18;
                    break;
                case -15:
                case -14:
                case -13:
                    newRealValue = RealValue * 1.0E15;
                    break;
                case -12:
                case -11:
                case -10:
                    newRealValue = RealValue * 1.0E12;
                    break;
                case -9:
                case -8:
                case -7:
                    newRealValue = RealValue * 1.0E9;
                    break;
                case -6:
                case -5:
                case -4:
                    newRealValue = RealValue * 1.0E6;
                    break;
                case -3:
                case -2:
                case -1:
                    newRealValue = RealValue * 1.0E3;
                    break;
                case +3:
                case +4:
                case +5:
                    newRealValue = RealValue * 1.0E-3;
                    break;
                case +6:
                case +7:
                case +8:
                    newRealValue = RealValue * 1.0E-6;
                    break;
                case +9:
                case +10:
                case +11:
                    newRealValue = RealValue * 1.0E-9;
                    break;
                case +12:
                case +13:
                case +14:
                    newRealValue = RealValue * 1.0E-12;
                    break;
                case +15:
                case +16:
                case +17:
                    newRealValue = RealValue * 1.0E-15;
                    break;
                case +18:
                case +19:
                case +20:
                    newRealValue = RealValue * 1.0E-18;
                    break;
                case +21:
                case +22:
                case +23:
                    newRealValue = RealValue * 1.0E-21;
                    break;
                case +24:
                case +25:
                case +26:
                    newRealValue = RealValue * 1.0E-24;
                    break;
                default:
                    newRealValue = RealValue;
                    break;
            }
            // Counts the integer digits, e.g. 12.345 gives 2; values under 1 give 0.
            int realValueTmp = (int)newRealValue;
            decComma = 0;
            while (realValueTmp != 0)
            {
                realValueTmp = realValueTmp / 10;
                decComma++;
            }
            int numComma;
            // Compares against the Digit property, not lDigit. With Digit 4 and 12.345, 2 decimals
            // are kept, giving "12.35".
            if (decComma < Digit)
            {
                numComma = Math.Min((Digit - decComma), lComma);
            }
            else
            {
                numComma = 0;
            }
            expFormat = "F" + numComma.ToString();
            strVal = newRealValue.ToString(expFormat, provider);
            // Reparses the rounded text, because rounding can carry into the next prefix, e.g.
            // 999.96 becomes 1000.0.
            newRealValue = Double.Parse(strVal,provider);
            if (newRealValue >= 1000.0 || newRealValue <= -1000.0)
            {
                decComma = 0;
                // After a carry the value moves up one prefix, e.g. 1000.0 gives 1.00 and a prefix
                // one step higher.
                newRealValue = newRealValue * 1.0E-3;
                power3 = power3 + 3;
                realValueTmp = (int)newRealValue;
                while (realValueTmp != 0)
                {
                    realValueTmp = realValueTmp / 10;
                    decComma++;
                }
                expFormat = "F" + numComma.ToString();
                strVal = newRealValue.ToString(expFormat,provider);
            }
            switch (power3)
            {
                case -24:
                case -23:
                case -22:
                    strVal += "y" + Unit;
                    break;
                case -21:
                case -20:
                case -19:
                    strVal += "z" + Unit;
                    break;
                case -18:
                case -17:
                case -16:
                    strVal += "a" + Unit;
                    break;
                case -15:
                case -14:
                case -13:
                    strVal += "f" + Unit;
                    break;
                case -12:
                case -11:
                case -10:
                    strVal += "p" + Unit;
                    break;
                case -9:
                case -8:
                case -7:
                    strVal += "n" + Unit;
                    break;
                case -6:
                case -5:
                case -4:
                    strVal += "µ" + Unit;
                    break;
                case -3:
                case -2:
                case -1:
                    strVal += "m" + Unit;
                    break;
                case +3:
                case +4:
                case +5:
                    strVal += "k" + Unit;
                    break;
                case +6:
                case +7:
                case +8:
                    strVal += "M" + Unit;
                    break;
                case +9:
                case +10:
                case +11:
                    strVal += "G" + Unit;
                    break;
                case +12:
                case +13:
                case +14:
                    strVal += "T" + Unit;
                    break;
                case +15:
                case +16:
                case +17:
                    strVal += "P" + Unit;
                    break;
                case +18:
                case +19:
                case +20:
                    strVal += "E" + Unit;
                    break;
                case +21:
                case +22:
                case +23:
                    strVal += "Z" + Unit;
                    break;
                case +24:
                case +25:
                case +26:
                    strVal += "Y" + Unit;
                    break;
                default:
                    // No prefix: a space separates the number from the unit.
                    strVal += " " + Unit;
                    break;
            }
            return strVal;
        }



    }
    class MeasureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws if value is not a BtMeasure.
            BtMeasure meas = (BtMeasure)value;
            string str = "";
            switch (meas.valid)
            {
                case e_BtMeasureValid.BT_MEAS_VAL_WAIT:
                    // Placeholders are shown instead of a number while waiting and on overload.
                    str = "----";
                    break;
                case e_BtMeasureValid.BT_MEAS_VAL_OL:
                    str = "-OL-";
                    break;
                default:
                    Measure m = new Measure((double)meas.value, meas.unit, 4, 2);
                    // Invariant culture always gives a '.' decimal separator, whatever the UI
                    // culture.
                    str = m.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    break;
            }
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
