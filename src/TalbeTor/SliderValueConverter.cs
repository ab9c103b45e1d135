/*
 * Maps a 0–100 slider value to opacities for the front, middle and rear speaker images. It shows a
 * headphone icon by comparing the selected combo box item's text with a shared static string. It
 * also computes the left margin that places a tick mark along a slider track. All of these are
 * one-way WPF binding converters, and every ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;


namespace TalbeTor
{
    /// <summary>
    /// Scales the front crystal image with the crystalizer slider: the value over MaxSliderValue.
    /// </summary>
    public class SliderToCrystalizerScaleConverter : IValueConverter
    {
        /// <summary>
        /// The device's maximum crystalizer level, set by SetCrystalizer(true).
        /// </summary>
        public static double MaxSliderValue = 100;

        public object Convert(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            return System.Convert.ToDouble(value) / MaxSliderValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// CMSSFrontSpkOpacity滑动条设置对应的不透明度参数转换器
    /// </summary>
    public class DoubleToCMSSFrontSpkOpacityValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            // Each branch is chosen by the value rounded to an integer, but the formula uses the
            // exact double, so a value such as 40.3 still takes the 20–40 line. Front opacity
            // stays 1 up to 20; for example, 30 gives 1 - 10/20*0.15 = 0.925.
            if (System.Convert.ToInt32(value) <= 20)
            {
                return 1;
            }
            else if (System.Convert.ToInt32(value) <= 40)
            {
                return 1 - (System.Convert.ToDouble(value) - 20) / 20 * 0.15;
            }
            else if (System.Convert.ToInt32(value) <= 60)
            {
                return 0.85;
            }
            else if (System.Convert.ToInt32(value) <= 80)
            {
                return 0.85 - (System.Convert.ToDouble(value) - 60) / 20 * 0.15;
            }
            else if (System.Convert.ToInt32(value) <= 100)
            {
                // Falls from 0.7 at 80 to 0 at 100, and anything above 100 also gives 0.
                return 0.7 - (System.Convert.ToDouble(value) - 80) / 20 * 0.7;
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// CMSSMidSpkOpacity滑动条设置对应的不透明度参数转换器
    /// </summary>
    public class DoubleToCMSSMidSpkOpacityValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            // Rises 0.25 per 20 up to 0.5 at 40, climbs to 1 at 60, then drops to 0.75 at 80 and
            // 0.7 at 100; for example, 50 gives 0.5 + 10/20*0.5 = 0.75.
            if (System.Convert.ToInt32(value) <= 20)
            {
                return System.Convert.ToDouble(value) / 20 * 0.25;
            }
            else if (System.Convert.ToInt32(value) <= 40)
            {
                return 0.25 + (System.Convert.ToDouble(value) - 20) / 20 * 0.25;
            }
            else if (System.Convert.ToInt32(value) <= 60)
            {
                return 0.5 + (System.Convert.ToDouble(value) - 40) / 20 * 0.5;
            }
            else if (System.Convert.ToInt32(value) <= 80)
            {
                return 1 - (System.Convert.ToDouble(value) - 60) / 20 * 0.25;
            }
            else if (System.Convert.ToInt32(value) <= 100)
            {
                return 0.75 - (System.Convert.ToDouble(value) - 80) / 20 * 0.05;
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// CMSSBackSpkOpacity滑动条设置对应的不透明度参数转换器
    /// </summary>
    public class DoubleToCMSSBackSpkOpacityValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            // Rear opacity is 0 up to 20 and climbs to 0.5 at 40, 0.9 at 60, 0.95 at 80 and 1 at
            // 100, so it fades in as the front fades out.
            if (System.Convert.ToInt32(value) <= 20)
            {
                return 0.0;
            }
            else if (System.Convert.ToInt32(value) <= 40)
            {
                return (System.Convert.ToDouble(value) - 20) / 20 * 0.5;
            }
            else if (System.Convert.ToInt32(value) <= 60)
            {
                return 0.5 + (System.Convert.ToDouble(value) - 40) / 20 * 0.4;
            }
            else if (System.Convert.ToInt32(value) <= 80)
            {
                return 0.9 + (System.Convert.ToDouble(value) - 60) / 20 * 0.05;
            }
            else if (System.Convert.ToInt32(value) <= 100)
            {
                return 0.95 + (System.Convert.ToDouble(value) - 80) / 20 * 0.05;
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 根据内容判断显示耳机图标转换器
    /// </summary>
    public class ComboBoxItemToHeadphoneImageConverter : IValueConverter
    {
        /// <summary>
        /// Must be set to the headphone item's text before bindings evaluate; while it is null, an
        /// item whose Content is null counts as a match.
        /// </summary>
        public static string strHeadphones = null;
        public object Convert(object value, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            Visibility vb = Visibility.Collapsed;
            try
            {
                // A null value or a non-string Content throws, and the exception is swallowed,
                // leaving the icon collapsed.
                if ((string)((ComboBoxItem)value).Content == strHeadphones)
                    vb = Visibility.Visible;
            }
            catch (Exception)
            { }
            return vb;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 滑动条上间隔线的位置转换器
    /// </summary>
    public class SliderBarDefaultBtnPositionConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
           System.Globalization.CultureInfo culture)
        {
            Thickness tk = new Thickness();
            // Margin on each side of the track, so the usable width is the slider width minus 26.
            double sliderPaddingLeft = 13; // 滑动条左边距
            if (values.Length == 3)
            {
                try
                {
                    // The values are the slider percentage, the slider width and the mark width,
                    // and the mark is centred on its point; for example, 50, 226 and 10 give
                    // 0.5*200 - 5 + 13 = 108.
                    tk.Left = System.Convert.ToDouble(values[0]) / 100 * (System.Convert.ToDouble(values[1]) - sliderPaddingLeft * 2) - System.Convert.ToDouble(values[2]) / 2 + sliderPaddingLeft;
                    tk.Top = 16;
                    tk.Right = 0;
                    tk.Bottom = 0;
                    return tk;
                }
                catch (Exception)
                {
                    // A value that cannot be converted returns a zero Thickness, so no margin is
                    // applied.
                    return tk;
                }
            }
            else
            {
                return tk;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
