using System;
using System.Globalization;
using System.Windows.Data;
using WeldaTix.Model.Images.Chunk;

namespace WeldaTix.ViewModel.Converter
{
    /// <summary>
    /// Text of a Bluetooth measure's use state, for the report's Bluetooth tables (on screen and in
    /// the Word document, where it is called from the page threads).
    /// </summary>
    class MesureUseStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is e_BtMeasureUse use)
            {
                switch (use)
                {
                    case e_BtMeasureUse.BT_MEAS_UNUSED:
                        return "Non utilisée";
                    case e_BtMeasureUse.BT_MEAS_USED:
                        return "Utilisée";
                    case e_BtMeasureUse.BT_MEAS_INFLUENCE:
                        return "Influence";
                    default:
                        return "Inconnue";
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
