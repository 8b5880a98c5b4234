using System;

namespace ChipCommon.Attributes
{
    /// <summary>
    /// Names the extend view (full type name in the plug-in's assembly) of a capability class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ChipChildAttribute : Attribute
    {
        public ChipChildAttribute(string userControlFullTypeName)
        {
            UserControlFullTypeName = userControlFullTypeName;
        }

        public string UserControlFullTypeName { get; }
    }
}
