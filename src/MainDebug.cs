/*
 * Holds global debug switches as static fields that other scripts read, and runs a small debug
 * display. On start it picks the HIGH or LOW shader keyword, sets up graph logs if enabled, and
 * begins loading overrides from an XML settings file. Each frame it writes a frame rate measured
 * over windows of about one second to DebugText, and it can log the time scale to the graph.
 * Static helpers draw collision markers, lines, crosses and planes in the scene for inspection.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Rapid.Tools;
using System.Xml;

public class MainDebug : MonoBehaviour {
	/// <summary>
	/// Read by ActiveInDebugOnly, DebugText, LineRendererOnlyInDebug and PlayerDebugActions; it can
	/// be overridden by the settings file.
	/// </summary>
	public static bool isDebugActive = false;

	public bool LowQuaity;

	/// <summary>
	/// Debug for weapons positioning
	/// </summary>
	public static bool isWeaponDebugActive = false;

	/// <summary>
	/// Shattering in the game. Can be disabled to help with debugging.
	/// </summary>
	public static bool isShatteringActive = true;

	/// <summary>
	/// If enable, it will log to the graph various bits of information. 
	/// </summary>
	public static bool useGraphLogs = false;

	/// <summary>
	/// Enables shatters lasting on the map for longer.
	/// </summary>
	public static bool leaveShatters = true;

	/// <summary>
	/// Enables all debug keys.
	/// </summary>
    public static bool allowDebugKeys = false;

	/// <summary>
	/// Forces all levels to be unlocked, and gives you max weapons.
	/// </summary>
	public static bool UnlockAllLevels = false;
	/// <summary>
	/// Enables analytics tracking.
	/// </summary>
	public static bool AnalyticsActive = true;


	/// <summary>
	/// Forces everything on screen to hide, including the timebar.
	/// </summary>
	public static bool hideUI = false;
	/// <summary>
	/// Enables particles in the scene.
	/// </summary>
	public static bool allowParticles = true;
	/// <summary>
	/// DEBUG MODE - How many particle lights to use
	/// </summary>
	public static int maxParticleLights = 100;
	/// <summary>
	/// Optimal amount of particle lights to use.
	/// </summary>
    public static int optimalParticleLights = 30;
	/// <summary>
	/// Sets an absolute maximum number of particles that can be spawned.
	/// </summary>
	public static int maxParticles = 1500;

	/// <summary>
	/// Enables the glass shattering effect
	/// </summary>
	public static bool allowGlassShatter = true;
	/// <summary>
	/// Forces god mode by default. 
	/// </summary>
    public static bool defaultGodmode = true;

	/// <summary>
	/// Forces potato camera in the scene.
	/// </summary>
	public static bool forcePotatoCamera = false;

	public GUIStyle Style;
	/// <summary>
	/// Frames counted in the current measuring window, which DisplayRealFPS resets about once per
	/// second.
	/// </summary>
	private int frameCount;
	/// <summary>
	/// Starts at 1 second, so the first real frame delta is lower and replaces it.
	/// </summary>
	private float fastestDelta = 1f;
	private float slowestDelta;
	/// <summary>
	/// Real time at which the current measuring window began.
	/// </summary>
	private float lastAvgTime;
	private string fpsString;

	/// <summary>
	/// Represents a label with text that exists only for a limited time after it is drawn
	/// </summary>
	private class TemporaryLabel
	{
		public Vector3 Location { get; set; }
		public string Text { get; set; }
		public double RemoveAfter { get; set; }
		public bool WasDrawnAtLeastOnce { get; set; }
	}

	private static readonly List<TemporaryLabel> TemporaryLabels = new List<TemporaryLabel>();

	void Start()
	{
		Debug.Log("Debug Mode is active! Refer to MainDebug.cs for more info.");

		// Exactly one of the two keywords is enabled and the other is disabled, so shaders
		// compiled with both variants choose one.
		if (LowQuaity)
		{
			Shader.EnableKeyword( "LOW" );
            Shader.DisableKeyword( "HIGH" );
		}
		else
		{
			Shader.EnableKeyword( "HIGH" );
			Shader.DisableKeyword("LOW");
		}


		if (useGraphLogs)
        {
            Graph.Initialize ();
			// The extra styles and logs are added only while the graph holds exactly one style, so
			// once they exist a later Start does not add them again.
			if (Graph.Instance != null && Graph.Instance.Styles.Count == 1) {
				Graph.Instance.AddStyle (new GraphLogStyle ("blue", new Color (0.6f, 0.6f, 0.9f), Color.cyan, new Color[] {new Color (0.22f, 0.63f, 0.92f)}));
				Graph.Instance.AddStyle (new GraphLogStyle ("green", new Color (0.5f,0.8f,0.5f), Color.green, new Color[] {new Color (0.63f, 0.95f, 0.30f), new Color (0.95f,0.6f,0.55f,0.5f), new Color (0.85f, 0.95f, 0.55f, 0.5f)}));
				Graph.Instance.CreateLog("Timescale", new string[] {"ts"}, "blue");
				Graph.Instance.CreateLog ("Real FPS", new string[] {"avg","30FPS","60FPS"}, "green");
			}
        }

		// The settings arrive at least one frame later, so the checks on useGraphLogs and the
		// other flags above still use their default values.
		StartCoroutine(LoadConfig() );
	}

	/// <summary>
	/// Reads a fixed local XML file and applies each recognised setting element to the matching
	/// static field; a failed load leaves every field unchanged.
	/// </summary>
	public IEnumerator LoadConfig()
	{
		string url = "file://c:/settings.xml";
		using (WWW www = new WWW (url))
		{
			// Suspends the coroutine until the file read finishes.
			yield return www;

			// check for errors
			if (www.error == null)
			{
				var xmldata = www.text;

				XmlDocument doc = new XmlDocument ();
				// With no resolver, external DTDs and entities referenced by the file are not
				// fetched.
				doc.XmlResolver = null;
				doc.LoadXml (xmldata);

				// Collects every setting element at any depth, in document order, so a repeated
				// name ends with the value of the last occurrence.
				XmlNodeList mySettings = doc.GetElementsByTagName ("setting");
				foreach (XmlNode mySetting in mySettings)
				{
					string attributeString = mySetting.Attributes ["name"].Value;
					if (attributeString != null)
					{
						// Names that match no case are ignored.
						switch (attributeString)
						{
						case "isDebugActive":
							// Only the exact lowercase text true gives true; True, 1 or
							// surrounding spaces give false.
							isDebugActive = mySetting.InnerText == "true" ? true : false;
							break;
						case "isWeaponDebugActive":
							isWeaponDebugActive = mySetting.InnerText == "true" ? true : false;
							break;
						case "isShatteringActive":
							isShatteringActive = mySetting.InnerText == "true" ? true : false;
							break;
						case "useGraphLogs":
							useGraphLogs = mySetting.InnerText == "true" ? true : false;
							break;
						case "leaveShatters":
							leaveShatters = mySetting.InnerText == "true" ? true : false;
							break;
						case "maxParticleLights":
							// int.Parse throws on text that is not an integer, which ends the
							// coroutine, so settings after that element are not applied.
							maxParticleLights = int.Parse (mySetting.InnerText);
							break;
						case "maxParticles":
							maxParticles = int.Parse (mySetting.InnerText);
							break;
						case "allowGlassShatter":
							allowGlassShatter = mySetting.InnerText == "true" ? true : false;
							break;
						case "defaultGodmode":
							defaultGodmode = mySetting.InnerText == "true" ? true : false;
							break;
						}
					}
				}
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if (isDebugActive)
		{
            DisplayRealFPS();
		}
		if (useGraphLogs)
		{
			DisplayTimescaleGraph ();
		}
    }

	void OnDrawGizmos()
	{

	}

	void OnApplicationQuit()
	{
		Graph.Dispose();
	}

	/// <summary>
	/// The rate is the number of frames counted divided by the real time since the window began.
	/// For example, 45 frames over 0.75 seconds gives 60. Once more than a second has passed, the
	/// window and the delta extremes are reset.
	/// </summary>
	private void DisplayRealFPS()
	{
		if (useGraphLogs) {
			// Logged before any reset, so it uses the full previous window; 30 and 60 match the
			// 30FPS and 60FPS series created in Start.
			Graph.Log ("Real FPS", frameCount / (Time.realtimeSinceStartup - lastAvgTime), 30, 60);
		}
		if (Time.realtimeSinceStartup - lastAvgTime > 1f)
		{
			lastAvgTime = Time.realtimeSinceStartup;
			slowestDelta = 0;
			fastestDelta = 1;
			frameCount = 0;
		}
		// The count does not yet include this frame, and just after a reset it is 0.
		DebugText.WriteFloat("FPS", frameCount/(Time.realtimeSinceStartup - lastAvgTime));
		frameCount++;

		if (Time.unscaledDeltaTime > slowestDelta) {
			slowestDelta = Time.unscaledDeltaTime;
		}
		if (Time.unscaledDeltaTime < fastestDelta) {
			fastestDelta = Time.unscaledDeltaTime;
		}
	}

	/// <summary>
	/// Logs the time scale every frame and marks left and right mouse presses as events on the same
	/// log.
	/// </summary>
	private void DisplayTimescaleGraph()
	{
		Graph.Log("Timescale", Time.timeScale);
		if (Input.GetMouseButtonDown (0))
		{
			Graph.LogEvent ("Timescale", "LMB", Color.black);
		}
		if (Input.GetMouseButtonDown (1))
		{
			Graph.LogEvent("Timescale", "RMB", Color.white);
		}
	}
	
	/// <summary>
	/// Spawns a temporary marker at each contact point, coloured by cycling through five debug
	/// materials by index, so the sixth contact is red again. Markers are destroyed after
	/// destroyAfter seconds, and the editor can be paused afterwards.
	/// </summary>
	public static void CreateCollisionMarkers( Collision col, int markers = 0, float destroyAfter = 5f, bool breakAfterInstantiation = false )
	{
		string[] colors = new string[] { "red", "green", "blue", "yellow", "pink" };
		int numContacts = col.contacts.Count();
		// A nonzero markers value replaces the contact count, and since contacts[i] is indexed
		// directly it must not exceed the number of contacts.
		if( markers != 0 )
		{
			numContacts = markers;
		}
		for( int i = 0; i < numContacts; i++ )
		{
			GameObject testPoint = Instantiate( Resources.Load( "Prefabs/Decals/testPoint" ), col.contacts[ i ].point, col.collider.transform.rotation ) as GameObject;
			testPoint.GetComponent<Renderer>().material = Resources.Load( "Materials/Debug Materials/" + colors[ i % colors.Length ] ) as Material;
			Destroy( testPoint, destroyAfter );
		}


		if( breakAfterInstantiation )
		{
			Debug.Break();
		}
	}
	public static void DrawLineWithPoints(Vector3 from, Vector3 to)
		{
			DrawLineWithPoints(from, to, Color.red);
		}
	
	/// <summary>
	/// Draws the line for half a second and marks its start with a red point and its end with a
	/// green point; color only affects the line.
	/// </summary>
	public static void DrawLineWithPoints(Vector3 from, Vector3 to, Color color)
	{
		float duration = .5f;
		Debug.DrawLine( from, to, color, duration );
		GameObject testPoint = Instantiate( Resources.Load( "Prefabs/Decals/testPoint" ), from, Quaternion.identity ) as GameObject;
		if( testPoint != null )
		{
			testPoint.GetComponent<Renderer>().material = Resources.Load( "Materials/Debug Materials/red" ) as Material;
			Destroy( testPoint, duration );
		}
		testPoint = Instantiate( Resources.Load( "Prefabs/Decals/testPoint" ), to, Quaternion.identity ) as GameObject;
		if( testPoint != null )
		{
			testPoint.GetComponent<Renderer>().material = Resources.Load( "Materials/Debug Materials/green" ) as Material;
			Destroy( testPoint, duration );
		}

	}

	public static void DrawPlane( Vector3 position, Vector3 normal, float duration = 1f )
	{
		DrawPlane( position, normal, duration, Color.green, Color.red );
	}

	//Draw a point as a cross
	public static void DrawPoint( Vector3 point ) 
	{
		DrawPoint( point, Color.green, 1.0f, 1.0f );
	}

	public static void DrawPoint( Vector3 point, Color color, string labelFormatString, params object[] args ) 
	{
		DrawPoint( point, color, .1f, 0.0f );
		DrawLabel( point, 0.0, labelFormatString, args );
	}

	public static void DrawLabel(Vector3 point, double duration, string labelFormatString, params object[] args)
	{

	}

	/// <summary>
	/// Draws three axis-aligned strokes of length size centred on the point; a duration of 0 shows
	/// them for one frame.
	/// </summary>
	public static void DrawPoint( Vector3 point, Color color, float size, float duration = 0.0f ) 
	{
		Debug.DrawLine( point + Vector3.up * size / 2f, point - Vector3.up * size / 2f, color, duration );
		Debug.DrawLine( point + Vector3.left * size / 2f, point - Vector3.left * size / 2f, color, duration );
		Debug.DrawLine( point + Vector3.forward * size / 2f, point - Vector3.forward * size / 2f, color, duration );
	}

	/// <summary>
	/// Draws a square centred on position, lying in the plane with the given normal, plus the
	/// normal itself as a ray. The half-diagonal has the normal's length. For example, normal
	/// (0,1,0) crosses with forward to give (1,0,0); rotating that 90 degrees about the normal
	/// gives (0,0,-1), so the corners sit at position plus or minus x and z.
	/// </summary>
	public static void DrawPlane( Vector3 position, Vector3 normal, float duration, Color planeColor, Color normalColor )
	{
		
		Vector3 v3;

		// The cross product with forward is zero when the normal points along forward, so up is
		// used instead.
		if( normal.normalized != Vector3.forward )
			v3 = Vector3.Cross( normal, Vector3.forward ).normalized * normal.magnitude;
		else
			v3 = Vector3.Cross( normal, Vector3.up ).normalized * normal.magnitude; ;

		var corner0 = position + v3;
		var corner2 = position - v3;
		var q = Quaternion.AngleAxis( 90.0f, normal );
		v3 = q * v3;
		var corner1 = position + v3;
		var corner3 = position - v3;

		// Draws both diagonals first and then the four edges in corner order.
		Debug.DrawLine( corner0, corner2, planeColor, duration );
		Debug.DrawLine( corner1, corner3, planeColor, duration );
		Debug.DrawLine( corner0, corner1, planeColor, duration );
		Debug.DrawLine( corner1, corner2, planeColor, duration );
		Debug.DrawLine( corner2, corner3, planeColor, duration );
		Debug.DrawLine( corner3, corner0, planeColor, duration );
		Debug.DrawRay( position, normal, normalColor, duration );
	}
}
