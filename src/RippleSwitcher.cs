/*
 * While isRippleSwitcherActive is on, feeds a FogOverrider's vertex ripple from an epicentre
 * object. Radius and power are zeroed when rippling is off or there is no epicentre. When
 * rippleCenter is assigned, a looping ripple sound is created; it follows the epicentre value and
 * gets quieter with distance from rippleCenter. setRipple switches everything on for a given
 * object.
 */
using UnityEngine;

public class RippleSwitcher : MonoBehaviour
{	
	public bool isRippleSwitcherActive;
	
	public GameObject rippleEpicenterObject;
	
	public float rippleRadius;
	public float ripplePower;
	
	public bool isRipplingActive = true;
	private FogOverrider fogOverrider;
	
	public GameObject rippleCenter;
	
	private GameObject rippleSound;
	private AudioSource rippleSource;
	
	void Start()
	{
		fogOverrider = GetComponent<FogOverrider>();

		if(rippleCenter != null)
		{
			rippleSound = AudioManager.AudioClipsGameObjects["Sounds/ripple_sound"];
			// The sound object is instantiated from a clip prefab cached under that path key.
			GameObject go = Instantiate(rippleSound) as GameObject;		
			rippleSource = go.GetComponent<AudioSource>();
			rippleSource.loop = true;		
			rippleSource.Play();
			// A FogOverrider must be on this object here, because the GetComponent result is used
			// unchecked.
			setAudio(fogOverrider.overrideVertexRippleEpicentrumValue);
		}
	}
	
	void Update ()
	{
		if (isRippleSwitcherActive == true)
		{
			if (fogOverrider != null)
			{
				fogOverrider.overrideVertexRipple = isRipplingActive;
				
				if (isRipplingActive == true && rippleEpicenterObject != null)
				{
					fogOverrider.overrideVertexRippleEpicentrumValue = rippleEpicenterObject.gameObject.transform.position;
					fogOverrider.overrideVertexRippleRadiusValue = rippleRadius;
					fogOverrider.overrideVertexRipplePowerValue = ripplePower;
				}
				else
				{
					fogOverrider.overrideVertexRippleRadiusValue = 0f;
					fogOverrider.overrideVertexRipplePowerValue = 0f;
				}
				
				setAudio(fogOverrider.overrideVertexRippleEpicentrumValue);
				
			}
			
		}
	}
	
	
	public void setAudio(Vector3 position)
	{
		if(rippleSource != null)
		{
			float volume = 0;
			// Distance is clamped to 0..0.2 and scaled to 0..1, so volume is full at the centre
			// and silent at 0.2 units or more. For example, 0.05 becomes 0.25, giving a volume of
			// 0.75.
			float dist = Mathf.Clamp(Vector3.Distance(position, rippleCenter.transform.position),0,0.2f);
			dist = dist *5;
			volume = Mathf.Lerp(1,0,dist);
			rippleSource.transform.position = position;
			rippleSource.volume = volume;
			Debug.Log("volume: "+volume);
		}
	}
	
	
	public void setRipple(GameObject go)
	{
		rippleEpicenterObject = go;
		isRipplingActive = true;
		isRippleSwitcherActive = true;
	}
	
}
