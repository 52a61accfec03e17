/*
 * Drives the focus and highlight glow of an object the player can use. Two intensities in 0..1
 * rise when set and fall on their own. Update writes them into the renderers' materials in the
 * style HighlightStyle picks, then pushes focus down and moves highlight up or down by Used. Focus
 * therefore stays lit only while another caller invokes SetFocus(true) every frame. Subclasses put
 * their use action in Activate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InteractiveObject : MonoBehaviour
{
	public float focusEffectIntensity;

	public float highlightEffectIntensity;

	public bool Used;

	public bool CanBeUsedHandCuffed;

	public Material swapMaterial;

	public bool highlightAllRenderers = true;

	public InteractiveObjectHighlightStyle HighlightStyle;

	public List<Renderer> highlightedRenderers;

	private bool swapped;

	private void Start()
	{
		// When false, highlightedRenderers is used as assigned and must be filled before Update
		// runs.
		if (this.highlightAllRenderers)
		{
			this.highlightedRenderers = Enumerable.ToList<Renderer>(base.GetComponentsInChildren<Renderer>());
			if (base.GetComponent<Renderer>() != null)
			{
				this.highlightedRenderers.Add(base.GetComponent<Renderer>());
			}
		}
	}

	private void Update()
	{
		// The swap runs once, from Update, and only when a swap material is set.
		if (!this.swapped && this.swapMaterial != null)
		{
			this.SwapMaterials(this.swapMaterial);
			this.swapped = true;
		}
		float focus = this.focusEffectIntensity;
		float highlight = this.highlightEffectIntensity;
		if (this.HighlightStyle == InteractiveObjectHighlightStyle.Terminal)
		{
			// Cos gives -1..1, so pulse runs from 4 to 7, and the x plus y term makes objects at
			// different places pulse out of step. With highlight 1 and focus 0, _HdrTexPower
			// swings between 6 and 10.5.
			float pulse = 4f + 1.5f * (1f + Mathf.Cos(base.transform.position.x + base.transform.position.y + Time.unscaledTime * 4f));
			for (int i = 0; i < this.highlightedRenderers.Count; i++)
			{
				if (this.highlightedRenderers[i] != null)
				{
					for (int j = 0; j < this.highlightedRenderers[i].materials.Length; j++)
					{
						this.highlightedRenderers[i].materials[j].SetFloat("_HdrTexPower", 1.5f * pulse * highlight + 1f * focus);
						this.highlightedRenderers[i].materials[j].SetFloat("_Phase", Time.unscaledTime + UnityEngine.Random.Range(0f, 0.1f));
						this.highlightedRenderers[i].materials[j].SetColor("_Color", new Color(0.75f + focus * 2f * pulse, 0.75f + focus * 2f, 0.75f + focus * 2f, 1f));
					}
				}
			}
		}
		else if (this.HighlightStyle == InteractiveObjectHighlightStyle.Gold)
		{
			// Gold ignores pulse and highlight; focus 1 lifts each colour channel from 0.5 to
			// 25.5.
			float pulse = 4f + 1.5f * (1f + Mathf.Cos(base.transform.position.x + base.transform.position.y + Time.unscaledTime * 4f));
			for (int k = 0; k < this.highlightedRenderers.Count; k++)
			{
				if (this.highlightedRenderers[k] != null)
				{
					for (int l = 0; l < this.highlightedRenderers[k].materials.Length; l++)
					{
						this.highlightedRenderers[k].materials[l].SetFloat("_GoldPhase", 1f);
						this.highlightedRenderers[k].materials[l].SetColor("_Color", new Color(0.5f + focus * 25f, 0.5f + focus * 25f, 0.5f + focus * 25f, 1f));
					}
				}
			}
		}
		// These run after the material writes, so a change shows on the next frame. With one
		// SetFocus(true) per frame, focus nets +4 per second and is full in 0.25 s; left alone it
		// falls to zero in 0.5 s.
		this.SetFocus(false);
		this.SetHighlight(!this.Used);
	}

	private void SwapMaterials(Material m)
	{
		using (List<Renderer>.Enumerator enumerator = this.highlightedRenderers.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Renderer renderer = enumerator.Current;
				// Renderer.materials returns a copy of the array, so the edited array has to be
				// assigned back to take effect.
				Material[] materials = renderer.materials;
				for (int i = 0; i < materials.Length; i++)
				{
					materials[i] = m;
				}
				renderer.materials = materials;
			}
		}
	}

	public virtual void SetFocus(bool focus)
	{
		// Focus rises at 6 per second and falls at 2, then is clamped to 0..1.
		this.focusEffectIntensity += ((!focus) ? (-Time.unscaledDeltaTime * 2f) : (Time.unscaledDeltaTime * 6f));
		this.focusEffectIntensity = Mathf.Clamp01(this.focusEffectIntensity);
	}

	public void SetHighlight(bool highlight)
	{
		if (highlight)
		{
			// An unused object reaches full highlight in about 0.17 s; once Used, the highlight
			// fades out over 0.5 s.
			this.highlightEffectIntensity += Time.unscaledDeltaTime * 6f;
		}
		else
		{
			this.highlightEffectIntensity += -Time.unscaledDeltaTime * 2f;
		}
		this.highlightEffectIntensity = Mathf.Clamp01(this.highlightEffectIntensity);
	}

	public virtual void Activate()
	{
	}
}
