/*
 * Pairs a display name with an integer code; the constructor sets both, and either can be changed
 * afterward.
 */
using System;

namespace MileBex.Modules.Security.SecurityViewer
{
    public class ItemValue
    {
        /// <summary>
        /// 编码
        /// </summary>
        public Int32 Value { get; set; }
        /// <summary>
        /// 显示文字
        /// </summary>
        public String Name { get; set; }

        public ItemValue(String name, Int32 value)
        {
            this.Name = name;
            this.Value = value;
        }
    }
}
