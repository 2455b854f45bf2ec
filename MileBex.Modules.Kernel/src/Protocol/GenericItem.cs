using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using MileBex.Controls;

namespace MileBex.Modules.Kernel.Protocol
{
    /// <summary>
    /// How a numeric item was described: by an EEP file or by a Generic Profiles teach-in.
    /// </summary>
    public enum NumericTypeEnum
    {
        Int,
        GP
    }

    /// <summary>
    /// A node of a profile description: a field of size bits at bit offset in a telegram's data,
    /// the value last read from it and the values recorded over time.
    /// </summary>
    public class GenericItem : INotifyPropertyChanged
    {
        public int ident;
        public int offset;
        public int size;
        public long value;
        public double scaleMin;
        public double scaleMax;
        public double val;
        public string stringFormat;
        public string id;

        private string displayValue;

        public GenericItem()
        {
            Children = new List<GenericItem>();
            ValueList = new ObservableCollection<TimeValue>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public string Description { get; set; }

        public List<GenericItem> Children { get; private set; }

        public bool HasNewValue { get; set; }

        /// <summary>
        /// The value last read, as text.
        /// </summary>
        public string Value
        {
            get { return displayValue; }
            set
            {
                displayValue = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
        }

        public ObservableCollection<TimeValue> ValueList { get; private set; }

        public void AddValue(DateTime time, double value)
        {
            ValueList.Add(new TimeValue { Timestamp = time, Value = value });
        }

        /// <summary>
        /// The field's bits as a long, or null when the item has no field or data ends before it.
        /// </summary>
        public virtual object GetValue(byte[] data)
        {
            if (size == 0 || offset + size > data.Length * 8)
                return null;
            return BitVal.GetRawValue(offset, size, data);
        }
    }

    /// <summary>
    /// A level of the profile tree (RORG, FUNC or TYPE) with its number.
    /// </summary>
    public class ProfileItem : GenericItem
    {
        public int Number { get; set; }
    }

    /// <summary>
    /// A number whose raw range maps linearly onto its scale; a status item reads the telegram's
    /// status byte.
    /// </summary>
    public class NumericItem : GenericItem
    {
        public NumericTypeEnum type;
        public long rangeMin;
        public long rangeMax;

        public bool IsStatus { get; set; }

        public string Units { get; set; }

        /// <summary>
        /// The raw value scaled from rangeMin..rangeMax to scaleMin..scaleMax, as a double.
        /// </summary>
        public override object GetValue(byte[] data)
        {
            var raw = base.GetValue(data);
            if (raw == null || rangeMax == rangeMin)
                return raw;
            return scaleMin + ((long)raw - rangeMin) * (scaleMax - scaleMin) / (rangeMax - rangeMin);
        }
    }

    /// <summary>
    /// A data channel learned from a Generic Profiles teach-in.
    /// </summary>
    public class GpNumericItem : NumericItem
    {
    }

    /// <summary>
    /// A field whose raw number is named by its EnumValueItem children.
    /// </summary>
    public class EnumItem : GenericItem
    {
    }

    /// <summary>
    /// One name of an enumeration: it matches a raw number within min..max, or equal to value in
    /// the bits of mask; a default entry names any number.
    /// </summary>
    public class EnumValueItem : GenericItem
    {
        public bool isDefault;
        public long min = long.MaxValue;
        public long max = long.MinValue;
        public uint mask;
    }

    /// <summary>
    /// A linear scaling of its parent's raw number: raw * multiplier + offset.
    /// </summary>
    public class ScaleItem : GenericItem
    {
        public double multiplier = 1;
        public new double offset;
    }

    /// <summary>
    /// A group of fields that applies under its conditions.
    /// </summary>
    public class ConditionItem : GenericItem
    {
        public ConditionItem()
        {
            Conditions = new List<GenericItem>();
        }

        public List<GenericItem> Conditions { get; private set; }
    }
}
