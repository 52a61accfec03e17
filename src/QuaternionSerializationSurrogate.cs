/*
 * Lets a .NET formatter write and rebuild a UnityEngine.Quaternion as four floats named x, y, z
 * and w. The surrogate is registered through a SurrogateSelector.
 */
using System.Runtime.Serialization;
using UnityEngine;

internal sealed class QuaternionSerializationSurrogate : ISerializationSurrogate
{
public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
{
    Quaternion quat = (Quaternion)obj;

    // Note: No need to convert values to strings
    info.AddValue("x", quat.x);
    info.AddValue("y", quat.y);
    info.AddValue("z", quat.z);
    info.AddValue("w", quat.w);
}
	
public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
{
    Quaternion quat = (Quaternion)obj;

    // Note: No need to convert values to strings
    quat.x = (float)info.GetValue("x", typeof(float));
    quat.y = (float)info.GetValue("y", typeof(float));
    quat.z = (float)info.GetValue("z", typeof(float));
    quat.w = (float)info.GetValue("w", typeof(float));
    // Quaternion is a struct, so the edits go to the unboxed copy; the formatter uses the returned
    // boxed value.
    obj = quat;
    return obj;
}
}
