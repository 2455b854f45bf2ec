/*
 * A validation rule accepts text that parses as an int within an inclusive range. A user control
 * exposes Value, Minimum and Maximum as dependency properties. When Minimum or Maximum changes,
 * the control copies it into its IntegerBoxRangeValidator rule and enables itself only while
 * Minimum is below Maximum.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Globalization;

namespace MileBex.Controls.HexEdit
{
    /// <summary>
    /// Min and Max both start at 0, so until they are set only 0 passes.
    /// </summary>
    public class RangeRule : ValidationRule
    {
        private Int32 _min;
        private Int32 _max;

        public RangeRule()
        {
        }

        public Int32 Min
        {
            get
            {
                return _min;
            }
            set
            {
                _min = value;
            }
        }

        public Int32 Max
        {
            get
            {
                return _max;
            }
            set
            {
                _max = value;
            }
        }

        /// <summary>
        /// Any parse failure, including a null value whose ToString throws inside the try, becomes
        /// an invalid result carrying the exception message. The bounds are inclusive, e.g. Min 1
        /// and Max 10 accept "10" and reject "0" and "11".
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int number = 0;
            try
            {
                number = int.Parse(value.ToString());
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Illegal characters or " + e.Message);
            }
            if ((number < Min) || (number > Max))
            {
                return new ValidationResult(false,
                    "Please enter a number within the range: " + Min + " - " + Max + ".");
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }

    /// <summary>
    /// Interaction logic for IntegerInput.xaml
    /// </summary>
    public partial class IntegerInput : UserControl
    {
        /// <summary>
        /// Minimum and Maximum default to the full int range and Value to 0.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(IntegerInput), new FrameworkPropertyMetadata(0));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(IntegerInput), new FrameworkPropertyMetadata(int.MaxValue));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(IntegerInput), new FrameworkPropertyMetadata(int.MinValue));

        public IntegerInput()
        {
            InitializeComponent();
            // Each bound change updates only the matching validator bound; the other keeps
            // whatever it last held.
            ValueChangedHandlers.AddWhileLoaded(this, IntegerInput.MaximumProperty, delegate(object sender, EventArgs e)
            {
                IntegerBoxRangeValidator.Max = Maximum;
                // An empty or single-value range disables the control, and a range that grows
                // again enables it.
                this.IsEnabled = Minimum < Maximum;
            });
            ValueChangedHandlers.AddWhileLoaded(this, IntegerInput.MinimumProperty, delegate(object sender, EventArgs e)
            {
                IntegerBoxRangeValidator.Min = Minimum;
                this.IsEnabled = Minimum < Maximum;
            });

        }

        public Int32 Value
        {
            get { return (Int32)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Int32 Maximum
        {
            get { return (Int32)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public Int32 Minimum
        {
            get { return (Int32)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
    }
}
