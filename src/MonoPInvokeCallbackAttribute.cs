/*
 * Marker attribute whose constructor takes a Type and keeps none of it.
 */
using System;
public sealed class MonoPInvokeCallbackAttribute : Attribute {
    public MonoPInvokeCallbackAttribute(Type type) {
    }
}
