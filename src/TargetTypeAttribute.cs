/*
 * Declares a sealed attribute whose constructor takes a Type argument but keeps nothing from it.
 */
using System;

public sealed class TargetTypeAttribute : Attribute
{
    public TargetTypeAttribute(Type targetType)
    {
    }
}
