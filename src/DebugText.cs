/*
 * Gathers debug text from static Write calls into one shared StringBuilder. In a debug build with
 * MainDebug.isDebugActive set, each Update copies that text to the GUIText and then empties the
 * builder, so the frame shows what was written since the last copy. Calls made before Start
 * creates the builder are dropped.
 */
using UnityEngine;
using System.Text;

public class DebugText : MonoBehaviour {
	public GUIText textFrame;
	static StringBuilder text;
	void Start ()
	{
		text = new StringBuilder ();
		if(!Debug.isDebugBuild)
		{
			textFrame.text = string.Empty;
			textFrame.enabled = false;
		}
	}

	void Update ()
	{
		if (Debug.isDebugBuild && MainDebug.isDebugActive)
		{
			textFrame.text = text.ToString ();
			text.Remove (0, text.Length);
		}
	}

	public static void Write(object msg)
	{
		if(!Debug.isDebugBuild)
			return;
		if(text != null)
			text.Append (msg.ToString ());
	}

	public static void WriteLine(object msg)
	{
		if (!Debug.isDebugBuild)
			return;
		if(text != null)
			text.AppendLine (msg.ToString ());
	}

	public static void WriteFloat(string key, float val)
	{
		if (!Debug.isDebugBuild || text == null)
			return;
        text.Append(key);
        text.Append(": ");
        text.AppendLine( val.ToString() );
	}

    public static void WriteSliderZeroOne(string key, float val)
    {
    }

    /// <summary>
    /// min and max are ignored, and the value is printed like WriteFloat.
    /// </summary>
    public static void WriteSliderRange(string key, float val, float min, float max)
    {
        WriteFloat(key, val);
    }
}
