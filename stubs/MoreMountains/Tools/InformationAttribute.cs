// Stand-in for the platformer kit's InformationAttribute (MoreMountains.Tools): an inspector help note, kept as plain data.
using System;

namespace MoreMountains.Tools
{
    [AttributeUsage(AttributeTargets.Field)]
    public class InformationAttribute : Attribute
    {
        public enum InformationType { Info }

        public string Message;
        public InformationType Type;
        public bool MessageAfterProperty;

        public InformationAttribute(string message, InformationType type, bool messageAfterProperty)
        {
            Message = message;
            Type = type;
            MessageAfterProperty = messageAfterProperty;
        }
    }
}
