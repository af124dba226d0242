/*
 * Marker attribute with no members; its meaning lies in code that checks for it.
 */
using System;

namespace Drarivan.Networking
{
    public class UseDefaultKeyAttribute : Attribute { }
}
