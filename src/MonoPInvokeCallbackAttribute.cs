/*
 * Marks methods that native code calls back; the constructor ignores its argument.
 */
using System;

/// <summary>
/// ネイティブから呼ばれるコールバックに付ける属性
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type)
    {
    }
}
