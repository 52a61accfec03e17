/*
 * Serializes a UnityEngine Vector3 as three named floats, x, y and z, and rebuilds it from them.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

sealed class Vector3SerializationSurrogate : ISerializationSurrogate
{
    public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context)
    {
        Vector3 vector3 = (Vector3)obj;
        info.AddValue("x", vector3.x);
        info.AddValue("y", vector3.y);
        info.AddValue("z", vector3.z);
    }

    public System.Object SetObjectData(System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
    {
        Vector3 vector3 = (Vector3)obj;
        vector3.x = (float)info.GetValue("x", typeof( float ) );
        vector3.y = (float)info.GetValue("y", typeof( float ) );
        vector3.z = (float)info.GetValue("z", typeof( float ) );
        // Vector3 is a struct, so the fields were set on a local copy; it is boxed back into obj
        // and returned.
        obj = vector3;
        return obj;
    }
}
