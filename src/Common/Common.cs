/*
 * Provides screen-space geometry helpers and two WPF converters that turn a bool into a
 * Visibility. The geometry methods treat positive Y as downward: they flip Y before applying
 * ordinary math-angle formulas, so positive angles turn counterclockwise on screen. The converters
 * do not depend on the geometry class. Their ConvertBack throws NotImplementedException, so they
 * work only in one-way bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Tutorial.Common
{
    /// <summary>
    /// 幾何学演算用
    /// </summary>
    class Geometry
    {
        /// <summary>
        /// Returns the unsigned angle between vec and the +X axis, from 0 to π, because Acos cannot
        /// tell above from below. For example, (1,1) and (1,-1) both give π/4, and a zero vector
        /// gives NaN.
        /// </summary>
        public static double GetAngleRad(Vector vec)
        {
            return Math.Acos(vec.X / Math.Sqrt((vec.X * vec.X + vec.Y * vec.Y)));
        }
        /// <summary>
        /// Returns a signed angle in degrees, where upward on screen (negative Y) is positive:
        /// (1,-1) gives 45 and (1,1) gives -45. Axis-aligned vectors are answered without Acos. The
        /// zero vector falls into the first branch and yields -90.
        /// </summary>
        public static double GetAngleDeg(Vector vec)
        {
            if (vec.X == 0.0)
            {
                if (vec.Y < 0)
                {
                    return 90.0;
                }
                else
                {
                    return -90.0;
                }
            }
            if (vec.Y == 0.0)
            {
                if (vec.X > 0)
                {
                    return 0;
                }
                else
                {
                    return 180.0;
                }
            }
            double angle = Math.Acos(vec.X / Math.Sqrt((vec.X * vec.X + vec.Y * vec.Y))) / Math.PI * 180.0;
            if (vec.Y > 0)
            {
                return -angle;
            }
            else
            {
                return angle;
            }
        }

        /// <summary>
        /// 回転演算
        /// </summary>
        /// <param name="pn"></param>
        /// <param name="dDeg"></param>
        public static void Rot(ref Point pn, double dDeg)
        {
            // Y is negated here and again on output, so a positive dDeg turns counterclockwise on
            // screen: (1,0) rotated by 90 becomes (0,-1). The 90, 180 and 270 branches match the
            // general formula but avoid the rounding that Cos and Sin leave near zero.
            double x = pn.X;
            double y = 0.0 - pn.Y;

            if (dDeg == 90.0)
            {
                pn.X = 0.0 - y;
                pn.Y = 0.0 - x;
            }
            else if ((dDeg == 180.0) || (dDeg == -180.0))
            {
                pn.X = 0.0 - x;
                pn.Y = y;
            }
            else if ((dDeg == 270.0) || (dDeg == -90.0))
            {
                pn.X = y;
                pn.Y = x;
            }
            else
            {
                double rad = dDeg * Math.PI / 180.0;
                double cos = Math.Cos(rad);
                double sin = Math.Sin(rad);

                pn.X = (cos * x) - (sin * y);
                pn.Y = 0.0 - ((sin * x) + (cos * y));
            }
        }
    }
    /// <summary>
    /// boolがtrueのときVisible
    /// </summary>
    public class BoolVisibilityVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null and false both collapse the element, and a non-bool value makes the cast throw
            // InvalidCastException.
            var _Result = Visibility.Collapsed;
            bool? _Value = (bool?)value;
            if (_Value == true)
            {
                _Result = Visibility.Visible;
            }
            return _Result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// boolがtrueのときCollapsed
    /// </summary>
    public class BoolVisibilityCollapsedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The inverse of the converter above: only true collapses, while null or false leave
            // the element visible.
            var _Result = Visibility.Visible;
            bool? _Value = (bool?)value;
            if (_Value == true)
            {
                _Result = Visibility.Collapsed;
            }
            return _Result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
