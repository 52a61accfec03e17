/*
 * Checks shared utility code by feeding it small fixed inputs and comparing against values worked
 * out by hand: Bezier sampling, polygon triangulation, signed angles and 2D rotation, stored
 * Deflate blocks, serialization surrogates, the task queue, string helpers and a curve player. The
 * Deflate test round-trips through the standard library's inflater, so the encoder is judged
 * against the format itself. The curve test depends on Engine.Reset and Engine.RunFrame driving
 * the time that AnimationCurveEx reads.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using Unity.IO.Compression;
using UnityEngine;
using Xunit;

/// <summary>
/// J43: the shared utilities compute what their callers ask.
/// </summary>
public class UtilitiesTests
{
    [Fact]
    public void BezierCurveRunsFromStartToEndThroughItsControls()
    {
        // Arguments are start, end, then the two controls. At t = 0.5 the cubic weights are 1/8,
        // 3/8, 3/8, 1/8, so x = 0.375·1 + 0.375·2 + 0.125·3 = 1.5 and y = 0.375 + 0.375 = 0.75.
        var curve = new BezierCurve(Vector3.zero, new Vector3(3, 0, 0), new Vector3(1, 1, 0), new Vector3(2, 1, 0));
        Assert.Equal(Vector3.zero, curve.GetPointAt(0f));
        Assert.Equal(new Vector3(3, 0, 0), curve.GetPointAt(1f));
        Assert.Equal(new Vector3(1.5f, 0.75f, 0), curve.GetPointAt(0.5f));

        // Even sampling must start exactly at the start point and keep x strictly increasing along
        // this curve.
        Vector3[] even = curve.GetPoints(4, Distribution.Even);
        Assert.Equal(4, even.Length);
        Assert.Equal(Vector3.zero, even[0]);
        Assert.True(even[1].x < even[2].x && even[2].x < even[3].x);
    }

    [Fact]
    public void TriangulatorClipsAPolygonInEitherWinding()
    {
        var square = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) };
        // The counter-clockwise square has four vertices, so it becomes two triangles (six
        // indices) that together use every vertex.
        int[] triangles = new Triangulator(square).Triangulate();
        Assert.Equal(6, triangles.Length);
        Assert.Equal(new HashSet<int> { 0, 1, 2, 3 }, new HashSet<int>(triangles));

        // The L-shape is listed clockwise. Its six vertices give four triangles, or twelve
        // indices.
        var lShape = new[] { new Vector2(0, 0), new Vector2(0, 2), new Vector2(1, 2), new Vector2(1, 1), new Vector2(2, 1), new Vector2(2, 0) };
        Assert.Equal(12, new Triangulator(lShape).Triangulate().Length);
        // Two points enclose no area, so no triangles come back.
        Assert.Empty(new Triangulator(new[] { Vector2.zero, Vector2.one }).Triangulate());
    }

    [Fact]
    public void SHMathSignsAnglesByTheUpAxisAndRotates()
    {
        // Angles are signed around the up axis: forward to left is -90 degrees, forward to right
        // is +90.
        Assert.Equal(-90f, SHMath.SignedAngleDeg(Vector3.forward, Vector3.left), 3);
        Assert.Equal(90f, SHMath.SignedAngleDeg(Vector3.forward, Vector3.right), 3);
        // The angle is in radians and turns counter-clockwise, so π/2 takes (1, 0) to (0, 1).
        Vector2 rotated = SHMath.RotateVector2(new Vector2(1, 0), Mathf.PI / 2);
        Assert.Equal(0f, rotated.x, 4);
        Assert.Equal(1f, rotated.y, 4);
    }

    [Fact]
    public void CopyEncoderWritesStoredBlocksThatInflate()
    {
        byte[] data = new byte[300];
        for (int i = 0; i < data.Length; i++)
        {
            data[i] = (byte)(i * 7);
        }
        // The first 200 bytes go into a non-final block. Count dropping to 0 shows the encoder
        // took all of them.
        var input = new DeflateInput { Buffer = data, StartIndex = 0, Count = 200 };
        var output = new OutputBuffer();
        byte[] block = new byte[1024];
        output.UpdateBuffer(block);
        var encoder = new CopyEncoder();
        encoder.GetBlock(input, output, false);
        Assert.Equal(0, input.Count);
        input.Buffer = data;
        input.StartIndex = 200;
        input.Count = 100;
        // The last 100 bytes are written with the final flag. Without it, the inflater would
        // expect more blocks after this one.
        encoder.GetBlock(input, output, true);

        using var inflater = new DeflateStream(new MemoryStream(block, 0, output.BytesWritten), CompressionMode.Decompress);
        var result = new MemoryStream();
        inflater.CopyTo(result);
        Assert.Equal(data, result.ToArray());
    }

    [Fact]
    public void SerializationSurrogatesCarryEveryComponent()
    {
        var converter = new FormatterConverter();
        var info = new SerializationInfo(typeof(Quaternion), converter);
        var surrogate = new QuaternionSerializationSurrogate();
        var q = new Quaternion(0.1f, 0.2f, 0.3f, 0.9f);
        surrogate.GetObjectData(q, info, default);
        // SetObjectData rebuilds the value from the stored components alone; the identity passed
        // in has no effect on the result.
        Assert.Equal(q, (Quaternion)surrogate.SetObjectData(Quaternion.identity, info, default, null));

        info = new SerializationInfo(typeof(Vector3), converter);
        new Vector3SerializationSurrogate().GetObjectData(new Vector3(1, 2, 3), info, default);
        Assert.Equal(new Vector3(1, 2, 3), (Vector3)new Vector3SerializationSurrogate().SetObjectData(Vector3.zero, info, default, null));

        info = new SerializationInfo(typeof(Matrix4x4), converter);
        Matrix4x4 m = Matrix4x4.TRS(new Vector3(1, 2, 3), Quaternion.Euler(10, 20, 30), Vector3.one * 2);
        new Matrix4x4SerializationSurrogate().GetObjectData(m, info, default);
        Assert.Equal(m, (Matrix4x4)new Matrix4x4SerializationSurrogate().SetObjectData(Matrix4x4.identity, info, default, null));
    }

    private class RecordingTask : TaskQueue.Task
    {
        /// <summary>
        /// The log is shared across tasks, so its order shows which tasks ran and when.
        /// </summary>
        private readonly List<string> log;
        private readonly string name;
        public RecordingTask(List<string> log, string name) { this.log = log; this.name = name; }
        public override void Execute() { log.Add(name); }
    }

    [Fact]
    public void TaskQueueRunsOneTaskAtATimeAndTheStringHelpersParse()
    {
        var log = new List<string>();
        var queue = new TaskQueue();
        var first = new RecordingTask(log, "first");
        // The first task runs as soon as it is queued. The second waits until OnTaskEnd reports
        // that the first has finished.
        queue.EnqueueTask(first);
        queue.EnqueueTask(new RecordingTask(log, "second"));
        Assert.Equal(new[] { "first" }, log);
        first.OnTaskEnd(true, first);
        Assert.Equal(new[] { "first", "second" }, log);
        // The running second task still counts toward the queue's size.
        Assert.Equal(1, queue.Count);

        Assert.Equal(12, new[] { "a", "12" }.GetIntValue(1));
        // An index past the end gives 0 rather than throwing.
        Assert.Equal(0, new[] { "a" }.GetIntValue(3));
        // "abc" starts at index 2 of "xxabcd", and the result is 5, one past its last character.
        // When the text does not start at the given index, the result is -1.
        Assert.Equal(5, "xxabcd".StartsWidthLastIndex("abc", 0, 2));
        Assert.Equal(-1, "xxxabc".StartsWidthLastIndex("abc", 0, 1));
        Assert.Equal("Glass", StringTools.PrepareMaterialName("Glass (Instance)"));
    }

    [Fact]
    public void AnimationCurveExPlaysForwardAndReportsStop()
    {
        // Reset puts the simulated clock at a known start before playback.
        Engine.Reset();
        var curve = new Utilities.AnimationCurveEx { Curve = AnimationCurve.Linear(0, 0, 1, 10) };
        bool stopped = false;
        curve.OnAnimationStop = () => stopped = true;
        curve.Play();
        Assert.Equal(Utilities.AnimationCurveExState.Playing, curve.State);
        for (int i = 0; i < 5; i++)
        {
            Engine.RunFrame(0.1f);
            curve.Update();
        }
        // Five frames of 0.1 s put the curve at 0.5 s, and 0.5 × 10 = 5.
        Assert.Equal(5f, curve.Value, 3);
        for (int i = 0; i < 6; i++)
        {
            Engine.RunFrame(0.1f);
            curve.Update();
        }
        // Six more frames pass the 1 s end of the curve, which stops it and fires the callback.
        Assert.True(stopped);
        Assert.Equal(Utilities.AnimationCurveExState.Stopped, curve.State);
    }
}
