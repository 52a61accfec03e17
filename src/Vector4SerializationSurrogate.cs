/*
 * Serializes a UnityEngine Vector4 as four named floats, x, y, z and w, and rebuilds it from them.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

sealed class Vector4SerializationSurrogate : ISerializationSurrogate
{
    public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context)
    {
        Vector4 vector4 = (Vector4)obj;
        info.AddValue("x", vector4.x);
        info.AddValue("y", vector4.y);
        info.AddValue("z", vector4.z);
        info.AddValue("w", vector4.w);
    }

    public System.Object SetObjectData(System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
    {
        Vector4 vector4 = (Vector4)obj;
        vector4.x = (float)info.GetValue("x", typeof( float ) );
        vector4.y = (float)info.GetValue("y", typeof( float ) );
        vector4.z = (float)info.GetValue("z", typeof( float ) );
        vector4.w = (float)info.GetValue("w", typeof( float ) );
        // Vector4 is a struct, so the fields were set on a local copy; it is boxed back into obj
        // and returned as the result.
        obj = vector4;
        return obj;
    }
}
