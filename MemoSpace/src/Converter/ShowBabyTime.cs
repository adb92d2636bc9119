/*
 * Chooses a baby avatar image path from an age text built with localized words from the
 * application resources. A text with the day word, with the birth or born word, or without the age
 * word maps straight to a fixed image. Otherwise the text is split into a year count and a month
 * count, and the image is picked by age band. Null and non-string values give an empty path, and
 * an empty string gives an empty string.
 */
using MemoSpace.Properties;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace MemoSpace.Converter
{
    public class ShowBabyTime : IValueConverter
    {
        #region Const

        const int two = 2;
        const int four = 4;

        #endregion

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = string.Empty;

            // These five lookups run on every call before the value is checked, so they are read
            // even for null input.
            string ageName = Application.Current.Resources["AgeName"].ToString(); //age
            string monthName = Application.Current.Resources["MonthName"].ToString();// month
            string dayName = Application.Current.Resources["DayName"].ToString();//day
            string born = Application.Current.Resources["Born"].ToString();//Born
            string birth = Application.Current.Resources["Birth"].ToString();//Birth

            if (value != null)
            {
                switch (value as string)
                {
                    case null:
                        break;
                    case "":
                        return string.Empty;
                    default:
                        //特殊处理两种状态：
                        //1、宝贝生日那天，年龄显示为0岁X天，此时显示婴儿头像
                        //2、孕妈妈状态，此时显示Born还有X天
                        if (value.ToString().Contains(dayName))
                        {
                            return Path.Combine(Resources.FileImageSource, "ic_baby_1.png");
                        }
                        else if (value.ToString().Contains(birth) || value.ToString().Contains(born))
                        {
                            return Path.Combine(Resources.FileImageSource, "ic_baby_birthday.png");
                        }
                        else if (!value.ToString().Contains(ageName))//1月6日
                        {
                            return Path.Combine(Resources.FileImageSource, "ic_baby_2.png");
                        }

                        // Splitting on both the age word and the month word leaves the year count
                        // first and the month count second. For example, with age word A and month
                        // word M, "3A5M" splits into "3" and "5". int.Parse throws if a part is
                        // not a number, indexing throws if there are fewer than two parts, and
                        // nothing here catches either exception.
                        string[] arrAge = value.ToString().Split(new string[] { ageName, monthName }, StringSplitOptions.RemoveEmptyEntries);

                        int year = int.Parse(arrAge[0]);
                        int month = int.Parse(arrAge[1]);

                        // Bands: under 2 years, or exactly 2 years 0 months, gives ic_baby_1. From
                        // 2 years 1 month up to 4 years 0 months gives ic_baby_2. From 4 years 1
                        // month onward gives ic_baby_5. For example, 4 years 3 months takes the
                        // year == four branch with a nonzero month and gets ic_baby_5.
                        if (year < two)
                        {//2岁以下 ，0岁3个月
                            path = Path.Combine(Resources.FileImageSource, "ic_baby_1.png");
                        }
                        else if (year == two)
                        {//2岁
                            if (month == 0)
                            {
                                path = Path.Combine(Resources.FileImageSource, "ic_baby_1.png");
                            }
                            else
                            {
                                path = Path.Combine(Resources.FileImageSource, "ic_baby_2.png");
                            }
                        }
                        else if (year < four)
                        {
                            //2-4岁之间
                            path = Path.Combine(Resources.FileImageSource, "ic_baby_2.png");
                        }
                        else if (year == four)
                        {
                            if (month == 0)
                            {
                                path = Path.Combine(Resources.FileImageSource, "ic_baby_2.png");
                            }
                            else
                            {
                                path = Path.Combine(Resources.FileImageSource, "ic_baby_5.png");
                            }
                        }
                        else if (year > four)
                        {
                            path = Path.Combine(Resources.FileImageSource, "ic_baby_5.png");
                        }

                        break;
                }
            }

            return path;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
