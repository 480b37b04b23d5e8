using System;

namespace com.obmevel.fenvimex.Network
{
    /// <summary>
    /// The code that stands for an enum member when it is written out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumValueAttribute : Attribute
    {
        public string Value { get; }

        public EnumValueAttribute(string value)
        {
            Value = value;
        }
    }
}
