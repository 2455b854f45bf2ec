using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using MileBex.Infrastructure.Helpers;

namespace MileBex.Modules.GP.GPViewer
{
    /// <summary>
    /// Shows the selected node's generic profile: the teach-in message with the commands that set
    /// and clear the profile, its header and its channel items.
    /// </summary>
    public partial class GPView : UserControl, IGPView
    {
        public GPView()
        {
            InitializeComponent();
        }

        public void SetModel(IGPViewPresentationModel model)
        {
            DataContext = model;
        }
    }

    /// <summary>
    /// Shows bytes as hex text ("0A FF") and reads typed hex text back as bytes.
    /// </summary>
    public class HexBytesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return HexUtility.ByteToHex(value as byte[]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return HexUtility.HexToByte(value as string);
        }
    }
}
