// Stand-in for the NaughtyAttributes package: inspector attributes, read by nothing.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableListAttribute : Attribute { }
}
